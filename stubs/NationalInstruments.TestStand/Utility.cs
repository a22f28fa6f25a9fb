// Stand-in for TestStand's .NET utility library (NationalInstruments.TestStand.Utility): starts
// the application's entry point and runs its main form.
using System;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.Utility
{
    public delegate void MainEntryPointDelegate(string[] args);

    public delegate void DisplayErrorDelegate(string caption, string message);

    public static class LaunchTestStandApplicationInNewDomain
    {
        /// <summary>
        /// Runs the entry point (in this domain) and reports an exception it throws through
        /// displayError.
        /// </summary>
        public static void LaunchProtected(MainEntryPointDelegate mainEntryPoint, string[] args, string applicationName, DisplayErrorDelegate displayError)
        {
            try
            {
                mainEntryPoint(args);
            }
            catch (Exception e)
            {
                displayError(applicationName, e.Message);
            }
        }
    }

    public static class ApplicationWrapper
    {
        public static void Run(Form mainForm)
        {
            Application.Run(mainForm);
        }
    }
}
