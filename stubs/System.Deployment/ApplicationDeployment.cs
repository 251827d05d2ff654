// Stand-in for ClickOnce, the host that launches the program from a web page, on a machine that
// has none: a launch here is never a ClickOnce one. Only the members that the DealAxis Client
// calls are here.
using System;

namespace System.Deployment.Application
{
    /// <summary>
    /// The ClickOnce deployment of the running program; there is none, so the program takes its
    /// argument from the command line.
    /// </summary>
    public class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        /// <summary>
        /// False: the program was not launched through ClickOnce.
        /// </summary>
        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        /// <summary>
        /// No deployment, so null.
        /// </summary>
        public static ApplicationDeployment CurrentDeployment
        {
            get { return null; }
        }

        /// <summary>
        /// The URL that launched the deployment; none here.
        /// </summary>
        public Uri ActivationUri
        {
            get { return null; }
        }
    }
}
