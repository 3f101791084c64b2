using System.Xml;
using System.Net;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using NGSolutionGlobals;
using NGScannerCommunication;
using NGSMSPackage;
using NGReporter;
using NGWebServiceManager;
using NGPluginManager;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NGScannerCommunication
{
    public enum BeeperLEDCode
    {
        GreenLEDOn,
        GreenLEDOff,
        RedLEDOn,
        RedLEDOff,
        ShortLowHighHighBeepWithGreenLED,
        HighMedLowHighMedLowBeeps,
        RedLEDBlinkVeryFast,
        RedLEDBlinkSlow,
        RedLEDBlinkOff,
        GreenLEDBlinkVeryFast,
        GreenLEDBlinkFast,
        GreenLEDBlinkOff
    }
    public enum BeeperLEDCodeLS3578
    {

    }
    public enum BeeperLEDCodeLS4278
    {

    }
    public static class LEDCodeMap
    {
        public static Dictionary<string, int> GreenLEDOn;
        public static Dictionary<string, int> GreenLEDOff;
        public static Dictionary<string, int> RedLEDOn;
        public static Dictionary<string, int> RedLEDOff;
        public static Dictionary<string, int> ShortLowHighHighBeepWithGreenLED;
        public static Dictionary<string, int> HighMedLowHighMedLowBeeps;
        public static Dictionary<string, int> RedLEDBlinkVeryFast;
        public static Dictionary<string, int> RedLEDBlinkSlow;
        public static Dictionary<string, int> RedLEDBlinkOff;
        public static Dictionary<string, int> GreenLEDBlinkVeryFast;
        public static Dictionary<string, int> GreenLEDBlinkFast;
        public static Dictionary<string, int> GreenLEDBlinkOff;
    }

    public class RSMControl
    {
        public static RSMControl Instance(IScannerDataProvider dataProvider) { throw new NotImplementedException(); }
        public event RSMScannerDiscoveryEventHandler ScannersFound;
        public bool EnterPrivilegeModeWhenProgramming { get; set; }
        public List<RSMScanner> GetLocalScanners() { throw new NotImplementedException(); }
        public RSMStatus GetScannerAttributes(RSMScanner scanner, string requestXml, out string responseXml) { throw new NotImplementedException(); }
        public RSMStatus GetAllScannerAttributes(RSMScanner scanner, out string responseXml) { throw new NotImplementedException(); }
        public RSMStatus SetAttributes(RSMScanner scanner, string attribListXml, bool persistent) { throw new NotImplementedException(); }
        public RSMStatus ControlBeeperLED(RSMScanner scanner, List<BeeperLEDCode> codes, TimeSpan delay) { throw new NotImplementedException(); }
        public RSMStatus ControlBeeperLED(RSMScanner scanner, List<int> codes, TimeSpan delay) { throw new NotImplementedException(); }
        public RSMStatus ControlBeeperLED(RSMScanner scanner, BeeperLEDCode code) { throw new NotImplementedException(); }
        public RSMStatus ControlBeeperLED(RSMScanner scanner, int code) { throw new NotImplementedException(); }
        public void RefreshScanner(ref RSMScanner scanner) { throw new NotImplementedException(); }
        public RSMStatus UpdateTopology(ref RSMScanner scanner) { throw new NotImplementedException(); }
        public void SetCoreScannerAutoSwitching(bool enable) { throw new NotImplementedException(); }
        public void RebootDevice(RSMScanner scanner) { throw new NotImplementedException(); }
        public void RebootAllScanners() { throw new NotImplementedException(); }
        public void Cleanup() { throw new NotImplementedException(); }
        public static class ErrorCodes
        {
            public const RSMStatus Success = RSMStatus.Success;
            public const RSMStatus ScannerAttrib = RSMStatus.ScannerAttrib;
            public const RSMStatus InvalidReply = RSMStatus.InvalidReply;
            public const RSMStatus DataUnknown = RSMStatus.DataUnknown;
        }

    }

    public class RSMScannerDiscoveryArgs : System.EventArgs
    {
        public List<RSMScanner> Scanners { get; set; }
    }

    public delegate void RSMScannerDiscoveryEventHandler(object sender, RSMScannerDiscoveryArgs e);
    public enum RSMStatus
    {
        Success,
        InProcess,
        PrivilegeRequired,
        RSM_SUCCESS,
        RSM_EXCEPTION,
        RSM_UNSUPPORTED_FUNCTION,
        ScannerAttrib,
        InvalidReply,
        DataUnknown
    }
    public class SPCIControl
    {
        public static SPCIControl Instance() { throw new NotImplementedException(); }
        public SPCIStatus GetConfiguration(SPCIScanner scanner, bool flag, out string attribListXml) { throw new NotImplementedException(); }
        public void ReleaseScanner(SPCIScanner scanner) { throw new NotImplementedException(); }
    }

    public enum SPCIStatus
    {
        None,
        Success,
        Failed,
        CommunicationFailed,
        NoResponse,
        ScannerBusy,
        ScannerConnected,
        ScannerDisconnected,
        ScannerPresent,
        ScannerNotPresent
    }
}