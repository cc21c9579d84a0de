/*
 * Builds the grouped event list that the events page shows and handles tapping and swiping its
 * entries. Whenever the EventDataProvider reports new data, GroupEvents rebuilds two lists.
 * AllEventData holds every event grouped by machine. EventsGrouped, the shown list, keeps only the
 * newest event per rule and closed state in each machine group, sorts it by time and labels it
 * with a machine display name. Tap and delete handlers search AllEventData for every event with
 * the same rule and machine, so one action covers hidden duplicates. The static
 * StoreNavigationData passes the chosen events to the solutions page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Helpers;
using Renravan.FastSupport.Apps.Common.Service;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Model;
using System.Collections.ObjectModel;
using Renravan.FastSupport.Apps.Model.Backend;
using Prism.Navigation;
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public class EventsPageViewModel : PageViewModelBase
    {
        private readonly INavigationService _NavigationService;
        private readonly EventDataProvider _EventDataProvider;
        private bool _ShowTapioName;
        private int _GroupEventsRuns;
        private readonly IGenericRestService<Event> _EventRestService;
        private readonly IApplicationStateService _ApplicationStateService;
        private readonly IFeedbackRestService _FeedbackRestService;
        private readonly ILocalize _Localize;
        private Grouping<string, EventViewModel> swipeCommandParameter;
        private readonly IGenericRestService<Model.Subsciptions> _SubscriptionService;
        private static readonly ILogger _AppLogger = LogManager.GetLogger<EventsPageViewModel>();

        public event EventHandler EventDataChangedEventHandler;

        public EventsPageViewModel(INavigationService navigationService,
                                   EventDataProvider dataProvider,
                                   IGenericRestService<Event> eventRestService,
                                   IApplicationStateService applicationStateService,
                                   IFeedbackRestService feedbackRestService,
                                   ILocalize localize,
                                   IGenericRestService<Model.Subsciptions> subscriptionService)
        {
            // Services
            _NavigationService = navigationService;
            // The provider and the feedback service are shared with other code, so the constructor
            // subscribes to their events rather than polling them.
            _EventDataProvider = dataProvider;
            _EventRestService = eventRestService;
            _ApplicationStateService = applicationStateService;
            _FeedbackRestService = feedbackRestService;
            _Localize = localize;
            _SubscriptionService = subscriptionService;

            // Shared static navigation state is reset before anything else runs; OnNavigatingTo
            // later reads its LastNotification.
            StoreNavigationData.ResetAllButNotification();

            this.IsBusyForView = true;
            // Every provider data change triggers a complete regroup; GroupEvents itself moves the
            // final list assignment onto the main thread.
            _EventDataProvider.DataChanged += (sender, args) =>
            {
                GroupEvents();
            };

            // While the feedback service is busy, the view is flagged not ready, so IsBusyForView
            // is always the inverse of the reported flag.
            _FeedbackRestService.IsBusyChanged += (sender, isBusy) =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = isBusy;

                });
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusyForView = !isBusy;
                });
            };

            _EventDataProvider.IsBusyChanged += (sender, isBusy) =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = isBusy;
                });
            };
            // The busy state and any data loaded before these handlers were attached are taken
            // over at once; otherwise existing data would not be grouped until DataChanged fires.
            this.IsBusy = _EventDataProvider.IsBusy;
            if (_EventDataProvider.Data.Any())
            {
                GroupEvents();
            }
        }

        public bool IsBusyForView
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        #region Commands

        /// <summary>
        /// Each read of a command property creates a new Command instance.
        /// </summary>
        public ICommand EventTappedCommand => new Command(EventTappedCommandExecute);
        public bool ShowTapioName
        {
            get
            {
                return _ApplicationStateService.Current.ShowTapioNameInstead;
            }
        }
        public ICommand DeleteCommand => new Command<object>((obj) => DeleteCommandExecute(obj));

        /// <summary>
        /// Receives the swiped EventViewModel as the command parameter; any other object is
        /// ignored.
        /// </summary>
        private async void DeleteCommandExecute(object obj)
        {

            EventViewModel swipItem = obj as EventViewModel;
            if (swipItem == null)
            {
                return;
            }

            List<EventViewModel> SwipedItems = new List<EventViewModel>();
            // Both branches collect the same matches: every event in AllEventData with the swiped
            // item's LcsRuleId and MachineId. That includes events folded away from the shown
            // list.
            if (_ApplicationStateService.Current?.Environment == ApplicationEnvironment.Demo)
            {

                foreach (var Group in AllEventData)
                {
                    foreach (var ev in Group)
                    {
                        if (ev.EventItem.LcsRuleId == swipItem.EventItem.LcsRuleId && swipItem.EventItem.MachineId == ev.EventItem.MachineId)
                        {
                            SwipedItems.Add(ev);
                        }
                    }
                }

                // In the Demo environment, matches are only removed from the shown groups, and no
                // service call is made.
                foreach (var Group in EventsGrouped)
                {
                    foreach (var itemToRemove in SwipedItems)
                    {
                        Group.Remove(itemToRemove);
                    }
                }
            }
            else
            {
                foreach (var Group in AllEventData)
                {
                    foreach (var ev in Group)
                    {
                        if (ev.EventItem.LcsRuleId == swipItem.EventItem.LcsRuleId && swipItem.EventItem.MachineId == ev.EventItem.MachineId)
                        {
                            SwipedItems.Add(ev);
                        }
                    }
                }

                // Outside Demo, each match is posted to the feedback service as closed. The
                // refresh then reloads from the provider, and the regroup follows from the
                // DataChanged handler.
                List<EventSolution> closedEvents = new List<EventSolution>();
                foreach (var item in SwipedItems)
                {
                    closedEvents.Add(new EventSolution()
                    {
                        EventId = item.EventItem.Id,
                        Closed = true,
                        MachineId = item.EventItem.MachineId

                    });
                }

                await _FeedbackRestService.PostClosedBulkAsync(closedEvents, true);
                await RefreshData();
            }
        }

        /// <summary>
        /// Busy state while refreshing comes from the provider's IsBusyChanged handler outside Demo
        /// and is reset explicitly in Demo.
        /// </summary>
        public ICommand RefreshDataCommand => new Command(async () => { await RefreshData(); });

        #endregion

        #region Bindings
        public EventViewModel SelectedItem
        {
            get { return GetValue<EventViewModel>(); }
            set
            {
                SetValue(value);

            }

        }

        public ObservableCollection<EventViewModel> Events
        {
            get { return GetValue<ObservableCollection<EventViewModel>>(); }
            private set { SetValue(value); }
        }

        public ObservableCollection<Grouping<string, EventViewModel>> EventsGrouped//Shown Events
        {
            get { return GetValue<ObservableCollection<Grouping<string, EventViewModel>>>(); }
            private set { SetValue(value); }
        }

        //Grouped List for deleting from all lists with one swipe
        public ObservableCollection<Grouping<string, EventViewModel>> AllEventData
        {
            get { return GetValue<ObservableCollection<Grouping<string, EventViewModel>>>(); }
            private set { SetValue(value); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Collects every event with the tapped item's rule and machine into StoreNavigationData
        /// before navigating, so the shared state is filled when the solutions page opens.
        /// </summary>
        private async void EventTappedCommandExecute(object eventItem)
        {
            EventViewModel workItem = eventItem as EventViewModel;
            if (workItem == null)
            {
                return;
            }

            StoreNavigationData.GroupedEvents = new List<EventViewModel>();

            foreach (var Group in AllEventData)
            {
                foreach (var ev in Group)
                {
                    if (ev.EventItem.LcsRuleId == workItem.EventItem.LcsRuleId && workItem.EventItem.MachineId == ev.EventItem.MachineId)
                    {
                        StoreNavigationData.GroupedEvents.Add(ev);
                    }
                }
            }

            StoreNavigationData.LastEvent = workItem;

            await _NavigationService.NavigateAsync("SolutionsPage");
        }

        private async Task RefreshData()
        {
            // In Demo, the events are regrouped from the data already loaded rather than being
            // reloaded.
            if (_ApplicationStateService.Current?.Environment == ApplicationEnvironment.Demo)
            {
                GroupEvents();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { IsBusy = false; });
            }
            else
            {
                await _EventDataProvider.Refresh();
            }
        }

        //Redirect if tapped on notification in closed application
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            try
            {
                // When a notification is stored, navigation is sent on to "SolutionsPage" with the
                // same parameters, and the base handler is not called.
                if (StoreNavigationData.LastNotification != null)
                {
                    await _NavigationService.NavigateAsync("SolutionsPage", parameters);
                }
                else
                {
                    base.OnNavigatingTo(parameters);
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        private async void GroupEvents()
        {
            // Each call takes a new run number; the check before the final assignment compares it
            // with the counter's latest value.
            var run = System.Threading.Interlocked.Increment(ref _GroupEventsRuns);
            try
            {
                // Closed events are filtered out here unless the ShowClosedEvents setting is on;
                // later steps keep open and closed events apart.
                if (!_ApplicationStateService.Current.ShowClosedEvents)
                {
                    Events = EventViewModel.GenerateViewModels(_EventDataProvider.Data.Where(x => x.Closed == false));
                }
                else
                {
                    Events = EventViewModel.GenerateViewModels(_EventDataProvider.Data);
                }

                //for Solution status Circle
                foreach (var item in Events)
                {
                    // Each solution's share is its rate over the rule's total, in percent with one
                    // decimal. For example, rates 2 and 6 give a sum of 8, so the shares are 25.0
                    // and 75.0.
                    double SumSuccessRate = 0;
                    foreach (Model.Solution Sol in item.EventItem.LcsRule.Solutions)
                    {
                        SumSuccessRate = SumSuccessRate + Sol.SuccessRate;
                    }

                    foreach (Model.Solution Sol in item.EventItem.LcsRule.Solutions)
                    {
                        if (SumSuccessRate > 0)
                        {
                            Sol.RelativeSuccessRate = (Sol.SuccessRate / SumSuccessRate) * 100;
                            Sol.RelativeSuccessRate = Math.Round(Sol.RelativeSuccessRate, 1);
                        }
                        else
                        {
                            // Equal shares, e.g. three solutions with no rates get 33.3 each.
                            Sol.RelativeSuccessRate = 100d / item.EventItem.LcsRule.Solutions.Count();
                            Sol.RelativeSuccessRate = Math.Round(Sol.RelativeSuccessRate, 1);
                        }


                    }
                }

                //All Groups from all Events
                var allEvents = Events.OrderByDescending(item => item.EventItem.MachineId).GroupBy(item => item.EventItem.MachineId?.ToString(), (key, itemGroup) => new Grouping<string, EventViewModel>(key, itemGroup));
                // Events are sorted by MachineId, descending, before GroupBy, and GroupBy keeps
                // first-seen order, so the machine groups come out in that order. Each group is
                // keyed by MachineId?.ToString().
                AllEventData = new ObservableCollection<Grouping<string, EventViewModel>>(allEvents);

                //New List where similar LCSId will be shown
                var GroupedAll = new ObservableCollection<Grouping<string, EventViewModel>>();
                // GroupedAll gets exactly one group per AllEventData group, added in the same
                // order, so GroupCount indexes the matching target group.
                int GroupCount = 0;
                foreach (var group in AllEventData)
                {
                    GroupedAll.Add(new Grouping<string, EventViewModel>(group.Key, new List<EventViewModel>()));
                    // Counts the open events per LcsRuleId within this machine only; closed events
                    // are not counted.
                    Dictionary<int, int> LabelEventCount = new Dictionary<int, int>();

                    foreach (EventViewModel item in group)
                    {
                        //Check if a number of same Events are in list, if yes - count
                        if (!item.EventItem.Closed)
                        {
                            if (LabelEventCount.ContainsKey(item.EventItem.LcsRuleId))
                            {
                                LabelEventCount[item.EventItem.LcsRuleId] = LabelEventCount[item.EventItem.LcsRuleId] + 1;
                            }
                            else
                            {
                                LabelEventCount.Add(item.EventItem.LcsRuleId, 1);
                            }
                        }


                        //Check if Item alreay was added
                        bool ItemUpdated = false;
                        // A shown item matches on both LcsRuleId and Closed, so a rule can appear
                        // twice in a machine group: once open and once closed. Each such pair has
                        // at most one shown entry.
                        bool SwappedItems = false;
                        int count = 0;
                        int itemindex = 0;
                        foreach (EventViewModel shownItem in GroupedAll[GroupCount])
                        {
                            if (item.EventItem.LcsRuleId == shownItem.EventItem.LcsRuleId && item.EventItem.Closed == shownItem.EventItem.Closed)
                            {
                                itemindex = count;
                                ItemUpdated = true;
                                if (item.EventItem.Timestamp.CompareTo(shownItem.EventItem.Timestamp) > 0)
                                {
                                    // The second date is smaller than the first...
                                    SwappedItems = true;
                                }

                            }
                            count++;
                        }

                        // Only the newest event per pair is kept: a newer one replaces the shown
                        // one, and an older or equal one is dropped. For example, open events of
                        // one rule at t1, t3 and t2 leave only t3; position does not matter
                        // because of the later sort.
                        if (ItemUpdated == true)
                        {
                            if (SwappedItems == true)
                            {
                                GroupedAll[GroupCount].RemoveAt(itemindex);
                                GroupedAll[GroupCount].Add(item);
                            }

                        }
                        else
                        {
                            GroupedAll[GroupCount].Add(item);
                        }
                    }

                    //Count max Number of same Events
                    foreach (EventViewModel item in GroupedAll[GroupCount])
                    {
                        // Open shown items get the total count of open events for their rule. With
                        // the three events above, the t3 item gets CountSameEvent 3; closed items
                        // keep their existing value.
                        if (LabelEventCount.ContainsKey(item.EventItem.LcsRuleId) && item.EventItem.Closed == false)
                        {
                            item.CountSameEvent = LabelEventCount[item.EventItem.LcsRuleId];
                        }
                    }

                    GroupCount++;
                }

                //Re-Order those new grouped Lists by Timestamp
                var SortedAllEvents = new ObservableCollection<Grouping<string, EventViewModel>>();
                foreach (var item in GroupedAll)
                {
                    // Each machine group is sorted newest first, so index 0 holds its latest
                    // event.
                    var SortedList = item.OrderByDescending(ev => ev.EventItem.Timestamp);
                    SortedAllEvents.Add(new Grouping<string, EventViewModel>(item.Key, SortedList));
                }

                // Order that Group by the timestamp of the newest item 
                var SortedGroupedAll = SortedAllEvents.OrderByDescending(group => group[0].EventItem.Timestamp);

                //Need to make a new ObservableCollection from it because for some reason the type has been changed...
                var SortedShownEvents = new ObservableCollection<Grouping<string, EventViewModel>>();
                foreach (var pair in SortedGroupedAll)
                {
                    SortedShownEvents.Add(new Grouping<string, EventViewModel>(pair.Key, pair.OfType<EventViewModel>()));
                }

                // The subscription request is sent with no parameters.
                Dictionary<string, string> Parameter = new Dictionary<string, string>();

                var Subscriptions = new Response<List<Subsciptions>>();
                if (_ApplicationStateService.Current?.Environment == ApplicationEnvironment.Demo)
                {
                    AssignedMachine demoMachine = new AssignedMachine();
                    demoMachine.receivingData = true;
                    demoMachine.serviceAssistSupported = true;
                    demoMachine.displayName = "Demo Machine";
                    demoMachine.tmid = "0241085645";
                    List<AssignedMachine> demoMachines = new List<AssignedMachine>();
                    demoMachines.Add(demoMachine);
                }
                else
                {
                    Subscriptions = await _SubscriptionService.GetDataAsync(Parameter, true);
                }

                // In Demo, group keys are mapped to display names with a fixed table, and any
                // other key gets the default name.
                if (_ApplicationStateService.Current?.Environment == ApplicationEnvironment.Demo)
                {
                    foreach (var item in SortedShownEvents)
                    {
                        switch (item.Key)
                        {
                            case "0250000000":
                                item.KeyReplace = "DRILLTEQ V-200";
                                break;
                            case "0240000000":
                                item.KeyReplace = "SAWTEQ B-400";
                                break;
                            case "0261000000":
                                item.KeyReplace = "EDGETEQ S-380";
                                break;
                            default:
                                item.KeyReplace = "Tapio Maschinen Name";
                                break;
                        }

                    }
                }
                else
                {
                    // Outside Demo, a group's display name is taken from every assigned machine
                    // whose tmid equals the group key. If several match, the last one in
                    // subscription order wins. Groups with no match keep KeyReplace unchanged.
                    foreach (var item in SortedShownEvents)
                    {
                        foreach (var Sub in Subscriptions.Content)
                        {
                            foreach (var machine in Sub.assignedMachines)
                            {
                                if (item.Key == machine.tmid)
                                {
                                    item.KeyReplace = machine.displayName;
                                }
                            }
                        }
                    }
                }

                // The shown list is replaced as a whole on the main thread, after the awaited
                // subscription call, so the view gets one change; a run for older data that
                // finishes late does not replace the list of a newer one.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (run == _GroupEventsRuns)
                        EventsGrouped = SortedShownEvents;
                });

            }
            catch (System.Exception e)
            {
                // Runs off the main thread after a data change, where a thrown exception would
                // end the app; the last shown groups stay.
                _AppLogger.Error(e.ToString());
            }
        }

        #endregion
    }
}
