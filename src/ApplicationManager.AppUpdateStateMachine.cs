/*
 * Holds update-related state for the application manager: two static string-to-int code tables,
 * the path of the update manifest next to the executable, small private helper types, and a flag
 * holder for the three update phases (web query, web download, installation). Each phase has its
 * own error flag and cancel flag. The combined ErrorState and CancelState read true when any phase
 * flag is set, and assigning them writes the same value into all three phases. The Reset methods
 * clear one phase or all of them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NGSolutionGlobals;
using NGReportGen;
using System.IO;
using NGScannerCommunication;
using NGSynapseCodec;
using System.ServiceProcess;
using System.Net.Sockets;
using NGPluginManager;
using NGVendor;


namespace DorriLia
{
    /// <summary>
    /// Class to manage most of the GUI related operations
    /// </summary>
    public partial class ApplicationManager : NGSolutionGlobals.IScannerDataProvider
    {
        /// <summary>
        /// Created empty here; being static, this table is shared by every ApplicationManager
        /// instance, as is the LS3578 table below.
        /// </summary>
        private static Dictionary<string, int> BeeperLEDCodesLS4278 = new Dictionary<string, int>();

        private static Dictionary<string, int> BeeperLEDCodesLS3578 = new Dictionary<string, int>();

        /// <summary>
        /// Pairs a scanner with its current state and a delay value, so the three can be stored and
        /// passed around as one object.
        /// </summary>
        private class RSMCompositeScanner
        {
            public RSMScanner Scanner { get; set; }

            public NGSolutionGlobals.GlobalEnumerations.RSMScannerStates State { get; set; }

            public int Delay { get; set; }
        }

        private enum Categories
        {
            SYMBOLOGIES,
            IMAGING,
            GENERAL
        }

        private enum PlugInQueryField
        {
            FAMILY,
            MODEL,
            FIRMWARE,
        }

        /// <summary>
        /// Built once when the type initializes, by joining the startup folder, the platform
        /// directory separator and the file name, so the manifest is always looked for beside the
        /// running executable.
        /// </summary>
        private static string APP_UPDATE_MANIFEST_FILE = System.Windows.Forms.Application.StartupPath + System.IO.Path.DirectorySeparatorChar + "AppUpdateManifest.NGManifest";

        private class AppUpdateStateMachine
        {
            public AppUpdateStateMachine() //Constructor
            {
            }

            public bool WebQueryCancelled { get; set; }

            public bool WebDownloadCancelled { get; set; }

            public bool InstallationCancelled { get; set; }

            public bool WebQueryError { get; set; }


            public bool WebDownloadError { get; set; }

            public bool InstallationError { get; set; }


            /// <summary>
            /// Example: with only WebDownloadError true, the getter returns true. Assigning false
            /// clears all three error flags, and assigning true sets all three, not just one phase.
            /// </summary>
            public bool ErrorState
            {
                get
                {
                    return WebQueryError || WebDownloadError || InstallationError;
                }
                set
                {
                    WebQueryError = value;
                    WebDownloadError = value;
                    InstallationError = value;
                }
            }

            /// <summary>
            /// Works like ErrorState, but over the three cancel flags: the getter ORs them and the
            /// setter overwrites all three.
            /// </summary>
            public bool CancelState
            {
                get
                {
                    return WebQueryCancelled || WebDownloadCancelled || InstallationCancelled;
                }
                set
                {
                    WebQueryCancelled = value;
                    WebDownloadCancelled = value;
                    InstallationCancelled = value;
                }
            }

            /// <summary>
            /// Clears only the query phase, so ErrorState or CancelState can still read true if the
            /// download or installation phase has its flag set.
            /// </summary>
            public void ResetWebQueryState()
            {
                WebQueryError = false;
                WebQueryCancelled = false;
            }

            public void ResetWebDownloadState()
            {
                WebDownloadError = false;
                WebDownloadCancelled = false;
            }

            public void ResetInstallationState()
            {
                InstallationError = false;
                InstallationCancelled = false;
            }

            /// <summary>
            /// Leaves every error and cancel flag false; the same as assigning false to both
            /// ErrorState and CancelState.
            /// </summary>
            public void ResetAllStates()
            {
                ResetWebQueryState();
                ResetWebDownloadState();
                ResetInstallationState();
            }
        }

    }
}
