/*
 * Holds audio level, tone and mute settings as plain byte and bool fields, with no range checks.
 */
namespace CalnoRix
{
    public struct AudioStatus
    {
        public byte volume;

        // ZALBEFEN-1500BTWH not applicable
        public byte bass;
        public byte middle;
        public byte treble;

        // Since ZALBEFEN-2200
        public bool usesDefaultVolume;
        public byte defaultVolume;
        public bool mute;
    }
}
