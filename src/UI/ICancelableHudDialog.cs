/*
 * HUD dialog that reports whether it can be cancelled and handles the cancel.
 */
namespace Game.UI
{
    public interface ICancelableHudDialog
    {
        bool CanCancel();

        void OnCancel();
    }

}
