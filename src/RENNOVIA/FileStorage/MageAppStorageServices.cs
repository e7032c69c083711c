namespace RENNOVIA.FileStorage
{
    /// <summary>
    /// The object-storage services a file can be fetched from.
    /// </summary>
    public enum MageAppStorageServices
    {
        OVH,
        Azure
    }
}
