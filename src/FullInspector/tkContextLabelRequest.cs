/*
 * Carries a GUIContent label that can be read and replaced.
 */
using UnityEngine;

namespace FullInspector
{
    public interface tkContextLabelRequest
    {
        GUIContent Label { get; set; }
    }
}
