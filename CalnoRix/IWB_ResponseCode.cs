/*
 * Maps board response bytes to names: 0 and 1 for success and pending, 0x81 to 0x9C for specific
 * errors, and 0xFF for a general failure.
 */
namespace CalnoRix
{
    public enum IWB_ResponseCode : byte
    {
        Success = 0,
        Pending = 1,
        /// <summary>
        /// Every error code has the high bit set, so (code &amp; 0x80) != 0 picks out errors, and
        /// Pending at 1 does not match.
        /// </summary>
        InvalidMsg = 0x81,
        NoSuchRecord = 0x82,
        InvalidAuth = 0x83,
        Busy = 0x84,
        NoDisk = 0x85,
        InvalidFile = 0x86,
        InvalidFileVersion = 0x87,
        NotSupported = 0x88,
        SignatureMismatch = 0x89,
        NicNotExit = 0x8A,
        InsufficientDiskSpace = 0x8B,
        ServiceNotReady = 0x8C,
        Canceled = 0x8D,
        NotEnabled = 0x8E,
        Timeout = 0x8F,
        AlreadyInProgress = 0x90,
        NetworkFailure = 0x91,
        InternetUnavaliable = 0x92,
        SlowNetworkSpeed = 0x93,
        ConnectionFailed = 0x94,
        BusyRecOrStreaming = 0x95,
        BusyFileTransfer = 0x96,
        BusyFsCheck = 0x97,
        FileTransferPending = 0x98,
        InvalidRequest = 0x99,
        SslCertVerifyFailed = 0x9A,
        PermissionDenied = 0x9B,
        TimeIsWayOff = 0x9C,
        Failure = 0xFF
    };
}
