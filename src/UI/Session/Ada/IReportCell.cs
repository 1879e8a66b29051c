/*
 * Report cell that supplies its text through GetText.
 */
namespace Game.UI.Session.Ada
{
    internal interface IReportCell
    {
        string GetText();
    }
}
