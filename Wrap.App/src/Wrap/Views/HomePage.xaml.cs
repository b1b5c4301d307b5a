/*
 * Home page whose tiles navigate to the Shell route given as the tap parameter, briefly dimming
 * the tapped frame first; a right swipe returns to the start page.
 */
using Microsoft.Maui.Controls;

namespace Wrap.Views;

public partial class HomePage : BaseContentPage
{
    public HomePage()
    {
        InitializeComponent();
    }

    async void OnTileTapped(object? sender, TappedEventArgs e)
    {
        // Taps without a non-blank string parameter are ignored.
        if (e.Parameter is not string route || string.IsNullOrWhiteSpace(route)) return;
        if (sender is not Frame frame) return;
        
        // Simple visual feedback
        var originalColor = frame.BackgroundColor;
        try
        {
            // Visual feedback - start
            if (originalColor != null)
            {
                // Halves the alpha for 50 ms; a null background skips the dimming.
                frame.BackgroundColor = originalColor.WithAlpha(0.5f);
            }
            await Task.Delay(50);
        }
        finally
        {
            // Restore UI - must run on main thread
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (frame != null)
                {
                    // The original color is restored before navigation begins.
                    frame.BackgroundColor = originalColor;
                }
            });
        }
        await Shell.Current.GoToAsync(route);
    }

    async void OnSwipeRight(object? s, SwipedEventArgs e)
    {
        // The "//" prefix makes this an absolute Shell route.
        await Shell.Current.GoToAsync($"//{nameof(StartPage)}");
    }

}
