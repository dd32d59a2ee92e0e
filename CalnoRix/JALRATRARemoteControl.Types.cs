/*
 * Declares the wire-protocol codes, one private buffer struct and the public event delegate types
 * for the partial JALRATRARemoteControl class. PacketType classifies byte 1 of a device packet,
 * and CommandCode classifies byte 3 of a PACKET_ANSWER; both are built by casting values from
 * ReplyCode, Command and NotificationItem, so the numbers stay tied to their sources. Command
 * lists request codes, with an IWB message-type block from 0x70 to 0x75 whose subtypes are split
 * across the three IWB_* enums. The delegates fix the argument lists that handlers of the class's
 * events receive.
 */
using System;

namespace CalnoRix
{
    public partial class JALRATRARemoteControl : IDisposable, IProtocolProcessor
    {
        /// <summary>
        /// Both values fit in a byte because PacketType reuses them through byte casts; a value
        /// above 255 here would make those constant casts fail to compile.
        /// </summary>
        private enum ReplyCode : int
        {
            Ack = 0x0C,
            Nack = 0x0B,
        }

        // Byte 1 of a packet from the device
        private enum PacketType : byte
        {
            /// <summary>
            /// The first three packet types share their numbers with Command.GET_MODEL_ID (0x08),
            /// GET_VERSION (0x09) and GET_ADDITIONAL_INFO (0x0A), so a status or version packet
            /// carries the same code as its request.
            /// </summary>
            PACKET_STATUS = 0x08,   // answer to GET_MODEL_ID
            PACKET_VERSION = 0x09,  // answer to GET_VERSION
            PACKET_ANSWER = 0x0A,   // answer to a command, its code in byte 3
            /// <summary>
            /// Taking these from ReplyCode keeps the error and response packet types equal to Nack
            /// (0x0B) and Ack (0x0C); renumbering ReplyCode reclassifies these packets with no edit
            /// here.
            /// </summary>
            PACKET_ERROR = (byte)ReplyCode.Nack,
            PACKET_RESPONSE = (byte)ReplyCode.Ack,
        }

