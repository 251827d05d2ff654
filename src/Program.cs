using System;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Evnovio.DealAxis.Client
{
    /// <summary>
    /// Chooses which window to run from the activation URL or first command-line argument.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // first check whether the loader has full trust, launching from the browser will not be given this
            if (!Program.IsFullTrust)
            {
                MessageBox.Show("The DealAxis Client must be run with Full Trust. This can be done by running the executable from the local PC.",
                    "Invalid Environment Detected", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // retrieve the command line args
                string args = string.Empty;
                // A ClickOnce launch passes its parameters in the activation URI, not on the
                // command line; either source leaves args empty when absent.
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    if (System.Deployment.Application.ApplicationDeployment.CurrentDeployment != null
                         && System.Deployment.Application.ApplicationDeployment.CurrentDeployment.ActivationUri != null)
                    {
                        args = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.ActivationUri.ToString();
                    }
                }
                else
                {
                    string[] commandLineArgs = Environment.GetCommandLineArgs();
                    // Index 0 is the executable path, so only the first real argument is used.
                    if (commandLineArgs.Length > 1) args = commandLineArgs[1];
                }

                // Matching is a plain substring test, checked in this order; a URL holding several
                // flags runs only the first match, and anything else goes to the loader.
                if (args.Contains("INSTALLNETSECURITY=Y"))
                {
                    // show window to install .net security
                    Application.Run(new InstallerForm(args, true));
                }
                else if (args.Contains("VIEWNETSECURITY=Y"))
                {
                    // show window to view installed .net security
                    Application.Run(new XmlInfoForm(Evnovio.DealAxis.Client.Processing.CodeAccessReader.Read(), true, false));
                }
                else if (args.Contains("VIEWSYSTEMINFO=Y"))
                {
                    // show window to view system info
                    Evnovio.DealAxis.Client.Processing.SystemInfoReader reader = new Evnovio.DealAxis.Client.Processing.SystemInfoReader();
                    // A failed read is reported without stopping, and the form still opens with
                    // whatever results were gathered.
                    try
                    {
                        reader.Read();
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.ReportError(exception, null, true);
                    }
                    Application.Run(new XmlInfoForm(reader.ResultsDocument, true, false));
                }
                else
                {
                    // run the DealAxisClient loader which checks the system configuration
                    Application.Run(new LoaderForm(args));
                }
            }
            catch (Exception exception)
            {
                // in theory any errors should be caught by the loader form, but not guaranteed if error occurs during construction or in method called from OnShown()
                ErrorHandler.ReportError(exception, null, true);
            }
        }

        // determines whether the app is fulltrust
        private static bool IsFullTrust
        {
            // Demanding the FullTrust set throws SecurityException when any caller lacks it; only
            // that exception means false, others propagate.
            get
            {
                try
                {
                    new NamedPermissionSet("FullTrust").Demand();
                    return true;
                }
                catch (SecurityException)
                {
                    return false;
                }
            }
        }
    }
}
