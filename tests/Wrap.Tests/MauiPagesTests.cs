/*
 * Drives the app's MAUI pages without a platform. Most tests open the shell the app builds, fire
 * tap or swipe gestures as the platform handlers would, and poll until the shell shows the
 * expected page; they then check its route and the tile colours. The rest build a page directly
 * and check its entry or binding context.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Stubs.Devices.Maui;
using Wrap.ViewModels.Sarah;
using Wrap.Views;

namespace Wrap.Tests;

public class MauiPagesTests
{
    public MauiPagesTests()
    {
        // xUnit builds a new instance for each test, so this runs before every test, ahead of any
        // page being created.
        HeadlessDispatcher.Install();
    }

    /// <summary>
    /// Without a match the first descendant of type T is taken, and First throws when none fits.
    /// </summary>
    private static T Find<T>(Element root, Func<T, bool>? match = null) where T : Element
        => root.GetVisualTreeDescendants().OfType<T>().First(e => match?.Invoke(e) ?? true);

    /// <summary>What the platform's gesture handler does on a tap (SendTapped is internal to MAUI).</summary>
    private static void Tap(View view)
    {
        // The view's first gesture recognizer must be its tap recognizer, or the cast throws.
        var tap = (TapGestureRecognizer)view.GestureRecognizers[0];
        var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
        send.Invoke(tap, new object?[] { view, null });
    }

    /// <summary>
    /// Waits up to five seconds for the shell to show a page of type T: the tap's continuation
    /// runs on the test runner's scheduler, which other tests may keep busy.
    /// </summary>
    private static async Task WaitForPage<T>(Shell shell)
    {
        // 100 polls of 50 ms make the five seconds; on timeout it returns without failing, so the
        // asserts that follow report it.
        for (var i = 0; i < 100 && shell.CurrentPage is not T; i++)
            await Task.Delay(50);
    }

    /// <summary>The shell the app creates, as the platform opens its window.</summary>
    private static Shell OpenShell()
    {
        var app = (IApplication)MauiProgram.CreateMauiApp().Services.GetService(typeof(IApplication))!;
        return (Shell)((Window)app.CreateWindow(null!)).Page!;
    }

#pragma warning disable CS0618 // Frame is what the home page's tiles are
    [Fact]
    public async Task HomePage_TapDimsTheTile_RestoresIt_AndGoesToItsRoute()
    {
        var shell = OpenShell();
        var tile = ((HomePage)shell.CurrentPage).FindByName<Frame>("SignInTile");
        var original = tile.BackgroundColor;

        Tap(tile);

        // The tile is dimmed to alpha 0.5 at once, before navigation ends, and its earlier colour
        // comes back afterwards.
        Assert.Equal(0.5f, tile.BackgroundColor.Alpha);
        await WaitForPage<SignInPage>(shell);
        Assert.Equal(original, tile.BackgroundColor);
        Assert.Equal("//HomePage/SignInPage", shell.CurrentState.Location.OriginalString);
        Assert.IsType<SignInPage>(shell.CurrentPage);
    }

    [Fact]
    public async Task HomePage_TapWithBlankRouteIsIgnored_AndUnsetColourIsRestored()
    {
        var shell = OpenShell();
        var home = (HomePage)shell.CurrentPage;
        // A whitespace route on the first frame with a set colour must change neither its colour
        // nor the shown page.
        var routed = Find<Frame>(home, f => f.BackgroundColor != null);
        ((TapGestureRecognizer)routed.GestureRecognizers[0]).CommandParameter = " ";
        var colour = routed.BackgroundColor;
        Tap(routed);
        Assert.Equal(colour, routed.BackgroundColor);
        // There is no page change to wait for, so a fixed half second passes before checking that
        // the home page is still shown.
        await Task.Delay(500);
        Assert.Same(home, shell.CurrentPage);

        var unset = Find<Frame>(home, f => f.BackgroundColor == null);
        Tap(unset);
        await WaitForPage<SarahSetupPage>(shell);
        // A tile whose colour was unset keeps null after the tap rather than the dimmed value.
        Assert.Null(unset.BackgroundColor);
        Assert.IsType<SarahSetupPage>(shell.CurrentPage);
    }
#pragma warning restore CS0618

    [Fact]
    public async Task HomePage_SwipeRightGoesToStartPage()
    {
        var shell = OpenShell();
        Assert.Equal("//HomePage", shell.CurrentState.Location.OriginalString);
        var home = (HomePage)shell.CurrentPage;
        var layout = (Layout)home.Content;

        ((SwipeGestureRecognizer)layout.GestureRecognizers[0]).SendSwiped(layout, SwipeDirection.Right);
        await WaitForPage<StartPage>(shell);

        Assert.Equal("//StartPage", shell.CurrentState.Location.OriginalString);
        Assert.IsType<StartPage>(shell.CurrentPage);
    }

    [Fact]
    public void SignInPage_FocusClearsTheEntryOfBindingContext0000()
    {
        var page = new SignInPage();
        var entry = Find<Entry>(page);
        Assert.Equal("0000", entry.Text);

        ((Microsoft.Maui.IView)entry).IsFocused = true;

        Assert.Equal("", entry.Text);
    }

    [Fact]
    public void SarahSetupPage_OpensWithAFreshViewModel()
    {
        var first = new SarahSetupPage();
        var second = new SarahSetupPage();

        Assert.IsType<SarahSetupViewModel>(first.BindingContext);
        Assert.NotSame(first.BindingContext, second.BindingContext);
    }
}