        // Byte 3 of a PACKET_ANSWER: the request's Command, or the RMS board's notification item
        private enum CommandCode : byte
        {
            /// <summary>
            /// Several members are named differently from the Command they copy, so match by value
            /// rather than name: GET_RECORDING_FILES_INFORMATION is 0x30 from
            /// GET_RECORDING_DISK_INFORMATION, and GET_RECORDING_FILE_START_INFORMATION is 0x33
            /// from GET_MOVING_RECORDING_FILE_STATUS.
            /// </summary>
            GET_RECORDING_FILES_INFORMATION = (byte)Command.GET_RECORDING_DISK_INFORMATION,
            GET_RECORDING_FILE_INFORMATION = (byte)Command.GET_RECORDING_FILE_INFORMATION,
            GET_RECORDING_FILE_START_INFORMATION = (byte)Command.GET_MOVING_RECORDING_FILE_STATUS,
            GET_STREAMING_PIP_CONFIG = (byte)Command.GET_PIP_CONFIGURATION,
            GET_STATUS = (byte)Command.GET_STATUS,
            GET_AUDIO_CONFIGURATION = (byte)Command.GET_AUDIO_STATUS,
            GET_MAC_ADDRESS = (byte)Command.GET_MAC_ADDRESS,
            GET_IP_CONFIGURATION = (byte)Command.GET_IP_CONFIGURATION,
            GET_RMS_IP_CONFIGURATION = (byte)Command.GET_RMS_IP_CONFIGURATION,
            GET_PROJECTOR_CONFIGURATION = (byte)Command.GET_PROJECTOR_CONFIGURATION,
            GET_SCREEN_ELEVATOR_CONFIGURATION = (byte)Command.GET_SCREEN_ELEVATOR_CONFIGURATION,
            GET_IR_DATA = (byte)Command.GET_IR_DATA,
            GET_GENERAL_CONFIGURATION = (byte)Command.GET_GENERAL_CONFIGURATION,
            GET_RMS_VERSION = (byte)Command.GET_RMS_FIRMWARE_VERSION,
            CHECK_RMS_USB_MEMORY = (byte)Command.CHECK_RMS_USB_MEMORY,
            GET_STREAMING_CAMERA_CONFIG = (byte)Command.GET_CAMERA_CONFIGURATION,
            GET_STREAMING_OSD_LAYOUT = (byte)Command.GET_STREAMING_OSD_CONFIGURATION,
            GET_STREAMING_FTP_CONFIG = (byte)Command.GET_FILE_TRANSFER_CONFIGURATION,
            GET_STREAMING_DISPLAY_CONFIG = (byte)Command.GET_STREAMING_DISPLAY_CONFIGURATION,
            GET_POWER_STATE = (byte)Command.GET_POWER_STATE,
            /// <summary>
            /// These notification-based codes (0x82, 0x83, 0x84, 0x86, 0x89) lie above the highest
            /// Command value, 0x75, so none of them shares a byte with a code copied from Command;
            /// all 26 members here have distinct values.
            /// </summary>
            DELETE_RECORDING_FILES = (byte)NotificationItem.RSBNOT_DELETE_ALL_RECORDING_FILES_RESULT,
            COPY_USB_UPDATE_FILES = (byte)NotificationItem.RSBNOT_USB_IMAGE_COPY_RESULT,
            COPY_FTP_SERVER_UPDATE_FILES = (byte)NotificationItem.RSBNOT_FTP_SERVER_IMAGE_COPY_RESULT,
            AUTO_BOOT_RMS = (byte)NotificationItem.RSBNOT_DM8148_BOOTING_END,
            MOVING_RECORDING_FILE_RESULT = (byte)NotificationItem.RSBNOT_MOVING_RECORDING_FILE_RESULT,
            /// <summary>
            /// 0x8A is a literal, one above RSBNOT_MOVING_RECORDING_FILE_RESULT (0x89), and is not
            /// defined through NotificationItem, so it will not follow changes to that enum.
            /// </summary>
            CURRENT_WEIGHT_TO_IR_INPUT_VALUE = 0x8A,
        }

        /// <summary>
        /// Zero-based and contiguous, 0 through 4, so any value outside that range names no member.
        /// </summary>
        private enum InputSelection : int
        {
            DESKTOP = 0,
            LAPTOP = 1,
            HDMI3 = 2,
            VGA1 = 3,
            VGA2 = 4
        }

        /// <summary>
        /// Items fall in two bands, 0x10–0x34 and 0x81–0x89. Numbers here differ from same-named
        /// Command values, such as GOOSENECK_VOLUME 0x12 here but 0x15 in Command, so a value must
        /// not be cast between the two enums by name.
        /// </summary>
        private enum NotificationItem : int
        {
            /// <summary>
            /// BASE and INPUT_SEL share 0x10; with duplicate values, Enum.ToString may return
            /// either name. Subtracting BASE from an item gives its offset in the first band, as
            /// PROJECTOR_SEL 0x11 − 0x10 = 1.
            /// </summary>
            BASE = 0x10,
            INPUT_SEL = 0x10,
            PROJECTOR_SEL = 0x11,
            GOOSENECK_VOLUME = 0x12,
            GOOSENECK_MUTE = 0x13,
            MIC1_VOLUME = 0x14,
            MIC1_MUTE = 0x15,
            MIC2_VOLUME = 0x16,
            MIC2_MUTE = 0x17,
            HDMI_LINE_VOLUME = 0x18,
            HDMI_LINE_MUTE = 0x19,
            AVPLAYER_SEL = 0x1A,
            STATUS = 0x1B,
            AUDIO_STATUS = 0x1C,
            MAC_ADDRESS = 0x1D,
            IP_CONFIGURATION = 0x1E,
            OPTION_FLAGS = 0x1F,
            RMS_IP_CONFIGURATION = 0x20,
            PROJECTOR_CONFIGURATION = 0x21,
            SCREEN_ELEVATOR_CONFIGURATION = 0x22,
            IR_DATA = 0x23,
            GENERAL_CONFIGURATION = 0x24,
            RMS_FIRMWARE_VERSION = 0x25,
            RMS_USB_MEMORY_STATUS = 0x26,
            INPUT_VIDEO_CHANGED = 0x27,
            INPUT_AUDIO_CHANGED = 0x28,
            POWER_STATE = 0x29,
            STREAMING_OSD_CONFIGURATION = 0x2A,
            FILE_TRANSFER_CONFIGURATION = 0x2B,
            CAMERA_CONFIGURATION = 0x2C,
            STREAMING_DISPLAY_CONFIGURATION = 0x2D,
            FILE_TRANSFER_INFORMATION = 0x2E,
            FILE_TRANSFER_STATUS = 0x2F,
            ETHERNET_LINK_STATUS_CHANGED = 0x30,
            RECORDING_DISK_INFORMATION = 0x31,
            RECORDING_FILE_INFORMATION = 0x32,
            MOVING_RECORDING_FILE_STATUS = 0x33,
            PIP_CONFIGURATION = 0x34,

