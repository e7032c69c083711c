/*
 * Contract for objects that save and restore state, kept as key strings, value strings and Unity
 * object references, plus a restored flag and shared GUID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FullInspector
{
    public interface ISerializedObject
    {
        void RestoreState();

        void SaveState();

        bool IsRestored { get; set; }

        string SharedStateGuid { get; }

        List<Object> SerializedObjectReferences { get; set; }

        List<string> SerializedStateKeys { get; set; }

        List<string> SerializedStateValues { get; set; }
    }
}
