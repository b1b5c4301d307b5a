namespace Wrap.Views;

public partial class SignInPage : BaseContentPage
{
    public SignInPage()
    {
        InitializeComponent();
    }
}
