/*
 * Boxed value holder with explicit SaveState and LoadState steps.
 */
namespace FullInspector.Internal
{
    public interface fiIValueProxyAPI
    {
        object Value { get; set; }

        void SaveState();

        void LoadState();
    }
}
