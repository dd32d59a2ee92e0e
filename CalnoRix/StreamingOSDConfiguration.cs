/*
 * Holds a master OSD switch plus separate logo and title image settings.
 */
namespace CalnoRix
{
    public struct StreamingOSDConfiguration
    {
        public bool isOSDEnabled;

        public OSDImageConfiguration logo;
        public OSDImageConfiguration title;
    }
}