            /// <summary>
            /// Values 0x35 to 0x80 are unused; the RSBNOT items start at 0x81 and are the ones
            /// CommandCode reuses for its notification-based codes.
            /// </summary>
            RSBNOT_FILE_TRANSFER_STATUS_CHANGED = 0x81,
            RSBNOT_DELETE_ALL_RECORDING_FILES_RESULT = 0x82,
            RSBNOT_USB_IMAGE_COPY_RESULT = 0x83,
            RSBNOT_FTP_SERVER_IMAGE_COPY_RESULT = 0x84,
            RSBNOT_IP_LEASED_FROM_DHCP_SERVER = 0x85,
            RSBNOT_DM8148_BOOTING_END = 0x86,
            RSBNOT_DM8148_RESET = 0x87,
            RSBNOT_READY_COMMAND_RECEIVE = 0x88,
            RSBNOT_MOVING_RECORDING_FILE_RESULT = 0x89,
        }

        /// <summary>
        /// Values run 0x08–0x0A, 0x10–0x25, 0x30–0x36, 0x40–0x68 and 0x70–0x75, all within a byte,
        /// which the byte casts in CommandCode and PacketType depend on.
        /// </summary>
        private enum Command: int
        {
            GET_MODEL_ID = 0x08,
            GET_VERSION = 0x09,
            GET_ADDITIONAL_INFO = 0x0A,
            INPUT_SEL = 0x10,
            PROJECTOR_SEL = 0x11,
            PROJECTOR_POWER = 0x12,
            PROJECTOR_SOURCE = 0x13,
            PROJECTOR_MUTE = 0x14,
            GOOSENECK_VOLUME = 0x15,
            GOOSENECK_MUTE = 0x16,
            MIC1_VOLUME = 0x17,
            MIC1_MUTE = 0x18,
            MIC2_VOLUME = 0x19,
            MIC2_MUTE = 0x1A,
            HDMI_LINE_VOLUME = 0x1B,
            HDMI_LINE_MUTE = 0x1C,
            AVPLAYER_SEL = 0x1D,
            AVPLAYER_CONTROL = 0x1E,
            PROJECTOR_ELEVATOR_CONTROL = 0x1F,
            SCREEN_CONTROL = 0x20,
            LIGHT_CONTROL = 0x21,
            START = 0x22,
            EXIT = 0x23,
            LINEIN_VOLUME = 0x24,
            LINEIN_MUTE = 0x25,
            GET_RECORDING_DISK_INFORMATION = 0x30,
            GET_RECORDING_FILE_INFORMATION = 0x31,
            MOVE_RECORDING_FILE_TO_USB = 0x32,
            GET_MOVING_RECORDING_FILE_STATUS = 0x33,
            SELECT_DEVICE_LINK_TO_EXTERNAL_USB = 0x34,
            GET_PIP_CONFIGURATION = 0x35,
            SET_PIP_CONFIGURATION = 0x36,
            GET_STATUS = 0x40,
            AUDIO_VOLUME = 0x41,
            AUDIO_BASS = 0x42,
            AUDIO_MIDDLE = 0x43,
            AUDIO_TREBLE = 0x44,
            AUDIO_DEFAULT_VOLUME = 0x45,
            AUDIO_MUTE = 0x46,
            GET_AUDIO_STATUS = 0x47,
            GET_MAC_ADDRESS = 0x48,
            GET_IP_CONFIGURATION = 0x49,
            TOUCHPAD_BEEP_CTRL = 0x4A,
            GET_OPTION_FLAGS = 0x4B,
            GET_RMS_IP_CONFIGURATION = 0x4C,
            GET_PROJECTOR_CONFIGURATION = 0x4D,
            SET_PROJECTOR_CONFIGURATION = 0x4E,
            GET_SCREEN_ELEVATOR_CONFIGURATION = 0x4F,
            SET_SCREEN_ELEVATOR_CONFIGURATION = 0x50,
            START_IR_LEARNING = 0x51,
            GET_IR_DATA = 0x52,
            SET_IR_DATA = 0x53,
            TEST_PROJECTOR_PROTOCOL = 0x54,
            TEST_IR_DATA = 0x55,
            DELETE_IR_DATA = 0x56,
            GET_GENERAL_CONFIGURATION = 0x57,
            SET_GENERAL_CONFIGURATION = 0x58,
            GET_RMS_FIRMWARE_VERSION = 0x59,
            CHECK_RMS_USB_MEMORY = 0x5A,
            START_RMS_FIRMWARE_UPDATE = 0x5B,
            GET_CAMERA_CONFIGURATION = 0x5C,
            SET_CAMERA_CONFIGURATION = 0x5D,
            CAMERA_CONTROL = 0x5E,
            GET_POWER_STATE = 0x5F,
            GET_STREAMING_OSD_CONFIGURATION = 0x60,
            SET_STREAMING_OSD_CONFIGURATION = 0x61,
            ACCESS_RMS_STREAMING_OSD_IMAGE = 0x62,
            GET_FILE_TRANSFER_CONFIGURATION = 0x63,
            SET_FILE_TRANSFER_CONFIGURATION = 0x64,
            SET_CLOCK = 0x65,
            DELETE_ALL_RECORDING_FILES = 0x66,
            GET_STREAMING_DISPLAY_CONFIGURATION = 0x67,
            SET_STREAMING_DISPLAY_CONFIGURATION = 0x68,

