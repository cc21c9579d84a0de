/*
 * Backs the page that shows one suggested solution for the current event. It reads the solution
 * and its rank from StoreNavigationData, finds a PDF to display and sends the user's helpful or
 * not-helpful feedback. Attachments are loaded on a background task from the constructors and
 * again from OnNavigatedTo, and each result is written to PdfFilePath through the main thread
 * because the page binds to it. IsActive and OnIsActiveChanged work as a pair: going inactive
 * saves the path and blanks it, and becoming active puts it back. Both feedback commands are
 * guarded by IsBusy, refresh the event data and then navigate away.
 */
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Renravan.FastSupport.Apps.Common.Helpers;
using Renravan.FastSupport.Apps.Common.Logging;
using Renravan.FastSupport.Apps.Common.Properties;
using Renravan.FastSupport.Apps.Common.Service;
using Renravan.FastSupport.Apps.Model;
using Microsoft.CSharp.RuntimeBinder;
using Prism;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    /// <summary>
    /// Implements Prism's IActiveAware, so the host reports through IsActive when the page is shown
    /// or hidden.
    /// </summary>
    public class SolutionPageViewModel : PageViewModelBase, IActiveAware
    {
        private readonly IAttachementManager _AttachmentManager;
        private readonly INavigationService _NavigationService;
        private readonly IFeedbackRestService _FeedbackRestService;
        private readonly IApplicationStateService _ApplicationStateService;
        private readonly ILogging _Logger;
        private readonly IFileHelper _FileHelper;
        private readonly IActivityManager _ActivityManager;
        private readonly EventDataProvider _EventDataProvider;
        /// <summary>
        /// Holds the PDF path while the page is inactive. It is null until IsActive has been set to
        /// false at least once.
        /// </summary>
        private string DocumentFilePathOnNavigateAway;
        private bool _isActive;



        /// <summary>
        /// Reads the solution and its index from StoreNavigationData.LastSolution. For example,
        /// index 3 gives a title ending in " #3". With no LastSolution, ParentSolution is null, the
        /// title ends in " #" with no number, and no attachments are loaded.
        /// </summary>
        public SolutionPageViewModel(IAttachementManager attachmentManager,
            IFileHelper fileHelper,
            INavigationService navigationService, IFeedbackRestService feedbackRestService, IApplicationStateService applicationStateService,
            EventDataProvider eventDataProvider, ILogging logging, IActivityManager activityManager) : base()
        {
            _AttachmentManager = attachmentManager;
            _NavigationService = navigationService;
            _FeedbackRestService = feedbackRestService;
            _ApplicationStateService = applicationStateService;
            _FileHelper = fileHelper;
            _EventDataProvider = eventDataProvider;
            _Logger = logging;
            _ActivityManager = activityManager;
            this.IsActiveChanged += OnIsActiveChanged;


            ParentSolution = StoreNavigationData.LastSolution?.Solution;
            Title =
                resources.Solution_SuggestionDescription +
                " #" +
                StoreNavigationData.LastSolution?.Index;
            if (ParentSolution != null)
            {
                // The task is started but not awaited, so the constructor returns before the path
                // is known, and LoadAttachements sets PdfFilePath later on the main thread.
                Task.Run(LoadAttachements);
            }
        }
        /// <summary>
        /// Does the same setup as the constructor above, but it takes no IActivityManager and
        /// assigns none to _ActivityManager.
        /// </summary>
        public SolutionPageViewModel(IAttachementManager attachmentManager,
           IFileHelper fileHelper,
           INavigationService navigationService, IFeedbackRestService feedbackRestService, IApplicationStateService applicationStateService,
           EventDataProvider eventDataProvider, ILogging logging) : base()
        {
            _AttachmentManager = attachmentManager;
            _NavigationService = navigationService;
            _FeedbackRestService = feedbackRestService;
            _ApplicationStateService = applicationStateService;
            _FileHelper = fileHelper;
            _EventDataProvider = eventDataProvider;
            _Logger = logging;
            this.IsActiveChanged += OnIsActiveChanged;


            ParentSolution = StoreNavigationData.LastSolution?.Solution;
            Title =
                resources.Solution_SuggestionDescription +
                " #" +
                StoreNavigationData.LastSolution?.Index;
            if (ParentSolution != null)
            {
                Task.Run(LoadAttachements);
            }
        }
        /// <summary>
        /// Restores the PDF path saved when the page went inactive, on the main thread because it
        /// updates a bound property. Before the page was ever inactive nothing is saved, and the
        /// loaded path stays.
        /// </summary>
        private void OnIsActiveChanged(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                PdfFilePath = DocumentFilePathOnNavigateAway ?? PdfFilePath;
            });

        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Same null check as the constructors: with no solution there is nothing to load.
            if (ParentSolution != null)
                Task.Run(LoadAttachements);
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Only becoming active raises IsActiveChanged. Going inactive instead saves PdfFilePath
        /// and empties it, which clears the document while the page is hidden. Trace: false saves
        /// "a.pdf" and sets ""; a second false saves "" over it; then true restores "", because ??
        /// only replaces null.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                if (value)
                {
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    DocumentFilePathOnNavigateAway = PdfFilePath;
                    PdfFilePath = "";
                }
                    
            }
        }

        protected virtual void RaiseIsActiveChanged()
        {

        }
        /// <summary>
        /// A new Command is built on every read of this property. In Demo, PdfFilePath holds one of
        /// the demo names chosen by LoadAttachements and goes to ShowEmbeddedFileExternally.
        /// Otherwise it is the path from the attachment manager and goes to StartActivity.
        /// </summary>
        public ICommand ShowPDFCommand { get { return new Xamarin.Forms.Command(ShowPDFCommandExecute); } }

        private void ShowPDFCommandExecute(object obj)
        {
            if (_ApplicationStateService.Current.Environment == ApplicationEnvironment.Demo)
            {
                _ActivityManager.ShowEmbeddedFileExternally(PdfFilePath);
            }
            else
            {
                _ActivityManager.StartActivity(PdfFilePath);
            }
        }
        public ICommand SolutionHelpfulCommand { get { return new Xamarin.Forms.Command(SolutionHelpfulCommandExecute); } }
        public ICommand SolutionNotHelpfulCommand { get { return new Xamarin.Forms.Command(SolutionNotHelpfulCommandExecute); } }
        /// <summary>
        /// The tap opens DocumentFullscreenPage and passes the current PdfFilePath under the key
        /// "filepath", so that page must read the same key.
        /// </summary>
        public ICommand WebViewTapped { get { return new Xamarin.Forms.Command(WebView_TappedExecute); } }

        private async void WebView_TappedExecute(object s)
        {
            NavigationParameters navigationParams = new NavigationParameters();
            navigationParams.Add("filepath", PdfFilePath);
            await _NavigationService.NavigateAsync("DocumentFullscreenPage", navigationParams);
        }

        public Solution ParentSolution
        {
            get => GetValue<Solution>();
            set => SetValue(value);
        }

        public string PdfFilePath
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public string TextFilePath
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public string ImagePath
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        /// <summary>
        /// Feedback is allowed only while the last event is open and the solution has no
        /// EventSolutions entries. The value is worked out on every read and raises no change
        /// notification.
        /// </summary>
        public bool FeedbackEnabled
        {
            get
            {
                if (StoreNavigationData.LastEvent.IsClosed)
                {
                    return false;
                }
                if (ParentSolution.EventSolutions.Count() > 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Demo mode sends nothing. IsBusy is set at once on the tapping thread, so a second quick
        /// tap finds it set.
        /// </summary>
        private async void SolutionHelpfulCommandExecute(object obj)
        {
            if (!IsBusy)
            {
                if (_ApplicationStateService.Current?.Environment == ApplicationEnvironment.Demo)
                {
                    return;
                }
                // IsBusy is set only after the Demo check, so in Demo the command never locks.
                IsBusy = true;
                // Links this solution to the current event with a positive Feedback flag.
                EventSolution oFeedback = new EventSolution
                {
                    SolutionId = ParentSolution.Id,
                    EventId = StoreNavigationData.LastEvent.EventItem.Id,
                    Feedback = true
                };

                // Only a successful PUT marks the solution positive and closes events. Refresh and
                // navigation to MainPage happen even when the PUT fails, so a failure is returned,
                // not thrown.
                if (await _FeedbackRestService.PutFeedbackAsync(oFeedback, false))
                {
                    // Writes the result into the shared navigation store, which marks the solution
                    // helpful and the current event closed, before the refresh below runs.
                    StoreNavigationData.LastSolution.Helpful = Helpful.helpful;
                    StoreNavigationData.LastEvent.EventItem.Closed = true;
                    // Builds one close record for each event in GroupedEvents, with its id and
                    // MachineId. For example, three grouped events give three records sent in one
                    // bulk POST.
                    List<EventSolution> closedEvents = new List<EventSolution>();
                    foreach (var singleEvent in StoreNavigationData.GroupedEvents)
                    {
                        closedEvents.Add(new EventSolution
                        {
                            EventId = singleEvent.EventItem.Id,
                            Closed = true,
                            MachineId = singleEvent.EventItem.MachineId
                        });
                    }

                    await _FeedbackRestService.PostClosedBulkAsync(closedEvents, true);
                }

                // The refresh runs whether or not the PUT succeeded, so the event list is always
                // reloaded before the page is left.
                await _EventDataProvider.Refresh();

                // IsBusy is cleared on the main thread. The absolute "/MainPage" path then resets
                // the navigation stack instead of pushing a page onto it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                });
                await _NavigationService.NavigateAsync("/MainPage");
            }
        }
        /// <summary>
        /// Follows the same flow as the helpful command but with Feedback false. On success it only
        /// marks the solution not helpful and clears LastSolution, closes no events, and returns
        /// with GoBackAsync instead of resetting to MainPage.
        /// </summary>
        private async void SolutionNotHelpfulCommandExecute(object obj)
        {
            if (!IsBusy)
            {
                if (_ApplicationStateService.Current?.Environment == ApplicationEnvironment.Demo)
                {
                    return;
                }
                IsBusy = true;

                EventSolution oFeedback = new EventSolution
                {
                    SolutionId = ParentSolution.Id,
                    EventId = StoreNavigationData.LastEvent.EventItem.Id,
                    Feedback = false
                };

                if (await _FeedbackRestService.PutFeedbackAsync(oFeedback, false))
                {
                    StoreNavigationData.LastSolution.Helpful = Helpful.nothelpful;
                    // Once LastSolution is cleared, a SolutionPageViewModel built later from the
                    // store gets a null ParentSolution and loads nothing.
                    StoreNavigationData.LastSolution = null;
                }

                await _EventDataProvider.Refresh();

                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                });
                await _NavigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Chooses the value of PdfFilePath. In Demo it maps AttachmentId values from
        /// SolutionAttachments to bundled demo file names. Otherwise it takes the first PDF in
        /// Attachments whose path the attachment manager resolves. The logging calls trace which
        /// branch ran.
        /// </summary>
        private async Task LoadAttachements()
        {
            _Logger.WriteLog("LoadAttachments");
            _Logger.WriteLog(_ApplicationStateService.Current.Environment.ToString());
            if (_ApplicationStateService.Current.Environment == ApplicationEnvironment.Demo)
            {
                string demoSolutionId = "";
                // Each attachment overwrites demoSolutionId, so the last entry wins. For example,
                // ids 21 then 99 end on the default demo name. With no attachments, the empty
                // initial name is still written to PdfFilePath.
                foreach (var item in ParentSolution.SolutionAttachments)
                {
                    // On Android the names carry a "DemoSolutions." prefix, and other platforms
                    // use the bare file name. The ids and the default fallback are the same on
                    // both.
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                    {
                        switch (item.AttachmentId)
                        {
                            case 11:
                                demoSolutionId = "DemoSolutions.DemoSolution11.pdf";
                                break;
                            case 21:
                                demoSolutionId = "DemoSolutions.DemoSolution21.pdf";
                                break;
                            case 22:
                                demoSolutionId = "DemoSolutions.DemoSolution22.pdf";
                                break;
                            case 31:
                                demoSolutionId = "DemoSolutions.DemoSolution31.pdf";
                                break;
                            case 32:
                                demoSolutionId = "DemoSolutions.DemoSolution32.pdf";
                                break;
                            case 41:
                                demoSolutionId = "DemoSolutions.DemoSolution41.pdf";
                                break;
                            case 51:
                                demoSolutionId = "DemoSolutions.DemoSolution51.pdf";
                                break;
                            case 52:
                                demoSolutionId = "DemoSolutions.DemoSolution52.pdf";
                                break;
                            case 53:
                                demoSolutionId = "DemoSolutions.DemoSolution53.pdf";
                                break;
                            default:
                                demoSolutionId = "DemoSolutions.DemoSolution.pdf";
                                break;
                        }
                    }
                    else
                    {
                        switch (item.AttachmentId)
                        {
                            case 11:
                                demoSolutionId = "DemoSolution11.pdf";
                                break;
                            case 21:
                                demoSolutionId = "DemoSolution21.pdf";
                                break;
                            case 22:
                                demoSolutionId = "DemoSolution22.pdf";
                                break;
                            case 31:
                                demoSolutionId = "DemoSolution31.pdf";
                                break;
                            case 32:
                                demoSolutionId = "DemoSolution32.pdf";
                                break;
                            case 41:
                                demoSolutionId = "DemoSolution41.pdf";
                                break;
                            case 51:
                                demoSolutionId = "DemoSolution51.pdf";
                                break;
                            case 52:
                                demoSolutionId = "DemoSolution52.pdf";
                                break;
                            case 53:
                                demoSolutionId = "DemoSolution53.pdf";
                                break;
                            default:
                                demoSolutionId = "DemoSolution.pdf";
                                break;
                        }
                    }

                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    PdfFilePath = demoSolutionId;
                });
                // The return keeps a demo solution from also going through the attachment manager.
                return;
            }
            else if(ParentSolution.Attachments != null)
            {
                foreach (var attachment in ParentSolution.Attachments)
                {
                    // Only an exact MimeType of "application/pdf" is considered. A PDF whose path
                    // comes back null or empty is skipped and the next one is tried, and if none
                    // resolves, PdfFilePath keeps its previous value.
                    if (attachment.MimeType == "application/pdf")
                    {
                        var path = await _AttachmentManager.GetPathOfAttachementId(attachment.Id);

                        _Logger.WriteLog(path);
                        if (!string.IsNullOrEmpty(path))
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                PdfFilePath = path;
                            });
                            // Stops at the first resolved PDF, so later PDF attachments are never
                            // fetched.
                            return;
                        }
                    }
                }
            }
            else
            {
                _Logger.WriteLog("Attachments are null");
            }
        }
    }
}
