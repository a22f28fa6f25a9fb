/*
 * Static helpers for preparing an output path: replacing time and date tags, creating the parent
 * folder, and adding a numeric index when the file already exists. Tags must be resolved before
 * the index check, because the check looks at the literal path.
 */
using RENDANOR.EventMessaging.GenericSubscriber;
using System;
using System.IO;

namespace RENDANOR.EventMessaging.GenericSubscriber
{
    public static class FileName
    {
        /// <summary>
        /// Returns the path unchanged when no file exists there; otherwise it returns the first
        /// free indexed variant, so data.csv becomes data(1).csv, or data(2).csv if that one exists
        /// too.
        /// </summary>
        public static string GetIndexedPathIfNecessary(string filePath)
        {
            if (File.Exists(filePath))
            {
                string dir = Path.GetDirectoryName(filePath);
                string newPath = "";
                bool pathExists = true;
                int index = 1;
                while (pathExists)
                {
                    newPath = Path.Combine(dir, Path.GetFileNameWithoutExtension(filePath) + "(" + index.ToString() + ")" + Path.GetExtension(filePath));
                    pathExists = File.Exists(newPath);
                    index++;
                }
                filePath = newPath;
            }
            return filePath;
        }

        public static void CreateDirectoryIfNecessary(string filePath)
        {
            // Creating the parent directory when it already exists does nothing; a bare file name
            // has none and goes to the working folder.
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }
        }

        /// <summary>
        /// &lt;time&gt; becomes hours through milliseconds (HHmmssfff) and &lt;date&gt; becomes
        /// yyyyMMdd, both from the local clock; all other text is kept.
        /// </summary>
        public static string HandleFilePathTags(string filePath)
        {
            filePath = filePath.Replace("<time>", DateTime.Now.ToString("HHmmssfff"));
            filePath = filePath.Replace("<date>", DateTime.Now.ToString("yyyyMMdd"));
            return filePath;
        }

    }
}
