using System.Collections.Generic;
using System.Net;

namespace NGSolutionGlobals
{
    /// <summary>
    /// A scanner attached through RSM, as the scanner driver reports it.
    /// </summary>
    public class RSMScanner
    {
        /// <summary>
        /// Values of BluetoothState.
        /// </summary>
        public static class BluetoothStates
        {
            /// <summary>A Bluetooth base (cradle).</summary>
            public const int Base = 1;
        }

        private Dictionary<string, string> _Properties = new Dictionary<string, string>();

        /// <summary>
        /// A scanner with its serial number and model, attached to the host at hostAddress.
        /// </summary>
        public RSMScanner(string serialNumber, string model, IPAddress hostAddress)
        {
            SerialNumber = serialNumber;
            Model = model;
            HostIPAddress = hostAddress;
        }

        /// <summary>Driver id of the scanner.</summary>
        public int Id { get; set; }
        /// <summary>Driver id of the device the scanner is attached through.</summary>
        public int ParentScannerID { get; set; }
        /// <summary>Model.</summary>
        public string Model { get; set; }
        /// <summary>Model of the paired device.</summary>
        public string SecondaryModel { get; set; }
        /// <summary>Serial number.</summary>
        public string SerialNumber { get; set; }
        /// <summary>Firmware.</summary>
        public string Firmware { get; set; }
        /// <summary>Firmware of the paired device.</summary>
        public string SecondaryFirmware { get; set; }
        /// <summary>Configuration name stored in the scanner.</summary>
        public string ConfigName { get; set; }
        /// <summary>Version of the configuration file loaded.</summary>
        public string ConfigFileVersion { get; set; }
        /// <summary>Time stamp.</summary>
        public string DateTimeStamp { get; set; }
        /// <summary>Date of manufacture.</summary>
        public string DateOfManufacture { get; set; }
        /// <summary>Date of the last programming.</summary>
        public string DateofEProgramming { get; set; }
        /// <summary>Current activity.</summary>
        public string Activity { get; set; }
        /// <summary>Status.</summary>
        public string Status { get; set; }
        /// <summary>Address of the host the scanner is attached to.</summary>
        public IPAddress HostIPAddress { get; set; }
        /// <summary>Whether the scanner speaks RSM 2.0 or later.</summary>
        public bool IsRSM2 { get; set; }
        /// <summary>Bluetooth state (0: none, see BluetoothStates).</summary>
        public int BluetoothState { get; set; }

        /// <summary>
        /// Driver properties (e.g. DeviceClass, FirmwareUpdateStatus).
        /// </summary>
        public Dictionary<string, string> Properties
        {
            get { return _Properties; }
        }

        /// <summary>Plug-in matching the scanner's model and firmware.</summary>
        public ScannerPlugInVersion PlugIn { get; set; }
        /// <summary>Newest local plug-in for the scanner's model.</summary>
        public ScannerPlugInVersion LatestPlugIn { get; internal set; }
    }

    /// <summary>
    /// A scanner attached to a serial port (SPCI).
    /// </summary>
    public class SPCIScanner
    {
        /// <summary>Plug-in chosen for the scanner.</summary>
        public ScannerPlugInVersion PlugIn { get; set; }
        /// <summary>Firmware.</summary>
        public string Firmware { get; set; }
        /// <summary>Configuration name.</summary>
        public string ConfigName { get; set; }
        /// <summary>Version of the configuration file loaded.</summary>
        public string ConfigFileVersion { get; set; }
        /// <summary>Time stamp.</summary>
        public string DateTimeStamp { get; set; }
        /// <summary>Date of manufacture.</summary>
        public string DateOfManufacture { get; set; }
        /// <summary>Date of the last programming.</summary>
        public string DateofEProgramming { get; set; }
        /// <summary>Current activity.</summary>
        public string Activity { get; set; }
        /// <summary>Status.</summary>
        public string Status { get; set; }
    }

    /// <summary>
    /// A row of the online scanner list.
    /// </summary>
    public class ScannerEx
    {
        /// <summary>Model.</summary>
        public string Model { get; set; }
        /// <summary>Serial number.</summary>
        public string SerialNumber { get; set; }
        /// <summary>Configuration name.</summary>
        public string ConfigurationName { get; set; }
        /// <summary>Firmware.</summary>
        public string Firmware { get; set; }
        /// <summary>Text of the action running on the scanner.</summary>
        public string ActionMessage { get; set; }
        /// <summary>The scanner.</summary>
        public RSMScanner Scanner { get; set; }
    }

    /// <summary>
    /// Data of the find-multiple-scanners view.
    /// </summary>
    public class FindMultipleScannerData
    {
        private List<ScannerEx> _OnlineScannerList = new List<ScannerEx>();

        /// <summary>
        /// The scanners online.
        /// </summary>
        public IList<ScannerEx> OnlineScannerList
        {
            get { return _OnlineScannerList; }
        }
    }
}
