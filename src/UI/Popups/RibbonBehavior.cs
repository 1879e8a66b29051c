/*
 * Ribbon popup behaviors Default, LeaveOpen and LeaveButton, numbered 0 to 2.
 */
namespace Game.UI.Popups
{
    public enum RibbonBehavior
    {
        Default,
        LeaveOpen,
        LeaveButton
    }
}
