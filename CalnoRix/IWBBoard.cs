/*
 * Defines the types exchanged with the IWB board. These cover update and checking items, board
 * notifications, version info from an update file, Wi-Fi and recording listings, and streaming,
 * recording and file-transfer settings. The Wi-Fi and disk structs each pair a total count and a
 * retrieval index with a list. UpdateDeviceFlags is a byte-sized flag set, so one value can name
 * several devices.
 */
using System;
using System.Collections.Generic;


namespace CalnoRix
{
    public enum RMSUSBUpdateItem
    {
        RMSApp = 0,
        RMSMicom,
        Firmware,
    }

    public enum RMSBoardNotification
    {
        RECORDING_STATUS_CHANGED = 0,

        FILE_TRANSFER_STATUS_CHANGED,

        DELETE_ALL_RECORDING_FILES_RESULT,

        USB_IMAGE_COPY_RESULT,

        FTP_SERVER_IMAGE_COPY_RESULT,
    }

    public enum RMSUSBCheckingItem
    {
        RMSApp = 0x00,

        All = 0x01
    }

    public struct RMSUSBUpdateFileInfo
    {
        /// <summary>
        /// deviceFlags can flag several devices at once; for example, Firmware combined with RMSApp
        /// gives 0x05.
        /// </summary>
        public UpdateDeviceFlags deviceFlags;

        public byte firmwareVersionCheckResult;

        public byte firmwareVersionMajor;

        public byte firmwareVersionMinor;

        public byte rmsMicomVersionCheckResult;

        public byte rmsMicomVersionMajor;

        public byte rmsMicomVersionMinor;

        /// <summary>
        /// The RMS app version has four parts (major, minor, micro, nano), while firmware and micom
        /// have two each.
        /// </summary>
        public byte rmsAppVersionCheckResult;

        public byte rmsAppVersionMajor;

        public byte rmsAppVersionMinor;

        public byte rmsAppVersionMicro;

        public byte rmsAppVersionNano;
    }

    /// <summary>
    /// With [Flags], ToString lists combined names, so 0x03 prints "Firmware, RMSMicom"; the byte
    /// base keeps every value within eight bits.
    /// </summary>
    [Flags]
    public enum UpdateDeviceFlags : byte
    {
        None = 0,

        Firmware = 0x01,

        RMSMicom = 0x02,

        RMSApp = 0x04
    }

    #region IWB Configuration
    /// <summary>
    /// LivecastYouTubeSettings implements this, which lets callers toggle account linking through
    /// the interface without knowing the concrete class.
    /// </summary>
    public interface ILivecastAccountLink
    {
        bool IsAccountLinkEnabled { get; set; }
    }

    public struct IWBInformation
    {
        #region Data
        public bool isIWBBoardPresent;
        #endregion
    }

    public struct IWBWiFiInformation
    {
        #region Data
        /// <summary>
        /// listAP is a reference type, so copying this struct shares one list between the copies.
        /// </summary>
        public int numofAP;

        public int indexRetrievingAP;

        public List<WiFiAPInformation> listAP;

        public int indexSelectedAP;

        public WiFiStatus status;
        #endregion
    }

    public struct IWBConfiguration
    {
        #region Data
        #region Advanced Configuration
        public ushort connectionPort;

        public bool autoDisplayConfig;

        public int defaultDisplayTemplateID;

        public int lecturerDisplayTemplateID;

        public int writingDisplayTemplateID;

        public int studentDisplayTemplateID;
        #endregion
        #endregion
    }

    public struct WiFiAPInformation
    {
        #region Data
        public string ssid;

        public SignalStrength strength;

        public bool secured;

        public bool connected;
        #endregion
    }

    public enum WiFiStatus
    {
        Normal = 0,
        ModuleNotExists,
        Inactivated,
        APNotSelected,
        Scanning,
        ScanFailed,
    }
    #endregion

    #region File Management
    public struct RecordingDiskInformation
    {
        #region Data
        public int numofFiles;

        public int indexRetrievingFile;

        /// <summary>
        /// As with listAP, files is shared between copies of this struct.
        /// </summary>
        public List<RecordingFileInfo> files;

        public byte errorCode;

        /// <summary>
        /// usbRemainedCapacity is a long, so values above int's 2,147,483,647 fit without overflow.
        /// </summary>
        public long usbRemainedCapacity;
        #endregion
    }

    public struct RecordingConfiguration
    {
        #region Data
        public VideoQuality videoQuality;

        public AudioQuality audioQuality;

        // ZALBEFEN-2000
        public int maxDuration;
        #endregion
    }
    
    public struct RecordingProfileConfiguration
    {
        #region Data
        public VideoQualityProfile lowQualityProfile;

        public VideoQualityProfile mediumQualityProfile;

        public VideoQualityProfile highQualityProfile;
        #endregion
    }

    public struct VideoQualityProfile
    {
        public FrameRate frameRate;

        /// <summary>
        /// bitrateKbps is ushort, so the highest bitrate it can carry is 65535 kbps.
        /// </summary>
        public ushort bitrateKbps;
    }

    public enum FrameRate
    {
        /// <summary>
        /// FR_60fps is zero, so a default profile has 60 fps and a bitrate of 0 kbps.
        /// </summary>
        FR_60fps = 0,
        FR_30fps,
    }

    public struct FileTransferConfiguration
    {
        public byte[] ipAddress;

        public ushort port;

        public string path;
    }
    #endregion
}
