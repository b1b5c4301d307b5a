using Artemis.Maui.Exceptions;
using Artemis.Maui.Exceptions.Services;
using Artemis.Maui.Services.Base;
using Artemis.Maui.Services.Dialog;
using Artemis.Maui.Services.Navigation;
using Artemis.Maui.Services.Spa;
using Artemis.Shared.API.Http;
using Artemis.Shared.API.Identity;
using Wrap.Components.Buttons;
using Wrap.ViewModels;

namespace Wrap.Views;

public partial class SignInPage : BaseContentPage
{
}
