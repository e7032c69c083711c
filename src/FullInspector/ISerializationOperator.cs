/*
 * Maps Unity objects to integer storage ids and back again.
 */
using UnityEngine;

namespace FullInspector
{
    public interface ISerializationOperator
    {
        Object RetrieveObjectReference(int storageId);

        int StoreObjectReference(Object obj);
    }
}
