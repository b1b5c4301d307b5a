namespace Wrap.ViewModels.Sarah;

/// <summary>
/// The binding context of the Sarah setup page.
/// </summary>
public class SarahSetupViewModel
{
}
