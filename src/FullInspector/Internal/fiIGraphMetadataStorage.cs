/*
 * Restores stored graph metadata into a given Unity object reference.
 */
namespace FullInspector.Internal
{
    public interface fiIGraphMetadataStorage
    {
        void RestoreData(fiUnityObjectReference target);
    }
}
