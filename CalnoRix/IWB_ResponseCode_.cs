/*
 * Holds the same byte values as IWB_ResponseCode under upper-case names, so a value can be
 * converted between the two enums by casting through byte.
 */
namespace CalnoRix
{
    public enum IWB_ResponseCode_ : byte
    {
        SUCCESS = 0,
        PENDING = 1,
        INVALID_MSG = 0x81,
        /// <summary>
        /// Names at the same value can differ between the two enums: 0x82 is FILE_NOT_FOUND here
        /// and NoSuchRecord in IWB_ResponseCode.
        /// </summary>
        FILE_NOT_FOUND = 0x82,
        INVALID_AUTH = 0x83,
        BUSY = 0x84,
        NO_DISK = 0x85,
        INVALID_FILE = 0x86,
        INVALID_FILE_VERSION = 0x87,
        NOT_SUPPORTED = 0x88,
        SIGNATURE_MISMATCH = 0x89,
        NIC_NOT_EXISTS = 0x8A,
        INSUFFICIENT_DISK_SPACE = 0x8B,
        SERVICE_NOT_READY = 0x8C,
        CANCELED = 0x8D,
        NOT_ENABLED = 0x8E,
        TIMEOUT = 0x8F,
        ALREADY_IN_PROGRESS = 0x90,
        NETWORK_FAILURE = 0x91,
        INTERNET_UNAVAILABLE = 0x92,
        SLOW_NETWORK_SPEED = 0x93,
        CONNECTION_FAILED = 0x94,
        BUSY_REC_OR_STREAMING = 0x95,
        BUSY_FILE_TRANSFER = 0x96,
        BUSY_FS_CHECK = 0x97,
        FILE_TRANSFER_PENDING = 0x98,
        INVALID_REQUEST = 0x99,
        SSL_CERT_VERIFY_FAILED = 0x9A,
        PERMISSION_DENIED = 0x9B,
        TIME_IS_WAY_OFF = 0x9C,
        FAILURE = 0xFF
    };
}
