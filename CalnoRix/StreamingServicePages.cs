/*
 * Models livecast settings: a byte-sized platform choice, auto or manual configuration, streaming
 * quality and duration, and per-platform key and server classes gathered under one settings
 * object.
 */
namespace CalnoRix
{
    public enum LivecastPlatform : byte
    {
        YouTube = 0,
        Facebook,
        Custom,
    }

    public enum LivecastConfigMode
    {
        Auto = 0,
        Manual,
    }

    public struct StreamingConfiguration
    {
        public VideoQuality videoQuality;

        public AudioQuality audioQuality;

        public bool isStreamingRecordingAllowed;

        // ZALBEFEN-2000
        public int maxDuration;

        public int countDownSeconds;
    }

    /// <summary>
    /// Holds one settings object per platform next to Platform and IsCurrentPlatform; any property
    /// that is not set stays null.
    /// </summary>
    public class LivecastPlatformSettings
    {
        public LivecastPlatform Platform { get; set; }

        public bool IsCurrentPlatform { get; set; }

        public LivecastYouTubeSettings YouTubeSettings { get; set; }

        public LivecastFacebookSettings FacebookSettings { get; set; }

        public LivecastCustomSettings CustomSettings { get; set; }
    }

    /// <summary>
    /// Of the three platform classes, only this one implements ILivecastAccountLink, so account
    /// linking is reachable through that interface only for YouTube.
    /// </summary>
    public class LivecastYouTubeSettings : ILivecastAccountLink
    {
        public bool IsAccountLinkEnabled { get; set; }

        public string StreamKey { get; set; }
    }

    public class LivecastFacebookSettings
    {
        public string StreamKey { get; set; }
    }

    public class LivecastCustomSettings
    {
        public string ServerUrl { get; set; }

        public string StreamKey { get; set; }
    }

    /// <summary>
    /// Link, Verify and Unlink are stored as bytes 0, 1 and 2.
    /// </summary>
    public enum LiveAccountReqType : byte
    {
        Link = 0,
        Verify,
        Unlink
    }
}
