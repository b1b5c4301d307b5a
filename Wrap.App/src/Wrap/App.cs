/*
 * Starts one window around a shell whose top-level pages are the home and start pages; two more
 * pages can be reached only by route.
 */
using Wrap.Views;

namespace Wrap;

public class App : Application
{
    protected override Window CreateWindow(IActivationState? activationState) => new(new AppShell());
}

public class AppShell : Shell
{
    public AppShell()
    {
        Items.Add(new ShellContent { Route = nameof(HomePage), Content = new HomePage() });
        Items.Add(new ShellContent { Route = nameof(StartPage), Content = new StartPage() });
        // A registered route is the page's class name, so navigation must pass nameof of the page.
        Routing.RegisterRoute(nameof(SignInPage), typeof(SignInPage));
        Routing.RegisterRoute(nameof(SarahSetupPage), typeof(SarahSetupPage));
    }
}

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        return builder.Build();
    }
}
