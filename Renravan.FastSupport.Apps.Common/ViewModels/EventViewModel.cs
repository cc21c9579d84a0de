/*
 * Wraps one Event for display and derives text from it: the best solution of its LcsRule, that
 * solution's duration and success rate, the minutes since the event, and local date and clock
 * strings. CountSameEvent, EventItem and Quantity go through the base class's GetValue/SetValue,
 * while IsClosed writes straight into the wrapped Event. The static factories build instances, and
 * the list factory keeps only events that have an LcsRule.
 */
using Renravan.FastSupport.Apps.Common.Converters;
using Renravan.FastSupport.Apps.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public class EventViewModel
        : PageViewModelBase
    {
        public EventViewModel(Event eventItem)
        {
            this.EventItem = eventItem;
        }

        public int CountSameEvent
        {
            get
            {
                return this.GetValue<int>();
            }
            set
            {
                this.SetValue<int>(value);
            }
        }

        public Event EventItem
        {
            get
            {
                return this.GetValue<Event>();
            }
            set
            {
                this.SetValue<Event>(value);
            }
        }

        /// <summary>
        /// Reads and writes the wrapped Event directly, so the setter raises the change
        /// notification itself; both accessors need EventItem to be non-null.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return this.EventItem.Closed;
            }
            set
            {
                this.EventItem.Closed = value;
                this.OnPropertyChanged();
            }
        }

        public Model.Solution BestSolution
        {
            get
            {
                // Null-conditional access makes a missing EventItem, LcsRule or Solutions list
                // give null instead of throwing.
                var solutions = this.EventItem?.LcsRule?.Solutions;
                if (solutions == null)
                {
                    return null;
                }

                // Keeps the first solution whose SuccessRate equals the maximum, so rates 3, 7, 7
                // return the second entry; an empty list never evaluates Max and gives null.
                return solutions.Where(x => x.SuccessRate == solutions.Max(y => y.SuccessRate)).FirstOrDefault();
            }
        }

        public string BestSolutionDuration
        {
            get
            {
                // A missing solution or a zero Duration shows a dash, so Duration 15 gives "15 "
                // plus the Min resource while 0 gives "- " plus it.
                if(this.BestSolution == null || this.BestSolution.Duration == 0)
                {
                    return "- " + Renravan.FastSupport.Apps.Common.Properties.resources.Min;
                }
                return $"{ this.BestSolution.Duration } {Renravan.FastSupport.Apps.Common.Properties.resources.Min}";
            }
        }
        public string BestSolutionSuccessrate
        {
            get
            {
                // Uses the same dash rule as the duration, applied here to RelativeSuccessRate,
                // which is shown with a percent sign.
                if (this.BestSolution == null || this.BestSolution.RelativeSuccessRate == 0)
                {
                    return "-";
                }
                return $"{ this.BestSolution.RelativeSuccessRate }%";
            }
        }

        public string OccuredTimeElapsed
        {
            get
            {
                var date_elapsed = DateTimeOffsetConverter.CalculateElapsedMinutes(this.EventItem.Timestamp, true);

                // Caps the text at three digits, so 1200 elapsed minutes become ">999 " plus the
                // Min resource.
                if (date_elapsed > 999)
                {
                    return ">999 " + Renravan.FastSupport.Apps.Common.Properties.resources.Min;
                }
                else
                {
                    return date_elapsed.ToString() + " " + Renravan.FastSupport.Apps.Common.Properties.resources.Min;
                }
            }
        }

        public string Date
        {
            get
            {
                // Converts to local time before formatting; like OccuredTimeElapsed, this needs a
                // non-null EventItem.
                var timestamp = this.EventItem.Timestamp.ToLocalTime();

                return timestamp.ToString("dd MMMM");
            }
        }

        public string ClockTime
        {
            get
            {
                var timestamp = this.EventItem.Timestamp.ToLocalTime();

                return timestamp.ToString("HH:mm tt");
            }
        }

        public int Quantity
        {
            get
            {
                return this.GetValue<int>();
            }
            set
            {
                this.SetValue<int>(value);
            }
        }
        public static ObservableCollection<EventViewModel> GenerateViewModels(IEnumerable<Event> events)
        {
            var viewModels = new ObservableCollection<EventViewModel>();
            foreach (var item in events)
            {
                // Drops events without an LcsRule, unlike GenerateViewModel, which wraps any event
                // it is given.
                if(item.LcsRule != null)
                {
                    viewModels.Add(new EventViewModel(item));
                }

            }
            return viewModels;
        }
        public static EventViewModel GenerateViewModel(Event eventItem)
        {
            return new EventViewModel(eventItem);
        }


    }
}
