/*
 * Azure Storage resource kind: either a container or a single blob.
 */
using System.Security.Cryptography;

namespace Azure.StorageServices
{
    public enum ResType
    {
        container,
        blob
    }
}
