/*
 * Defines shared enums for signal strength, quality levels, streaming or recording state and file
 * access source, plus a struct pairing that state with elapsed time.
 */
using System;

namespace CalnoRix
{
    public enum SignalStrength
    {
        Weak = 0,
        Fair,
        Good,
        Excellent,
    }

    public enum Quality
    {
        High = 0,
        Medium,
        Low,
    }

    public enum StreamingRecording
    {
        NotApplicable = 0,
        Streaming,
        Recording,
        /// <summary>
        /// StreamingAndRecording lets one value report both activities at once.
        /// </summary>
        StreamingAndRecording,
    }

    public struct StreamingStatus
    {
        public StreamingRecording streamingRecording;

        public TimeSpan elapsed;
    }

    public enum VideoQuality
    {
        High = 0,
        Medium,
        Low,
    }

    public enum AudioQuality
    {
        High = 0,
        Medium,
        Low,
    }

    public enum AccessFrom
    {
        FTPServer = 0,
        USB,
    }
}
