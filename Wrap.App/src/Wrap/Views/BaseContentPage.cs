namespace Wrap.Views;

/// <summary>
/// The base of the app's pages.
/// </summary>
public class BaseContentPage : ContentPage
{
}
