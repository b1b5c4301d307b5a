namespace Wrap.Views;

/// <summary>
///     Stranica za upisivanje pina
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SignInPage : BaseContentPage
{
    /// <summary>
    ///     Čisti poruku
    /// </summary>
    private void ClearMessage(object sender, EventArgs _)
    {
        // Handler expects an Entry as sender; any other sender throws an invalid cast.
        var entry = (Entry)sender;
        // Text is cleared only when the binding context is the string "0000".
        if ((string)entry.BindingContext == "0000") entry.Text = "";
    }
}
