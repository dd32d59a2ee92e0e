/*
 * Defines display sources, per-model audio source lists and an internal table of size limits. Each
 * audio enum has a matching count constant in Constants (8, 7, 1 and 4 members), and nothing ties
 * the two together, so adding a member to an enum needs its constant changed as well. The main and
 * PIP bounds give allowed width and height ranges.
 */
namespace CalnoRix
{
    public enum DisplaySource
    {
        None = 0,
        LecturerCamera,
        WritingBoard,
        StudentDeviceScreen,
        StudentDeviceCamera,
        StudentCamera
    }

    public enum AudioSource_ZALBEFEN_1000
    {
        Desktop = 0,
        Laptop,
        HDMI3,
        VGA1,
        VGA2,
        Gooseneck,
        MIC1,
        MIC2
    }

    public enum AudioSource_ZALBEFEN_2000
    {
        Desktop = 0,
        Laptop,
        HDMI3,
        LineIn,
        Gooseneck,
        MIC1,
        MIC2
    }

    public enum AudioSource_BLED_SW86
    {
        MIC = 0,
    }

    public enum AudioSource_RLC_3000
    {
        Gooseneck = 0,
        MIC1,
        MIC2,
        LineIn,
    }

    internal static class Constants
    {
        public const string InternalAppName = "CalnoRix";

        #region LEGACY
        public const int MaxPacketLength = 240;

        public const int MaxRawIRData = 480;

        /// <summary>
        /// NumofAudioSource equals the largest per-model count, 8.
        /// </summary>
        public const int NumofAudioSource = 8;

        public const int NumofAudioSource_ZALBEFEN_1000 = 8;
        public const int NumofAudioSource_ZALBEFEN_2000 = 7;
        public const int NumofAudioSource_BLED_SW86 = 1;
        public const int NumofAudioSource_RLC_3000 = 4;

        public const int MaxCameraPreset = 16;

        public const int MaxWiFiAPNameLength = 32;

        public const int MaxStreamKeyLength = 64;

        public const int MaxUserIDLength = 64;

        public const int MaxInstanceIDLength = 64;

        public const int MaxChannelNameLength = 64;

        public const int MaxUserNameLength = 64;

        public const int MaxPasswordLength = 64;

        public const int MaxServerURLLength = 128;

        public const int MaxFTPServerPathLength = 128;

        public const int MinIWBPacketLength = 8;

        /// <summary>
        /// Both ends of the main range are 16:9 (960x540 and 1920x1080), and both ends of the PIP
        /// range are 3:2 (240x160 and 1200x800).
        /// </summary>
        public const int MinMainWidth = 960;
        public const int MaxMainWidth = 1920;
        public const int MinMainHeight = 540;
        public const int MaxMainHeight = 1080;

        public const int MinPIPWidth = 240;
        public const int MaxPIPWidth = 1200;
        public const int MinPIPHeight = 160;
        public const int MaxPIPHeight = 800;

        /// <summary>
        /// Being const, this is fixed at compile time; WPF Hidden keeps an element's layout space
        /// but does not draw it.
        /// </summary>
        public const System.Windows.Visibility AdvancedControlsVisibility =
            System.Windows.Visibility.Hidden;
        #endregion
    }
}
