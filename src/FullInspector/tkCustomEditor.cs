/*
 * Supplies the tkControlEditor used to edit the implementing type.
 */
namespace FullInspector
{
    public interface tkCustomEditor
    {
        tkControlEditor GetEditor();
    }
}
