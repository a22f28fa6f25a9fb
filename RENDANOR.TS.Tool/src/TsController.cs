using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NationalInstruments.TestStand.Interop.API;

namespace RENDANOR {

	/// <summary>
	/// Opens the TestStand engine and sets it up for LTT. Reports what it does through the output
	/// method (message, clear).
	/// The LTT files come from the LTT installation the tool belongs to: the folder named by the
	/// environment variable RENDANOR_LTT_DIR, by default the tool's own folder. Below it:
	/// TestStand\Sequences and TestStand\CodeModules (search folders), TestStand\Types\LTT_Types.ini
	/// (type palette) and TestStand\Cfg (LTT configuration folder).
	/// </summary>
	public class TsController {

		private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		private readonly Action<string, bool> output;
		private readonly SynchronizationContext context;
		private readonly Engine engine;
		private SequenceFile sequenceFile;
		private bool shutdownStarted;
		private bool shutdownFinished;

		/// <summary>
		/// Raised on the creator's thread once the engine has shut down.
		/// </summary>
		public event EventHandler ShutdownFinished;

		/// <summary>
		/// Read at engine start, so both still answer after Shutdown.
		/// </summary>
		public string VersionString { get; }
		public string ConfigPath { get; }

		public TsController(Action<string, bool> output) {
			this.output = output;
			context = SynchronizationContext.Current ?? new SynchronizationContext();
			engine = new Engine();
			engine.UIMessageEvent += Engine_UIMessageEvent;
			VersionString = engine.VersionString;
			ConfigPath = engine.GetTestStandPath(TestStandPaths.TestStandPath_Config);
		}

		public static string LttDirectory {
			get {
				string directory = Environment.GetEnvironmentVariable("RENDANOR_LTT_DIR");
				return String.IsNullOrEmpty(directory) ? AppDomain.CurrentDomain.BaseDirectory : directory;
			}
		}

		public static string[] LttSearchPaths => new[] {
			Path.Combine(LttDirectory, "TestStand", "Sequences"),
			Path.Combine(LttDirectory, "TestStand", "CodeModules")
		};

		public static string[] LttTypePalettes => new[] { Path.Combine(LttDirectory, "TestStand", "Types", "LTT_Types.ini") };

		public static string LttConfigPath => Path.Combine(LttDirectory, "TestStand", "Cfg");

		public IList<string> GetSearchPaths() {
			return engine.SearchDirectories.Select(d => d.Path).ToList();
		}

		public IList<string> GetTypePalette() {
			return engine.GetTypePaletteFileList().ToList();
		}

		/// <summary>
		/// Null or "" resets to the default configuration folder; the engine uses it from its next
		/// start.
		/// </summary>
		public void SetTsConfigPath(string path) {
			engine.SetConfigDirectoryForNextStart(path);
			if (String.IsNullOrEmpty(path)) {
				output("TestStand config path reset to the default (after restart)", false);
			} else {
				output("TestStand config path set to '" + path + "' (after restart)", false);
			}
		}

		public void SetLttTsConfigPath() {
			SetTsConfigPath(LttConfigPath);
		}

		/// <summary>
		/// Adds the LTT folders that are not yet search directories.
		/// </summary>
		public void SetLttSearchPaths() {
			foreach (string path in LttSearchPaths) {
				if (engine.SearchDirectories.Any(d => SamePath(d.Path, path))) {
					output("search path already set: " + path, false);
				} else {
					engine.SearchDirectories.Add(engine.NewSearchDirectory(path));
					output("search path added: " + path, false);
				}
			}
			engine.CommitSearchDirectories();
		}

		public void RemoveLttSearchPaths() {
			foreach (string path in LttSearchPaths) {
				foreach (SearchDirectory directory in engine.SearchDirectories.Where(d => SamePath(d.Path, path)).ToList()) {
					engine.SearchDirectories.Remove(directory);
					output("search path removed: " + path, false);
				}
			}
			engine.CommitSearchDirectories();
		}

		public void AddLttStepTypes() {
			List<string> palette = engine.GetTypePaletteFileList().ToList();
			foreach (string file in LttTypePalettes) {
				if (palette.Any(p => SamePath(p, file))) {
					output("type palette already set: " + file, false);
				} else {
					palette.Add(file);
					output("type palette added: " + file, false);
				}
			}
			engine.SetTypePaletteFileList(palette.ToArray());
		}

		public void RemoveLttStepTypes() {
			List<string> palette = engine.GetTypePaletteFileList().ToList();
			foreach (string file in LttTypePalettes) {
				if (palette.RemoveAll(p => SamePath(p, file)) > 0) {
					output("type palette removed: " + file, false);
				}
			}
			engine.SetTypePaletteFileList(palette.ToArray());
		}

		public void LoadSequenceFile(string path) {
			if (sequenceFile != null) {
				UnloadSequenceFile();
			}
			sequenceFile = engine.GetSequenceFileEx(path);
			output("sequence file loaded: " + path, false);
		}

		public void UnloadSequenceFile() {
			if (sequenceFile == null) {
				output("no sequence file loaded", false);
				return;
			}
			engine.ReleaseSequenceFileEx(sequenceFile);
			output("sequence file unloaded: " + sequenceFile.Path, false);
			sequenceFile = null;
		}

		/// <summary>
		/// The first call releases a loaded sequence file and starts the engine shutdown; until it
		/// has finished, the answer is true (keep the window open). Once ShutdownFinished has been
		/// raised, it is false.
		/// </summary>
		public bool Shutdown() {
			if (shutdownFinished) {
				return false;
			}
			if (!shutdownStarted) {
				shutdownStarted = true;
				if (sequenceFile != null) {
					UnloadSequenceFile();
				}
				logger.Info("TestStand shutdown started");
				engine.ShutDown(false);
			}
			return true;
		}

		private void Engine_UIMessageEvent(UIMessage uiMsg) {
			if (uiMsg.Event == UIMessageCodes.UIMsg_ShutDownComplete) {
				engine.ShutDown(true);
				logger.Info("TestStand shutdown finished");
				context.Post(state => {
					shutdownFinished = true;
					ShutdownFinished?.Invoke(this, EventArgs.Empty);
				}, null);
			}
		}

		private static bool SamePath(string a, string b) {
			return String.Equals(Path.GetFullPath(a).TrimEnd('/', '\\'), Path.GetFullPath(b).TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase);
		}
	}
}
