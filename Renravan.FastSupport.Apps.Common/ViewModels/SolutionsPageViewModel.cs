/*
 * Shows the solutions for one event and lets the user open a solution or hand the event to the
 * service board app. The event comes from shared navigation data. When a notification is pending
 * outside the demo environment, the event is fetched in the background and the relative success
 * rates of its solutions are computed; otherwise the last selected event is shown at once. When
 * the event data provider reports changes, the list is rebuilt from the matching event, and
 * updates from background work are posted to the main thread.
 */
#region using
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Converters;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Common.Extensions;
using Renravan.FastSupport.Apps.Common.Helpers;
using Renravan.FastSupport.Apps.Common.Properties;
using Renravan.FastSupport.Apps.Common.Service;
using Renravan.FastSupport.Apps.Model;
using Prism.Navigation;
using Xamarin.Forms;
#endregion

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
	[SuppressMessage("ReSharper", "StyleCop.SA1600")]
	public class SolutionsPageViewModel : PageViewModelBase
	{
		#region fields

		private readonly INavigationService _NavigationService;

		private readonly IOpenServiceBoardApp _OpenServiceBoardApp;

		private readonly IGenericRestService<Event> _EventRestService;

		private readonly IFeedbackRestService _FeedbackRestService;

		private readonly IApplicationStateService _ApplicationStateService;
		private readonly EventDataProvider _EventDataProvider;

		
		#endregion

		#region Constructor

		public SolutionsPageViewModel(INavigationService navigationService,
			IOpenServiceBoardApp openServiceBoard,
			IGenericRestService<Event> eventsRestService,
			IFeedbackRestService feedbackRestService,
			IApplicationStateService applicationStateService,
			EventDataProvider eventDataProvider)
		{
			_NavigationService = navigationService;
			_OpenServiceBoardApp = openServiceBoard;
			_EventRestService = eventsRestService;
			_FeedbackRestService = feedbackRestService;
			_ApplicationStateService = applicationStateService;
			_EventDataProvider = eventDataProvider;

			// Busy stays on until an event is shown; SetIsBusy also raises ContactSupportVisible,
			// which depends on it.
			SetIsBusy(true);

			Solutions = new ObservableCollection<SolutionViewModel>();

			_EventDataProvider.DataChanged += (sender, args) =>
			{
				UpdateView();
			};

			// A pending notification takes priority over LastEvent; in the demo environment a
			// pending notification starts no load here.
			if (StoreNavigationData.LastNotification != null)
			{
				var applicationEnvironment = _ApplicationStateService.Current?.Environment;
				if (applicationEnvironment != ApplicationEnvironment.Demo)
				{
					Task.Run(() => this.LoadParentEventAsync());
				}
			}
			else
			{
				// Without a notification, StoreNavigationData.LastEvent must already hold the
				// event.
				this.ParentEvent = StoreNavigationData.LastEvent.EventItem;
				Solutions.AddRange(SolutionViewModel.GenerateViewModels(this.ParentEvent.LcsRule.Solutions));
				Title = ParentEvent.MachineId.ToString();
				this.SetIsBusy(false);
			}

			
		}

		#endregion

		#region Commands

		public ICommand SolutionTappedCommand => new Command(SolutionTappedCommandExecute);

		public ICommand ContactSupportCommand => new Command(ContactSupportCommandExecute);

		#endregion

		#region methods

		private void UpdateView()
		{
			// A new collection replaces the old one, so bindings see a property change. It stays
			// empty unless the provider's data holds an event with the parent's id.
			Solutions = new ObservableCollection<SolutionViewModel>();

			foreach (var loadedEvent in this._EventDataProvider?.Data)
			{
				if (this.ParentEvent?.Id == loadedEvent.Id)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						this.ParentEvent = loadedEvent;
						Solutions.AddRange(SolutionViewModel.GenerateViewModels(this.ParentEvent.LcsRule.Solutions));
						Title = ParentEvent.MachineId.ToString();
					});
				}
			}
		}

		#endregion

		#region properties

		public int RowDependentOnIdiom
		{
			get
			{
				// The page's rows put the list in row 1 on a phone and in row 2 on a tablet; any
				// other idiom throws when this is read.
				if (Device.Idiom == TargetIdiom.Phone)
				{
					return 1;
				}
				if (Device.Idiom == TargetIdiom.Tablet)
				{
					return 2;
				}
				throw new NotSupportedException();
			}
		}



		public Event ParentEvent
		{
			get => this.GetValue<Event>();
			set => this.SetValue(value);
		}

		public SolutionViewModel SelectedItem
		{
			get => this.GetValue<SolutionViewModel>();
			set => SetValue(value);
		}

		public ObservableCollection<SolutionViewModel> Solutions
		{
			get => this.GetValue<ObservableCollection<SolutionViewModel>>();
			set => SetValue(value);
		}


		public bool ContactSupportVisible
		{
			get => !IsBusy && ParentEvent != null && !ParentEvent.Closed && !(_ApplicationStateService.Current.Environment == ApplicationEnvironment.Demo);
		}

		#endregion

		private void SetIsBusy(bool value)
		{
			IsBusy = value;
			this.OnPropertyChanged("ContactSupportVisible");
		}

		/// <summary>
		/// Fetches the notified event by id. A null response, which also results from any
		/// exception, clears the notification and goes back. A response without content clears it
		/// and navigates to "/MainPage".
		/// </summary>
		private async void LoadParentEventAsync()
		{
			if (StoreNavigationData.LastNotification != null)
			{
				Model.Backend.Response<Event> response = null;
				try
				{
					response = await _EventRestService.GetDataWithIdAsync(StoreNavigationData.LastNotification.ItemId, false);
				}
				catch (Exception)
				{
					// A request that fails, e.g. with the server out of reach, counts as no response.
				}
				if (response == null)
				{
					this.SetIsBusy(false);
					StoreNavigationData.LastNotification = null;
					Device.BeginInvokeOnMainThread(async () => await _NavigationService.GoBackAsync());
					return;
				}

				var eventItem = response.Content;
				// Cleared before the content check, so the notification is handled once whatever
				// the outcome.
				StoreNavigationData.LastNotification = null;
				if (eventItem == null)
				{
					Device.BeginInvokeOnMainThread(async () => await _NavigationService.NavigateAsync("/MainPage"));
					return;
				}

				var eventViewModel = EventViewModel.GenerateViewModel(eventItem);
				StoreNavigationData.LastEvent = eventViewModel;
				// Each solution's relative rate is its share of the summed success rates as a
				// percentage rounded to one decimal. When the sum is not above zero, the solutions
				// share equally: three solutions get 33.3 each.
				var overalBalance = eventViewModel.EventItem.LcsRule.Solutions.Sum(item => item.SuccessRate);
				foreach (var item in eventViewModel.EventItem.LcsRule.Solutions)
				{
					if (overalBalance > 0)
					{
						item.RelativeSuccessRate = item.SuccessRate / overalBalance * 100;
						item.RelativeSuccessRate = Math.Round(item.RelativeSuccessRate, 1);
					}
					else
					{
						item.RelativeSuccessRate = 100d / eventViewModel.EventItem.LcsRule.Solutions.Count();
						item.RelativeSuccessRate = Math.Round(item.RelativeSuccessRate, 1);
					}
				}

				// Busy is cleared last, so the contact button appears only with the event and its
				// list in place.
				Device.BeginInvokeOnMainThread(() =>
				{
					this.ParentEvent = eventItem;
					this.Solutions = new ObservableCollection<SolutionViewModel>(SolutionViewModel.GenerateViewModels(this.ParentEvent.LcsRule.Solutions));
					this.Title = this.ParentEvent.MachineId.ToString();
					this.SetIsBusy(false);
				});
			}
		}

		/// <summary>
		/// Passes the tapped solution through StoreNavigationData.LastSolution before navigating; a
		/// parameter that is not a SolutionViewModel is ignored.
		/// </summary>
		private async void SolutionTappedCommandExecute(object solutionItem)
		{
			try
			{
				var item = solutionItem as SolutionViewModel;
				if (item == null) return;

				StoreNavigationData.LastSolution = item;
				await _NavigationService.NavigateAsync("SolutionPage");
			}
			catch (Exception)
			{
				throw;
			}
			
		}

		/// <summary>
		/// Opens the service board app for the machine with the localized rule description followed
		/// by the titles of solutions marked not helpful. It then records each grouped event as
		/// closed and refreshes the event data.
		/// </summary>
		private async void ContactSupportCommandExecute(object obj)
		{
			var converter = new LocalizedTextToStringConverter();
			// Dashes are removed and "hg" is prefixed, so "12-34" becomes "hg1234".
			var machineId = ParentEvent.MachineId.Replace("-", string.Empty);
			machineId = "hg" + machineId;

			var failedSolutions = Solutions
					.Where(solution => solution.Helpful == Helpful.nothelpful);

			var eventSolutionDescription = "\n" + resources.ContactSBText;

			foreach (var solution in failedSolutions)
			{
				eventSolutionDescription += $"\n{converter.Convert(solution.Solution.SolutionTitle, null, null, null)}";
			}

			await _OpenServiceBoardApp.OpenServiceBoardAppOnDevice(machineId,
				converter.Convert(ParentEvent.LcsRule.RuleDescription, null, null, null).ToString() +
				eventSolutionDescription);

			// A new list replaces any earlier one and holds one closed entry for each grouped
			// event, not only for the parent event.
			StoreNavigationData.EventSendToServiceBoard = new List<EventSolution>();
			foreach (var groupedEventViewModel in StoreNavigationData.GroupedEvents)
			{
				StoreNavigationData.EventSendToServiceBoard.Add(new EventSolution
				{
					Closed = true,
					EventId = groupedEventViewModel.EventItem.Id,
					MachineId = groupedEventViewModel.EventItem.MachineId
				});
			}

			await _EventDataProvider.Refresh();
		}
	}
}
