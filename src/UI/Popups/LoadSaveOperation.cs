/*
 * Marks a load/save popup as loading or saving.
 */
namespace Game.UI.Popups
{
    public enum LoadSaveOperation
    {
        Load,
        Save
    }
}
