namespace Wrap.Views;

/// <summary>
/// The page that a swipe right on the home page goes to.
/// </summary>
public class StartPage : BaseContentPage
{
}
