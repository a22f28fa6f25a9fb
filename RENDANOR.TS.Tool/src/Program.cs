/*
 * Parses the command line and picks one of three paths: a post-installation dialog, a direct
 * TestStand version switch, or the main form run through TestStand's protected launch helper.
 * Options are matched by exact string, and an option's parameter is whichever argument follows it.
 * After the main form's run returns, a restart marker file written by FrmMain decides whether this
 * executable starts again, and with which options.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Utility;
using System.IO;
using System.Diagnostics;

namespace RENDANOR {
	static class Program {

		private static FrmMain mainForm = null;

		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		public const string APP_NAME = "RENDANOR.TS.Tool";

		public static readonly string OPT_SEL_VER = "--select-version";
		public static readonly string OPT_SET_CFG = "--set-config-dir";
		public static readonly string OPT_SET_LTT = "--set-ltt-config";
		public static readonly string OPT_NEW_INST = "--new-installation";
		public static readonly string OPT_KEEP_OPEN = "--keep-open";

		private static void PrintUsage()
		{
			Console.WriteLine(APP_NAME + " " + OPT_SEL_VER + " <version> [" + OPT_KEEP_OPEN + "]");
			Console.WriteLine(APP_NAME + " " + OPT_SET_CFG + " <directory>");
			Console.WriteLine(APP_NAME + " " + OPT_SET_LTT + " [" + OPT_KEEP_OPEN + "]");
			Console.WriteLine(APP_NAME + " " + OPT_NEW_INST + " [" + OPT_SEL_VER + " <version>] [" + OPT_SET_CFG + " <dir>] [" + OPT_SET_LTT + "]");
		}

		private static void CheckArguments(string[] args) {
			if(args.Length == 0) {
				return;
			}
			logger.Info(APP_NAME + " started with args: " + String.Join(" ", args));
		}
		
		[STAThread]
		static void Main(string[] args) {

			logger.Info("**********************************************************************");

			CheckArguments(args);

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// With CatchException, exceptions on the UI thread go to Application_ThreadException,
			// which logs and shows them instead of ending the process.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

			// check if user wants to keep this application open
			bool keepOpen = HasOption(args, OPT_KEEP_OPEN) >= 0;

			// check if user wants to select a TestStand version
			string selTsVersion = GetOptionParameter(args, OPT_SEL_VER);

			// check if user wants to perform post installation
			if(HasOption(args, OPT_NEW_INST) >= 0) {
				// This branch takes precedence over all others and returns once the dialog closes;
				// the dialog relaunches this executable for the config directory and LTT steps
				// rather than doing them here.
				string version = GetOptionParameter(args, OPT_SEL_VER);
				string cfgDir = GetOptionParameter(args, OPT_SET_CFG);
				bool setLTT = HasOption(args, OPT_SET_LTT) >= 0;
				FrmTsPostInstallation f = new FrmTsPostInstallation(version, cfgDir, setLTT);
				f.ShowDialog();
				logger.Info("post installation finished");
				return;
			}

			// check if user wants to simply select a specific TestStand version
			if(selTsVersion != null) {
				TsVersionSelector vSelector = new TsVersionSelector();
				vSelector.SelectVersion(selTsVersion);
				// With --keep-open the main form also starts afterwards, with the same arguments.
				if(!keepOpen)
					return;
			}

			// run the main application inside a protected domain
			LaunchTestStandApplicationInNewDomain.LaunchProtected(MainEntryPoint, args, APP_NAME, DisplayError);

			// The marker path is relative, so it resolves against the current working directory.
			// FrmMain writes APPLY after setting the LTT config path and REMOVE after clearing it;
			// APPLY restarts with --set-ltt-config --keep-open, anything else restarts with no
			// arguments.
			if(File.Exists(Program.APP_NAME + ".restart")) {
				string action = File.ReadAllText(Program.APP_NAME + ".restart");
				File.Delete(Program.APP_NAME + ".restart");
				if(action.StartsWith("APPLY")) {
					Process.Start(Application.ExecutablePath, OPT_SET_LTT + " " + OPT_KEEP_OPEN);
				} else {
					Process.Start(Application.ExecutablePath);
				}
			}

		}

		private static void MainEntryPoint(string[] args) {
			// check if user wants to set a TestStand path
			string newTsConfigPath = GetOptionParameter(args, OPT_SET_CFG);
			// --set-config-dir wins over --set-ltt-config, and that mode always passes keepOpen as
			// false.
			if(newTsConfigPath != null) {
				mainForm = new FrmMain(FrmMain.RunMode.SET_TS_CFG_DIR, newTsConfigPath, false);
			} else {
				// check if user wants to set LTT config
				if(HasOption(args, OPT_SET_LTT) >= 0) {
					bool keepOpen = HasOption(args, OPT_KEEP_OPEN) >= 0;
					mainForm = new FrmMain(FrmMain.RunMode.SET_LTT_CONFIG, null, keepOpen);
				} else {
					mainForm = new FrmMain();
				}
			}
			if(mainForm != null) {
				ApplicationWrapper.Run(mainForm);
			}
		}

		/// <summary>
		/// Returns the index of the first argument equal to option (ordinal, case-sensitive), or
		/// -1.
		/// </summary>
		private static int HasOption(string[] args, string option) {
			for(int i = 0; i < args.Length; i++) {
				if(args[i].Equals(option)) {
					return i;
				}
			}
			return -1;
		}

		private static string GetOptionParameter(string[] args, string option) {
			int opt = HasOption(args, option);
			// The increment moves opt to the argument after the option, e.g. {"--select-version",
			// "14.0"}: opt 0 becomes 1, length 2 > 1, so "14.0" is returned; a trailing option
			// gives null, and a following option such as --keep-open is returned as the parameter.
			if(opt >= 0 && args.Length > (opt += 1)) {
				return args[opt];
			}
			return null;
		}

		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e) {
			logger.Error(e.Exception);
			MessageBox.Show(e.Exception.Message, APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private static void DisplayError(string caption, string message)
		{
			logger.Error(message);
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
