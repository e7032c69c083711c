/*
 * Control contract: reports its context type and height, edits an object within a Rect, and takes
 * a shared id counter by reference so each control can claim ids.
 */
using System;

namespace FullInspector
{
    public interface tkIControl
    {
        Type ContextType { get; }

        object Edit(UnityEngine.Rect rect, object obj, object context, fiGraphMetadata metadata);

        float GetHeight(object obj, object context, fiGraphMetadata metadata);

        void InitializeId(ref int nextId);
    }
}
