// Stands in for the scanner driver and the attached scanners: the status codes of the driver's
// calls on scanners attached to a serial port (SPCI).

namespace NGScannerCommunication
{
    /// <summary>
    /// Result of an SPCI call.
    /// </summary>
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
