/*
 * Builds the page's XAML controls, then binds them to a new SarahSetupViewModel.
 */
using Wrap.ViewModels.Sarah;

namespace Wrap.Views;

public partial class SarahSetupPage : BaseContentPage
{
	public SarahSetupPage()
	{
		InitializeComponent();

		BindingContext = new SarahSetupViewModel();
	}
}
