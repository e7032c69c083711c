/*
 * Supplies an enumerable of attribute objects for collection members.
 */
using System.Collections.Generic;

namespace FullInspector
{
    public interface fiICollectionAttributeProvider
    {
        IEnumerable<object> GetAttributes();
    }
}
