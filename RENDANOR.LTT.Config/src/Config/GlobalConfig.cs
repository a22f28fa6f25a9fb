using System;
using System.IO;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// The LTT configuration files, in the folder named by the environment variable
    /// LTT_CONFIG_DIR, by default the Config folder beside the program. A missing file gives the
    /// defaults.
    /// </summary>
    public static class GlobalConfig
    {
        private static readonly object locker = new object();
        private static LttMainConfig mainConfig;

        public static string ConfigDirectory
        {
            get
            {
                string directory = Environment.GetEnvironmentVariable("LTT_CONFIG_DIR");
                return string.IsNullOrEmpty(directory) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config") : directory;
            }
        }

        /// <summary>
        /// Loaded on first use; never null.
        /// </summary>
        public static LttMainConfig MainConfig
        {
            get
            {
                LoadMainConfig(false);
                return mainConfig;
            }
        }

        /// <summary>
        /// Loads the main configuration unless it is loaded already; reload reads it again.
        /// </summary>
        public static void LoadMainConfig(bool reload)
        {
            lock (locker)
            {
                if (mainConfig == null || reload)
                {
                    mainConfig = Load<LttMainConfig>("MainConfig.xml");
                }
            }
        }

        /// <summary>
        /// What is recorded, and where (DataRecordingConfig.xml), read anew on each call.
        /// </summary>
        public static LttDataRecordingConfig LoadDataRecordingConfig()
        {
            return Load<LttDataRecordingConfig>("DataRecordingConfig.xml");
        }

        public static void SaveMainConfig()
        {
            lock (locker)
            {
                Directory.CreateDirectory(ConfigDirectory);
                using (var writer = new StreamWriter(Path.Combine(ConfigDirectory, "MainConfig.xml")))
                {
                    new XmlSerializer(typeof(LttMainConfig)).Serialize(writer, MainConfig);
                }
            }
        }

        private static T Load<T>(string fileName) where T : new()
        {
            string path = Path.Combine(ConfigDirectory, fileName);
            if (!File.Exists(path))
            {
                return new T();
            }
            using (var reader = new StreamReader(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
