using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.TestStand.Interop.API;

namespace RENDANOR {

	/// <summary>
	/// Switches the active TestStand version, and waits for the installer's version selector.
	/// The events are raised on the caller's synchronization context, after the call has returned.
	/// </summary>
	public class TsVersionSelector {

		private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		public delegate void CompletedEventHandler(object sender, string message);

		/// <summary>
		/// The message is null on success, else the reason the wait ended.
		/// </summary>
		public event CompletedEventHandler WaitForTestStandVersionSelectorCompleted;

		/// <summary>
		/// The message is the version active after the switch.
		/// </summary>
		public event CompletedEventHandler SelectVersionCompleted;

		/// <summary>
		/// Makes an installed version the active one; an unknown version is logged and changes
		/// nothing.
		/// </summary>
		public void SelectVersion(string version) {
			if (!Installation.GetInstalledVersions().Contains(version)) {
				logger.Error("TestStand version '" + version + "' is not installed (installed: " + String.Join(", ", Installation.GetInstalledVersions()) + ")");
				return;
			}
			Installation.SelectVersion(version);
			logger.Info("TestStand version " + version + " selected");
		}

		public void SelectVersionAsync(string version) {
			SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
			Task.Run(() => {
				SelectVersion(version);
				string result = Installation.GetSelectedVersion();
				context.Post(state => SelectVersionCompleted?.Invoke(this, result), null);
			});
		}

		/// <summary>
		/// Polls until the version selector has written the selected version, at most
		/// timeoutSeconds.
		/// </summary>
		public void WaitForTestStandVersionSelectorAsync(int timeoutSeconds, int pollMilliseconds) {
			SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
			Task.Run(() => {
				Stopwatch watch = Stopwatch.StartNew();
				string error = null;
				while (Installation.GetSelectedVersion() == null) {
					if (watch.Elapsed.TotalSeconds >= timeoutSeconds) {
						error = "TestStand Version Selector did not finish within " + timeoutSeconds + " s";
						break;
					}
					System.Threading.Thread.Sleep(pollMilliseconds);
				}
				context.Post(state => WaitForTestStandVersionSelectorCompleted?.Invoke(this, error), null);
			});
		}
	}
}
