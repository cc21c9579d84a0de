/*
 * Builds the grouped machine list for the machines page. Each subscription becomes one group,
 * keyed by its name and holding view models for its assigned machines. Loading starts in the
 * constructor and runs again through RefreshDataCommand, which fetches first and hands the
 * response to GroupMachines. In the demo environment, one fixed group of three machines is shown
 * and the service is never called. Each load replaces Subscriptions with a new collection rather
 * than editing the old one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Renravan.FastSupport.Apps.Common.Configuration;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Helpers;
using Renravan.FastSupport.Apps.Model;
using Renravan.FastSupport.Apps.Model.Backend;
using Prism;
using Xamarin.Forms;
using Exception = System.Exception;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    internal class MachinesPageViewModel : PageViewModelBase
    {
        private readonly IApplicationStateService _ApplicationStateService;
        private readonly IAuthorizationService _AuthorizationService;
        private readonly IGenericRestService<Subsciptions> _SubscriptonRestService;
        private ObservableCollection<Grouping<string, Subsciptions>> _Subscriptions;

        public MachinesPageViewModel(IAuthorizationService authorizationService,
            IApplicationStateService applicationStateService, IGenericRestService<Subsciptions> subscriptionService)
        {
            _ApplicationStateService = applicationStateService;
            _SubscriptonRestService = subscriptionService;
            // GroupMachines is async void, so the constructor returns before the data arrives. The
            // list appears once the request completes.
            GroupMachines();
        }

        public ObservableCollection<Grouping<string, SubscriptionViewModel>> Subscriptions
        {
            // The value lives in the base class GetValue/SetValue store. The setter is private, so
            // only GroupMachines replaces the list.
            get => GetValue<ObservableCollection<Grouping<string, SubscriptionViewModel>>>();
            private set
            {
                SetValue(value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command around RefreshData.
        /// </summary>
        public ICommand RefreshDataCommand => new Command(async () =>
        {
            await RefreshData();
        });

        private async Task RefreshData()
        {
            try
            {
                // IsBusy is cleared in finally, so the busy indicator also stops when the fetch
                // throws. The exception is still passed on.
                IsBusy = true;
                var queryParameters = new Dictionary<string, string>();
                // Passes the fetched response in, so GroupMachines does not issue a second
                // request; in demo mode it shows its fixed machines without asking the service.
                GroupMachines(_ApplicationStateService.Current?.Environment == ApplicationEnvironment.Demo
                    ? null : await _SubscriptonRestService.GetDataAsync(queryParameters, true));
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A null subs, whether left at the default or passed in, makes this method fetch the
        /// subscriptions itself. That includes a null response handed in by RefreshData.
        /// </summary>
        public async void GroupMachines(
            Response<List<Subsciptions>> subs = null)
        {
            var apiMachineInfos =
                new List<Grouping<string, SubscriptionViewModel>>();

            // If Current is null, the condition is false and the real service is used.
            if (_ApplicationStateService.Current?.Environment == ApplicationEnvironment.Demo)
            {
                apiMachineInfos.Add(new Grouping<string, SubscriptionViewModel>("Demo-Subscription",
                    SubscriptionViewModel.GenerateViewModels(new List<AssignedMachine>()
                    {
                        new AssignedMachine
                        {
                            receivingData = true,
                            serviceAssistSupported = true,
                            displayName = "DRILLTEQ V-200",
                            tmid = "0250000000"
                        },
                        new AssignedMachine
                        {
                            receivingData = true,
                            serviceAssistSupported = true,
                            displayName = "SAWTEQ B-400",
                            tmid = "0240000000"
                        },
                        new AssignedMachine
                        {
                            receivingData = true,
                            serviceAssistSupported = true,
                            displayName = "EDGETEQ S-380",
                            tmid = "0261000000"
                        },
                    })));
            }
            else
            {
                // This is the only branch that awaits. When subs is supplied, the method completes
                // before returning to RefreshData.
                if (subs == null)
                {
                    var queryParameters = new Dictionary<string, string>();

                    subs = await _SubscriptonRestService.GetDataAsync(queryParameters, true);
                }

                // With no response or no content, the method returns without assigning
                // Subscriptions. Whatever list was shown before stays visible.
                if (subs == null || !subs.ContentIsPresent)
                {
                    return;
                }

                foreach (var sub in subs.Content)
                {
                    // One group per subscription, in the order the service returned them. For
                    // example, two subscriptions give two groups.
                    apiMachineInfos.Add(
                        new Grouping<string, SubscriptionViewModel>(Convert.ToString(sub.name),
                            SubscriptionViewModel.GenerateViewModels(sub.assignedMachines)));
                }
            }

            // Assigning a fresh collection raises one property change, and the view rebinds to the
            // whole list.
            Subscriptions = new ObservableCollection<Grouping<string, SubscriptionViewModel>>(apiMachineInfos);
        }
    }
}
