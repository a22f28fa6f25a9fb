// Stand-in for the TestStand engine (NationalInstruments.TestStand.Interop.API): version,
// configuration folder, search directories, type palette files, sequence files and an
// asynchronous shutdown. Its state is kept in files (see Installation).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum TestStandPaths { TestStandPath_Config }

    public enum UIMessageCodes
    {
        UIMsg_ShutDownComplete = 4,
        UIMsg_UserMessageBase = 10000
    }

    public class UIMessage
    {
        public UIMessageCodes Event { get; internal set; }
    }

    public delegate void UIMessageEventHandler(UIMessage uiMsg);

    public class SequenceFile
    {
        public string Path { get; internal set; }
    }

    public class SearchDirectory
    {
        public string Path { get; internal set; }
    }

    public class Engine
    {
        private readonly string version;
        private readonly string configDirectory;
        private readonly List<SearchDirectory> searchDirectories;
        private readonly List<SequenceFile> loadedFiles = new List<SequenceFile>();
        private bool shutDown;

        /// <summary>
        /// Raised from another thread, as TestStand does when UI message polling is off.
        /// </summary>
        public event UIMessageEventHandler UIMessageEvent;

        /// <summary>
        /// Starts the active version with the configuration folder set for it.
        /// </summary>
        public Engine()
        {
            version = Installation.ActiveVersion;
            string configFile = Path.Combine(Installation.VersionDirectory(version), "ConfigDirectory.txt");
            configDirectory = File.Exists(configFile) ? File.ReadAllText(configFile).Trim() : Installation.DefaultConfigDirectory(version);
            searchDirectories = Installation.ReadList(SearchDirectoriesFile).ConvertAll(path => new SearchDirectory { Path = path });
        }

        private string SearchDirectoriesFile => Path.Combine(configDirectory, "SearchDirectories.txt");
        private string TypePalettesFile => Path.Combine(configDirectory, "TypePalettes.txt");

        public string VersionString => CheckRunning(version);

        public string GetTestStandPath(TestStandPaths path) => CheckRunning(configDirectory);

        /// <summary>
        /// The configuration folder of the next engine start; null or "" sets the default one.
        /// </summary>
        public void SetConfigDirectoryForNextStart(string directory)
        {
            string file = Path.Combine(Installation.VersionDirectory(CheckRunning(version)), "ConfigDirectory.txt");
            if (string.IsNullOrEmpty(directory))
            {
                File.Delete(file);
            }
            else
            {
                File.WriteAllText(file, directory);
            }
        }

        /// <summary>
        /// The search directories in use; changes take effect with CommitSearchDirectories.
        /// </summary>
        public IList<SearchDirectory> SearchDirectories => CheckRunning(searchDirectories);

        public SearchDirectory NewSearchDirectory(string path) => new SearchDirectory { Path = path };

        public void CommitSearchDirectories()
        {
            Installation.WriteList(SearchDirectoriesFile, CheckRunning(searchDirectories).ConvertAll(directory => directory.Path));
        }

        public string[] GetTypePaletteFileList() => CheckRunning(Installation.ReadList(TypePalettesFile)).ToArray();

        public void SetTypePaletteFileList(string[] files)
        {
            Installation.WriteList(TypePalettesFile, CheckRunning(files));
        }

        public SequenceFile GetSequenceFileEx(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Sequence file not found.", path);
            }
            var file = new SequenceFile { Path = path };
            CheckRunning(loadedFiles).Add(file);
            return file;
        }

        public bool ReleaseSequenceFileEx(SequenceFile file) => loadedFiles.Remove(file);

        /// <summary>
        /// ShutDown(false) starts the shutdown and posts UIMsg_ShutDownComplete; ShutDown(true)
        /// ends the engine.
        /// </summary>
        public void ShutDown(bool final)
        {
            if (final)
            {
                shutDown = true;
                return;
            }
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(100);
                UIMessageEvent?.Invoke(new UIMessage { Event = UIMessageCodes.UIMsg_ShutDownComplete });
            });
        }

        private T CheckRunning<T>(T value)
        {
            if (shutDown)
            {
                throw new InvalidOperationException("The TestStand engine has been shut down.");
            }
            return value;
        }
    }
}
