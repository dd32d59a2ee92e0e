/*
 * Defines camera commands such as pan, tilt, zoom and presets, and a separate Stop or Move action.
 */
namespace CalnoRix
{
    public enum CameraControlCommand
    {
        PAN_LEFT = 0,
        PAN_RIGHT,
        TILT_UP,
        TILT_DOWN,
        ZOOM_IN,
        ZOOM_OUT,
        PRESET_SET,
        PRESET_RECALL,
        HOME,
    }

    public enum CameraControlAction
    {
        Stop = 0,
        Move,
    }
}
