/*
 * Lists lifter moves, with Stop at zero so that a default value means no movement.
 */
namespace CalnoRix
{
    public enum LifterAction
    {
        Stop = 0,
        Up,
        Down,
    }
}
