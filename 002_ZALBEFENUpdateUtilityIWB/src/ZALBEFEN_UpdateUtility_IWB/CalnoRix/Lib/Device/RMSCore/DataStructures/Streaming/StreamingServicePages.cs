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

    public enum LiveAccountReqType : byte
    {
        Link = 0,
        Verify,
        Unlink
    }
}
