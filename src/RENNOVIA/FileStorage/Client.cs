namespace RENNOVIA.FileStorage
{
    /// <summary>
    /// Top folders of the app's files in the object storage: configuration files (promo config,
    /// app id list) and the files the apps show of each other (promo bundles).
    /// </summary>
    public static class Client
    {
        public const string AppConfigContainer = "appconfig";
        public const string AppCommunicationContainer = "appcommunication";
    }
}
