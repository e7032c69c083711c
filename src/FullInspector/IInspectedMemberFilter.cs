/*
 * Filter that accepts or rejects inspected properties and methods, one at a time.
 */
namespace FullInspector
{
    public interface IInspectedMemberFilter
    {
        bool IsInterested(InspectedProperty property);

        bool IsInterested(InspectedMethod method);
    }
}
