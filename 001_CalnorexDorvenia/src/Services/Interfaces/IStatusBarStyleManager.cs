/*
 * Declares setting the status bar colour from a hex string, and hiding or showing the bar.
 */
namespace Calnorex.Dorvenia.Services.Interfaces
{
    public interface IStatusBarStyleManager
    {
        void SetColoredStatusBar(string hexColor);
        void Hide();
        void Show();
    }
}
