namespace Alravia.Operation.Client.BridgeClient
{
    [System.Serializable]
    class Configuration
    {
        public string ApiHash;

        public long ApiId;

        public static Configuration Instance;

        public string Thumbprint;
    }
}
