/*
 * Reports the library's identity: the namespace as its name, the assembly version from metadata,
 * and a fixed date string. The combined forms look like "Name: Version" and "Name: Version -
 * Date".
 */
using System;

namespace MesSyStreaming
{
    public static class DllVersion
    {
        public static string GetDate()
        {
            return "2021.03.25";
        }

        public static string GetVersion()
        {
            // Reads the version of the assembly that contains DllVersion, not the calling
            // assembly.
            var version = System.Reflection.Assembly.GetAssembly(typeof(DllVersion)).GetName().Version.ToString();
            return version;
        }

        public static string GetName()
        {
            // Yields "MesSyStreaming", the namespace of this type.
            return typeof(DllVersion).Namespace;
        }

        public static string GetNameAndVersion()
        {
            return GetName() + ": " + GetVersion();
        }

        public static string GetNameVersionAndDate()
        {
            return GetName() + ": " + GetVersion() + " - " + GetDate();
        }
    }
}
