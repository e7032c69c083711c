/*
 * Severity of an inspector comment, from none up to error.
 */
namespace FullInspector
{
    public enum CommentType
    {
        None,
        Info,
        Warning,
        Error
    }
}
