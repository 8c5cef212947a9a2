/*
 * Names four phases of a screen's transition: coming on, on, going off and off.
 */
namespace TalneTix.GameFramework
{
    public enum ScreenTransitionState
    {
        TransitioningOn,
        On,
        TransitioningOff,
        Off
    }
}
