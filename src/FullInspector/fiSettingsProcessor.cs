/*
 * A settings step run through a single Process call.
 */
namespace FullInspector
{
    public interface fiSettingsProcessor
    {
        void Process();
    }
}
