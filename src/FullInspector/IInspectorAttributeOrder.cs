/*
 * Numeric sort order exposed by inspector attributes; double allows fine ordering.
 */
namespace FullInspector
{
    public interface IInspectorAttributeOrder
    {
        double Order { get; }
    }
}