            /// <summary>
            /// IWB_MSG_BEGIN is an alias of IWB_MT_REQUEST (both 0x70), marking the start of the
            /// IWB message-type block that runs to IWB_MT_NOTIFICATION at 0x75.
            /// </summary>
            IWB_MSG_BEGIN = 0x70,
            /// <summary>
            /// Request, inquiry and command are 0x70, 0x72 and 0x74; the two response types take
            /// the next odd values, 0x71 and 0x73, and notification ends the block at 0x75.
            /// </summary>
            IWB_MT_REQUEST = 0x70,
            IWB_MT_REQUEST_RESPONSE = 0x71,
            IWB_MT_INQUIRY = 0x72,
            IWB_MT_INQUIRY_RESPONSE = 0x73,
            IWB_MT_COMMAND = 0x74,
            IWB_MT_NOTIFICATION = 0x75,
        }

        // RSBMSG_MT_REQUEST // 112 (0x70)
        private enum IWB_RequestMessage : int
        {
            /// <summary>
            /// SCAN_WIFI_AP is an alias of START_WIFI_SCAN (both 0). Values 6–15 and 29–31 are
            /// unused between the groups.
            /// </summary>
            START_WIFI_SCAN = 0,
            SCAN_WIFI_AP = START_WIFI_SCAN,
            CONNECT_WIFI_AP = 1,
            SERVER_CONFIGURATION = 2,
            DISPLAY_CONFIGURATION = 3,
            START_APP_UPDATE = 4,
            START_APP_REMOVE = 5,
            START_STREAMING = 16,
            STOP_STREAMING = 17,
            START_LINK_YOUTUBE_ACCOUNT = 18,
            START_VERIFY_YOUTUBE_ACCOUNT = 19,
            START_UNLINK_YOUTUBE_ACCOUNT = 20,
            CANCEL_LIVECAST_ACCOUNT_LINK = 21,
            STREAMING_SERVICE_EVENT = 22,
            STREAMING_CONFIGURATION = 23,
            STREAMING_PLATFORM_SETTINGS = 24,
            RECORDING_CONFIGURATION = 25,
            NON_PRIVILIGED_STREAMING_SETTINGS = 26,
            TEST_INTERNET_CONNECTION = 27,
            RECORDING_PROFILE_CONFIGURATION = 28,
            /// <summary>
            /// 0x20 is decimal 32, written in hex unlike the rest of the enum;
            /// IWB_InquiryMessage.IWB_INFORMATION also has the value 32.
            /// </summary>
            SET_STUDENT_MODE_ALLOW = 0x20,
        }

