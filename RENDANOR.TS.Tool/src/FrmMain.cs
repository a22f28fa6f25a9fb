using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace RENDANOR {
	public partial class FrmMain : Form {

		private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		public enum RunMode { NORMAL, SET_TS_CFG_DIR, SET_LTT_CONFIG };

		private TsController controller;
		private RunMode mode;
		private string param;

		/// <summary>
		/// False makes the form shut TestStand down right after a command-line action instead of
		/// staying open.
		/// </summary>
		private bool keepOpen = true;

		public FrmMain(RunMode mode = RunMode.NORMAL, string param = null, bool keepOpen=true) {
			InitializeComponent();
			this.mode = mode;
			this.param = param;
			this.keepOpen = keepOpen;
			// The controller reports through OutputMessage, which may be called from other
			// threads.
			controller = new TsController(OutputMessage);

			Text = Program.APP_NAME;
			Load += FrmMain_Load;
			FormClosing += FrmMain_FormClosing;
			// The application exits when the seqence file is unloaded, but by then the window has already closed. 
			// -> Let the controller notify the main form that shutdown has been finished and exit the application.
			controller.ShutdownFinished += Controller_ShutdownFinished;

			// These two buttons are only for development !
			buttonLoad.Visible = false;
			buttonUnload.Visible = false;
		}

		private void FrmMain_Load(object sender, EventArgs e) {
			// act according to the arguments the user specified
			switch (mode) {
				// An empty or null path is passed on unchanged so the config path can be reset;
				// only a non-empty path must exist as a folder.
				case RunMode.SET_TS_CFG_DIR:
					// if the TestStand path is correctly specified 
					if (String.IsNullOrEmpty(param) || Directory.Exists(param)) {
						// set it and exit
						controller.SetTsConfigPath(param);
					} else {
						// else display an error and don't do anything
						logger.Error("config dir '" + param + "' does not exist");
					}

					if (!keepOpen) {
						// Shutdown is reached even when the path was rejected, so a bad path still
						// ends a non-interactive run.
						controller.Shutdown();
					}
					break;

				case RunMode.SET_LTT_CONFIG:
					// Search paths are set before step types are added.
					controller.SetLttSearchPaths();
					controller.AddLttStepTypes();
					if (!keepOpen) {
						controller.Shutdown();
					}
					break;
			}
			ShowInfo();
		}

		private void FrmMain_FormClosing(object sender, FormClosingEventArgs e) {
			// Shutdown's result decides whether closing is cancelled; the application only exits
			// later through ShutdownFinished.
			e.Cancel = controller.Shutdown();
		}

		void Controller_ShutdownFinished(object sender, EventArgs e) {
			Application.Exit();
		}

		private void buttonSetLttConfig_Click(object sender, EventArgs e) {
			controller.SetLttTsConfigPath();
			MessageBox.Show(this, "This application will now restart in order for the changes to take effect.", Program.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			controller.Shutdown();
			// The marker file is read by Main after the TestStand domain ends; "APPLY" relaunches
			// with the toolkit setup, anything else relaunches plainly. It is relative to the
			// current working directory.
			using (StreamWriter sw = new StreamWriter(Program.APP_NAME + ".restart")) {
				sw.WriteLine("APPLY");
			}
		}

		private void buttonRemoveLttConfig_Click(object sender, EventArgs e) {
			// An empty path resets the configuration folder rather than setting one.
			controller.SetTsConfigPath("");
			MessageBox.Show(this, "This application will now restart in order for the changes to take effect.", Program.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			controller.Shutdown();
			using (StreamWriter sw = new StreamWriter(Program.APP_NAME + ".restart")) {
				sw.WriteLine("REMOVE");
			}
		}

		private void buttonLoad_Click(object sender, EventArgs e) {
			// show a file open dialog
			OpenFileDialog of = new OpenFileDialog();
			of.ShowDialog(this);
			// A cancelled dialog leaves FileName empty, which fails the existence check.
			if (File.Exists(of.FileName)) {
				// load the specified sequence file
				controller.LoadSequenceFile(of.FileName);
			}
		}

		private void buttonUnload_Click(object sender, EventArgs e) {
			// unload the current sequence file
			controller.UnloadSequenceFile();
		}

		private void buttonSetLttSearchPath_Click(object sender, EventArgs e) {
			controller.SetLttSearchPaths();
			ShowInfo();
		}

		private void buttonRemoveLttSearchPath_Click(object sender, EventArgs e) {
			controller.RemoveLttSearchPaths();
			ShowInfo();
		}

		private void buttonSetLttStepTypes_Click(object sender, EventArgs e) {
			controller.AddLttStepTypes();
			ShowInfo();
		}

		private void buttonRemoveLttStepTypes_Click(object sender, EventArgs e) {
			controller.RemoveLttStepTypes();
			ShowInfo();
		}

		/// <summary>
		/// Display any output in the output text box on this form 
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="clear">true = clear and write the message, false = append</param>
		private void OutputMessage(string message, bool clear = false) {
			logger.Info(message);

			// Both branches clear first when asked, then append one line, so the text box gets the
			// same result from any thread.
			if (txtOutput.InvokeRequired) {
				// Invoked because a thread other than the main thread is calling this method
				if (clear) txtOutput.Invoke((Action)
					delegate { txtOutput.Text = ""; }
				);
				txtOutput.Invoke((Action)
					delegate { txtOutput.Text += message + Environment.NewLine; }
				);
			} else {
				if (clear) txtOutput.Text = "";
				txtOutput.Text += message + Environment.NewLine;
			}
		}


		/// <summary>
		/// Display TestStand application information
		/// </summary>
		private void ShowInfo() {
			// The first line clears the box so each refresh shows only the current state.
			OutputMessage("TestStand version: " + controller.VersionString, true);
			OutputMessage("TestStand config path: " + controller.ConfigPath);
			OutputSearchPaths();
			OutputTypePalette();
		}

		/// <summary>
		/// Output a list of TestStand Search Paths.
		/// </summary>
		/// <returns>List of Search Paths.</returns>
		private IList<string> OutputSearchPaths() {
			// A failure while reading the list is written to the output instead of thrown; the
			// caller then gets null and any lines already written stay.
			try {
				OutputMessage("TestStand search paths:");
				IList<string> searchPaths = controller.GetSearchPaths();
				foreach (string path in searchPaths) {
					OutputMessage("\t" + path);
				}
				return searchPaths;
			} catch(Exception e) {
				OutputMessage(e.Message);
			}
			return null;
		}

		/// <summary>
		/// Output a list of TestStand Type Palette items.
		/// </summary>
		/// <returns>List of Type Palette itesm.</returns>
		private IList<string> OutputTypePalette() {
			try {
				OutputMessage("TestStand type palette:");
				IList<string> typePalette = controller.GetTypePalette();
				foreach (string type in typePalette) {
					OutputMessage("\t" + type);
				}
				return typePalette;
			} catch (Exception e) {
				OutputMessage(e.Message);
			}
			return null;
		}
	}
}
