/*
 * Persistent metadata provider: restores or resets data on a target Unity object and reports which
 * metadata type it handles.
 */
using System;
using FullInspector.Internal;

namespace FullInspector
{
    public interface fiIPersistentMetadataProvider
    {
        void RestoreData(fiUnityObjectReference target);

        void Reset(fiUnityObjectReference target);

        Type MetadataType { get; }
    }
}
