/*
 * Declares two projector enums whose members have the same names in the same order, so a value
 * casts between them unchanged, plus a StartStop value with Stop at zero.
 */
namespace CalnoRix
{
    public enum ProjectorControl
    {
        PowerOn,
        PowerOff,
        SelectSource1,
        SelectSource2,
        MuteOn,
        MuteOff,
    }

    public enum ProjectorCommand
    {
        PowerOn,
        PowerOff,
        SelectSource1,
        SelectSource2,
        MuteOn,
        MuteOff,
    }

    public enum StartStop
    {
        Stop,
        Start,
    }
}