        // RSBMSG_MT_INQUIRY // 114 (0x72)
        private enum IWB_InquiryMessage : int
        {
            /// <summary>
            /// Subtype numbers overlap with IWB_RequestMessage but do not always agree.
            /// SERVER_CONFIGURATION is 3 here and 2 there, while STREAMING_SERVICE_EVENT (22),
            /// STREAMING_PLATFORM_SETTINGS (24) and RECORDING_PROFILE_CONFIGURATION (28) match. A
            /// subtype therefore has to be read with its message type.
            /// </summary>
            SERVICE_READY = 0,
            WIFI_AP_LIST = 1,
            WIFI_AP = 2,
            SERVER_CONFIGURATION = 3,
            DISPLAY_CONFIGURATION = 4,
            INSTALLED_APP_INFO = 5,
            APP_UPDATE_FILE_INFO = 6,

            STREAMING_STATUS = 16,
            STREAMING_CONFIGURATION = 17,
            RECORDING_CONFIGURATION = 18,
            STREAMING_TITLE = 19,
            YOUTUBE_USER_ACCOUNT = 20,
            YOUTUBE_AUTH_SITE_INFO = 21,
            STREAMING_SERVICE_EVENT = 22,
            STREAMING_SHARED_URL = 23,
            STREAMING_PLATFORM_SETTINGS = 24,
            STREAMING_PLATFORM = 25,
            RECORDING_PROFILE_CONFIGURATION = 28,
            IWB_INFORMATION = 32,
            IWB_SYSTEM_CONFIGURATION = 33,

            // byte 3 of a PACKET_ANSWER carrying an IWB message
            GET_REQUEST_RESPONSE = (int)Command.IWB_MT_REQUEST_RESPONSE,
            /// <summary>
            /// GET_NOTIFICATION is IWB_MT_INQUIRY_RESPONSE (0x73), not the notification type;
            /// IWB_NOTIFICATION is the one equal to IWB_MT_NOTIFICATION (0x75). These three values,
            /// 0x71, 0x73 and 0x75, lie above the highest inquiry subtype, 33, so they do not
            /// collide with it.
            /// </summary>
            GET_NOTIFICATION = (int)Command.IWB_MT_INQUIRY_RESPONSE,
            IWB_NOTIFICATION = (int)Command.IWB_MT_NOTIFICATION,
        }

