/*
 * Layout sizing rule: a rule either expands to fill or stays fixed.
 */
namespace FullInspector.LayoutToolkit
{
    public enum fiExpandMode
    {
        Expand,
        Fixed
    }
}
