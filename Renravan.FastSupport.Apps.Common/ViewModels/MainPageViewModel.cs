/*
 * Page view model for the main page that adds nothing beyond the base title and busy state.
 */
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Helpers;
using Prism;
using Prism.Navigation;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public class MainPageViewModel : PageViewModelBase
    {
        public MainPageViewModel()
        {
        }
    }
}
