/*
 * Lists the control commands for an AV player, with Power at zero.
 */
namespace CalnoRix
{
    public enum AVPlayerControl
    {
        Power = 0,
        Play,
        Stop,
        Rewind,
        FastForward,
        Pause,
    }
}
