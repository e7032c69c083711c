/*
 * Lets a graph metadata item decide whether it is serialized.
 */
namespace FullInspector
{
    public interface IGraphMetadataItemPersistent
    {
        bool ShouldSerialize();
    }
}
