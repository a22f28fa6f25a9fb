// Stand-in for a TestStand installation: the state that TestStand keeps in the registry and in
// its configuration folders lives in files under one folder, named by the environment variable
// TESTSTAND_STANDIN_DIR (default: TestStandStandIn in the user's local application data).
//   Versions/<version>/             one folder per installed version (created: 2020, when none)
//   Versions/<version>/Cfg/         the version's default configuration folder
//   Versions/<version>/ConfigDirectory.txt   the configuration folder set for the next start
//   SelectedVersion.txt             the active version, written by the version selector
//   <configuration folder>/SearchDirectories.txt, TypePalettes.txt   one entry per line
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NationalInstruments.TestStand.Interop.API
{
    public static class Installation
    {
        public static string StateDirectory
        {
            get
            {
                string directory = Environment.GetEnvironmentVariable("TESTSTAND_STANDIN_DIR");
                if (string.IsNullOrEmpty(directory))
                {
                    directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TestStandStandIn");
                }
                if (!Directory.Exists(Path.Combine(directory, "Versions")))
                {
                    Directory.CreateDirectory(Path.Combine(directory, "Versions", "2020"));
                }
                return directory;
            }
        }

        public static string[] GetInstalledVersions()
        {
            return Directory.GetDirectories(Path.Combine(StateDirectory, "Versions")).Select(Path.GetFileName).OrderBy(v => v).ToArray();
        }

        /// <summary>
        /// The version the version selector has written; null until it has.
        /// </summary>
        public static string GetSelectedVersion()
        {
            string file = Path.Combine(StateDirectory, "SelectedVersion.txt");
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }

        public static void SelectVersion(string version)
        {
            if (!GetInstalledVersions().Contains(version))
            {
                throw new ArgumentException("TestStand " + version + " is not installed.");
            }
            File.WriteAllText(Path.Combine(StateDirectory, "SelectedVersion.txt"), version);
        }

        /// <summary>
        /// The selected version, or the newest one installed.
        /// </summary>
        internal static string ActiveVersion => GetSelectedVersion() ?? GetInstalledVersions().Last();

        internal static string VersionDirectory(string version) => Path.Combine(StateDirectory, "Versions", version);

        internal static string DefaultConfigDirectory(string version) => Path.Combine(VersionDirectory(version), "Cfg");

        internal static List<string> ReadList(string file) => File.Exists(file) ? File.ReadAllLines(file).Where(line => line.Length > 0).ToList() : new List<string>();

        internal static void WriteList(string file, IEnumerable<string> entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, entries);
        }
    }
}
