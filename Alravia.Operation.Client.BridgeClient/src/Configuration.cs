/*
 * Keeps the API settings in one static Instance, which Load fills from Configuration.bin and Save
 * writes back whole with BinaryFormatter; the relative file name resolves against the current
 * working folder.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace Alravia.Operation.Client.BridgeClient
{
    [System.Serializable]
    class Configuration
    {
        public string ApiHash;

        public long ApiId;

        public static Configuration Instance;

        public string Thumbprint;

        const string FileName = "Configuration.bin";

        /// <summary>
        /// Loads Instance from Configuration.bin in the working folder, beside telegram.session.
        /// </summary>
        public static void Load()
        {
            // When the file is missing, Instance keeps its earlier value, which stays null if
            // nothing has set it.
            if (File.Exists(FileName))
                using (var stream = File.OpenRead(FileName))
                    Instance = (Configuration)new BinaryFormatter().Deserialize(stream);
        }

        public static void Save()
        {
            using (var stream = File.Create(FileName))
                new BinaryFormatter().Serialize(stream, Instance);
        }
    }
}
