// Stands in for the scanner driver and the attached scanners: the arguments of the event raised
// for the scanners the driver finds.
using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGScannerCommunication
{
    /// <summary>
    /// Handler of RSMControl.ScannersFound.
    /// </summary>
    public delegate void RSMScannerDiscoveryEventHandler(object sender, RSMScannerDiscoveryArgs e);

    /// <summary>
    /// The scanners found.
    /// </summary>
    public class RSMScannerDiscoveryArgs : EventArgs
    {
        private List<RSMScanner> _Scanners;

        /// <summary>
        /// Arguments for the scanners found.
        /// </summary>
        public RSMScannerDiscoveryArgs(List<RSMScanner> scanners)
        {
            _Scanners = scanners;
        }

        /// <summary>
        /// The scanners found.
        /// </summary>
        public List<RSMScanner> Scanners
        {
            get { return _Scanners; }
        }
    }
}