        // RSBMSG_MT_NOTIFICATION // 117 (0x75)
        private enum IWB_NotificationMessage : int
        {
            /// <summary>
            /// Values form bands at 0–2, 16, 128–132, 144–147 and 160–162; the highest, 162, still
            /// fits in one byte.
            /// </summary>
            WRITING_STATUS_CHANGED = 0,
            STUDENT_MODE_RESULT = 1,
            NO_WRITING_ELAPSED_TIME = 2,
            YOUTUBE_ACCOUNT_AUTH_WAIT_PULSE = 16,
            SERVICE_READY = 128,
            WIFI_SCAN_RESULT = 129,
            WIFI_AP_CONNECTION_RESULT = 130,
            APP_UPDATE_RESULT = 131,
            SYSTEM_SERVICE_READY = 132,
            STREAMING_STATUS_CHANGED = 144,
            STREAMING_ELAPSED_TIME = 145,
            YOUTUBE_ACCOUNT_REQ_RESULT = 146,
            INTERNET_CONNECTION_TEST_RESULT = 147,
            STREAMING_CONFIGURATION_CHANGED = 160,
            RECORDING_CONFIGURATION_CHANGED = 161,
            DISPLAY_CONFIGURATION_CHANGED = 162,
        }

        /// <summary>
        /// As a struct it is copied on assignment: a copy gets its own projectorCommand and numof,
        /// but its buffer field still refers to the same array as the source.
        /// </summary>
        private struct ReceivingIRData
        {
            public ProjectorCommand projectorCommand;
            public byte[] buffer;
            public int numof;
        }

        /// <summary>
        /// Most delegates pass the controller as a strongly typed sender, so handlers can call back
        /// into it without a cast.
        /// </summary>
        public delegate void StatusChangedEventHandler(JALRATRARemoteControl sender, ZALBEFENStatus status);
        public delegate void RMSIPConfigurationGotEventHandler(JALRATRARemoteControl sender, IPConfigurationRMS ipConfig);
        public delegate void MACAddressGotEventHandler(JALRATRARemoteControl sender, byte[] macAddress);
        public delegate void IPConfigurationGotEventHandler(JALRATRARemoteControl sender, IPConfiguration ipConfig);
        /// <summary>
        /// The RMS version arrives as six separate bytes, four for the main version and two for the
        /// micom version. FirmwareVersionGotEventHandler takes only a major and a minor byte.
        /// </summary>
        public delegate void RMSVersionGotEventHandler(JALRATRARemoteControl sender, byte major, byte minor, byte micro, byte nano, byte micomMajor, byte micomMinor);
        public delegate void ProjectorConfigurationGotEventHandler(JALRATRARemoteControl sender, ProjectorConfiguration projectorConfig);
        public delegate void ScreenElevatorConfigurationGotEventHandler(JALRATRARemoteControl sender, ScreenElevatorConfiguration screenElevatorConfig);
        public delegate void IRDataGotEventHandler(JALRATRARemoteControl sender, ProjectorCommand projectorCommand, byte[] data);
        public delegate void GeneralConfigurationGotEventHandler(JALRATRARemoteControl sender, GeneralConfiguration generalConfig);
        public delegate void FirmwareVersionGotEventHandler(JALRATRARemoteControl sender, byte major, byte minor);
        public delegate void RMSUSBMemoryStatusGotEventHandler(JALRATRARemoteControl sender, RMSUSBUpdateFileInfo info);
        public delegate void PowerStateChangedEventHandler(JALRATRARemoteControl sender, Boolean powerOn);
        /// <summary>
        /// Handlers get the raw payload bytes with the notification item, so decoding the payload
        /// is left to the subscriber.
        /// </summary>
        public delegate void RMSBoardNotificationGotEventHandler(JALRATRARemoteControl sender, RMSBoardNotification item, byte[] data);
        public delegate void RecordingDiskInformationGotEventHandler(JALRATRARemoteControl sender, RecordingDiskInformation recordingDiskInfo);
        /// <summary>
        /// sizeCopied is a long, so sizes above int's maximum of 2,147,483,647 can be reported
        /// without overflow.
        /// </summary>
        public delegate void MovingRecordingFileStatusGotEventHandler(JALRATRARemoteControl sender, bool copying, long sizeCopied);
        /// <summary>
        /// Both result and errorCode are passed as raw bytes, with no enum mapping at this level.
        /// </summary>
        public delegate void MovingRecordingFileResultGotEventHandler(JALRATRARemoteControl sender, byte result, byte errorCode);
        public delegate void ProjectorProtocolGotEventHandler(JALRATRARemoteControl sender, ProjectorCommand projectorCommand, ProjectorProtocol projectorProtocol );
        public delegate void StreamingOSDConfigurationGotEventHandler(JALRATRARemoteControl sender, StreamingOSDConfiguration streamingOSDConfig);
        public delegate void FileTransferConfigurationGotEventHandler(JALRATRARemoteControl sender, FileTransferConfiguration fileTransferConfig);
        public delegate void StreamingDisplayConfigurationGotEventHandler(JALRATRARemoteControl sender, StreamingDisplayConfiguration streamingDisplayConfig);
        public delegate void StreamingConfigurationGotEventHandler(JALRATRARemoteControl sender, StreamingConfiguration streamingConfig);
        public delegate void RecordingConfigurationGotEventHandler(JALRATRARemoteControl sender, RecordingConfiguration recordingConfig);
        public delegate void RecordingProfileConfigurationGetEventHandler(JALRATRARemoteControl sender, RecordingProfileConfiguration recordingProfileConfig);
        public delegate void PIPConfigurationGetEventHandler(JALRATRARemoteControl sender, PIPConfiguration pipConfig);
        public delegate void AutoBootAcquiredEventHandler(JALRATRARemoteControl sender, bool autoBoot);
        public delegate void IRCalibrationNotificationGotEventHandler(JALRATRARemoteControl sender, byte result, byte retry);

