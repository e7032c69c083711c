/*
 * Struct holding one fiGraphMetadata reference for a child node.
 */
namespace FullInspector
{
    public struct fiGraphMetadataChild
    {
        public fiGraphMetadata Metadata;
    }
}
