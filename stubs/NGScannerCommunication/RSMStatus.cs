// Stands in for the scanner driver and the attached scanners: the status codes of the driver's
// calls on scanners attached over USB (RSM).

namespace NGScannerCommunication
{
    /// <summary>
    /// Result of an RSM call; RSM_SUCCESS is the same value as Success.
    /// </summary>
    public enum RSMStatus
    {
        Success,
        RSM_SUCCESS = Success,
        InProcess,
        PrivilegeRequired,
        RSM_EXCEPTION,
        RSM_UNSUPPORTED_FUNCTION,
        ScannerAttrib,
        InvalidReply,
        DataUnknown
    }
}