        /// <summary>
        /// Sender is still typed as JALRATRARemoteControl for the connection and IWB delegates up
        /// to StreamingStatusChangedEventHandler.
        /// </summary>
        public delegate void ConnectionStatusChangedEventHandler(JALRATRARemoteControl sender, ConnectionStatus connectionStatus);
        public delegate void IWBInformationGotEventHandler(JALRATRARemoteControl sender, IWBInformation iwbInfo);
        public delegate void StreamingStatusGotEventHandler(JALRATRARemoteControl sender, StreamingStatus streamingStatus);
        public delegate void IWBWiFiInformationGotEventHandler(JALRATRARemoteControl sender, IWBWiFiInformation iwbWiFiInfo);       
        public delegate void IWBInstalledApplicationInfoGotEventHandler(JALRATRARemoteControl sender, byte[] version);
        public delegate void IWBConfigurationGotEventHandler(JALRATRARemoteControl sender, IWBConfiguration iwbConfig);
        /// <summary>
        /// The update file info has string result and filename plus a raw version byte array;
        /// IWBInstalledApplicationInfoGotEventHandler gives its version as a byte array too.
        /// </summary>
        public delegate void IWBUpdateFileInfoGotEventHandler(JALRATRARemoteControl sender, string result, string filename, byte[] version);
        public delegate void IWBUpdateResultGotEventHandler(JALRATRARemoteControl sender, bool success, string result);
        public delegate void StreamingStatusChangedEventHandler(JALRATRARemoteControl sender, bool isStreamingOn, byte error);
        /// <summary>
        /// From here on, sender is typed as object, so a handler must cast it to reach the
        /// controller. These results are reported through IWB_ResponseCode rather than raw bytes.
        /// </summary>
        public delegate void LiveAccountReqResultEventHandler(object sender, LiveAccountReqType reqType, IWB_ResponseCode result);
        public delegate void InternetConnectionTestResultEventHandler(object sender, IWB_ResponseCode result);
        public delegate void LivecastAuthSiteInfoReceivedHandler(object sender, LiveAuthSiteInfo siteInfo);
        public delegate void LivecastUserInfoReceivedHandler(object sender, LivecastUserInfo userInfo);
        public delegate void LivecastPlatformSettingsReceivedHandler(object sender, LivecastPlatformSettings settings);
    }
}
