/*
 * Runs the post-installation sequence in a borderless window. It first waits for the TestStand
 * Version Selector to finish, then optionally switches the TestStand version, then relaunches this
 * executable with the config-directory and LTT options, each as a separate process it waits on.
 * Control moves through events: the constructor starts the wait, its completion calls
 * PerformActions, which either selects a version and continues from that event or goes straight to
 * DoOtherTasks. DoOtherTasks runs on a thread pool thread, so its UI changes go through Invoke,
 * and the form is closed by a continuation scheduled back on the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;
using RENDANOR.Properties;
using System.Diagnostics;

namespace RENDANOR {
	public partial class FrmTsPostInstallation : Form {

		private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		private TsVersionSelector versionSelector;
		private string selTsVersion;
		private string tsCfgDir;
		private bool setLTT;

		public FrmTsPostInstallation(string selTsVersion=null, string tsCfgDir=null, bool setLTT=false) {
			InitializeComponent();
			Text = Program.APP_NAME;
			this.labelStatus.Text = "please wait ...";

			this.selTsVersion = selTsVersion;
			this.tsCfgDir = tsCfgDir;
			this.setLTT = setLTT;

			logger.Info("wait for initial TestStand Version Selector to finish");

			SetStatus(TsPostInstallationStatus.TestStandFinalization);
			// since the TestStand Version Selector writes the "SelectedVersion" value 
			// asynchronously when the user clicks "OK", we have to wait for that
			versionSelector = new TsVersionSelector();
			versionSelector.WaitForTestStandVersionSelectorCompleted += OnWaitForTestStandVersionSelectorCompleted;
			// Does not block the constructor; the outcome arrives in
			// OnWaitForTestStandVersionSelectorCompleted, subscribed on the line above.
			versionSelector.WaitForTestStandVersionSelectorAsync(60, progBar.MarqueeAnimationSpeed);
		}

		public void SetStatus(TsPostInstallationStatus status) {
			// The picture resource is looked up by the enum member's name, so each status shown
			// needs a bitmap resource of the same name.
			Bitmap img = (Bitmap)Resources.ResourceManager.GetObject(Convert.ToString(status));
			pictureBox1.Image = img;

			switch (status) {
				case TsPostInstallationStatus.TestStandFinalization:
					this.labelStatus.Text = "Waiting for TestStand Version Selector to finish installation ...";
					Size = new Size(518, 220);
					pictureBox1.Size = new Size(481, 112);
					break;
				case TsPostInstallationStatus.TestStandLicenseEvaluate:
				case TsPostInstallationStatus.TestStandLicenseEvaluate2:
					this.labelStatus.Text = "If the TestStand Licensing Wizard appears, click on 'Evaluate'";
					Size = new Size(518, 396);
					pictureBox1.Size = new Size(481, 287);
					break;
			}
		}

		/// <summary>
		/// A non-null error ends the whole post installation: no version switch or other task runs,
		/// and the dialog closes.
		/// </summary>
		void OnWaitForTestStandVersionSelectorCompleted(object sender, string error) {
			if (error != null) {
				logger.Error(error);
				Close();
			} else {
				PerformActions();
			}
		}

		void PerformActions() {
			// If version was specified switch TestStand version
			if (selTsVersion != null) {
				versionSelector.SelectVersionCompleted += OnSelectVersionCompleted;
				versionSelector.SelectVersionAsync(selTsVersion);
			} else {
				DoOtherTasks().ContinueWith(x => Close(), TaskScheduler.FromCurrentSynchronizationContext());
			}
		}

		/// <summary>
		/// Continues with the same tasks as the path without a version; the result string is
		/// received but not inspected.
		/// </summary>
		private void OnSelectVersionCompleted(object sender, string result) {
			DoOtherTasks().ContinueWith(x => Close(), TaskScheduler.FromCurrentSynchronizationContext());
		}

		private Task DoOtherTasks() {
			return Task.Run(() => {
				// Call this application again (with current version) to perform other tasks
				if (tsCfgDir != null) {
					// The licensing hint and picture are shown unless version 14.0 was selected.
					if (selTsVersion == null || selTsVersion != "14.0") {
						this.Invoke((Action)
							delegate { SetStatus(TsPostInstallationStatus.TestStandLicenseEvaluate); }
						);
					}
					// Backslashes before the closing quote are doubled, so they do not escape it.
					string cfgDirArgument = "\"" + System.Text.RegularExpressions.Regex.Replace(tsCfgDir, @"(\\+)$", "$1$1") + "\"";
					logger.Info("call " + Application.ExecutablePath + " " + Program.OPT_SET_CFG + " " + cfgDirArgument);
					// The child runs FrmMain in SET_TS_CFG_DIR mode, which shuts down after
					// applying the directory; waiting here keeps it finished before the LTT step
					// below starts.
					Process p = Process.Start(Application.ExecutablePath, Program.OPT_SET_CFG + " " + cfgDirArgument);
					p.WaitForExit();
				}

				if (setLTT) {
					if (selTsVersion == null || selTsVersion != "14.0") {
						this.Invoke((Action)
							delegate { SetStatus(TsPostInstallationStatus.TestStandLicenseEvaluate2); }
						);
					}
					logger.Info("call " + Application.ExecutablePath + " " + Program.OPT_SET_LTT);
					Process p = Process.Start(Application.ExecutablePath, Program.OPT_SET_LTT);
					p.WaitForExit();
				}
			});
		}
	}
}
