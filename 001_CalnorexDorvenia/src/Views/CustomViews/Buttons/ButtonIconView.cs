namespace Calnorex.Dorvenia.Views.CustomViews.Buttons
{
    /// <summary>
    /// Square button showing only its tinted icon: a ButtonView without text.
    /// </summary>
    public class ButtonIconView : ButtonView
    {
    }
}
