/*
 * Wraps a Solution model together with its display rank, so it can be bound in lists. Its Helpful
 * state is stored in the model's Feedback. GenerateViewModels numbers the solutions from 1 in
 * descending SuccessRate order.
 */
using Renravan.FastSupport.Apps.Model;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public class SolutionViewModel : ViewModelBase
    {
        public SolutionViewModel(Solution solution, int index)
        {
            this.Index = index;
            this.Solution = solution;
        }

        public int Index
        {
            get => GetValue<int>();
            set => SetValue(value);
        }

        /// <summary>
        /// Fills in a missing Feedback on first read: unkown if there are no EventSolutions,
        /// otherwise taken from the first entry's Feedback flag. The getter changes the model.
        /// </summary>
        public Helpful Helpful
        {
            get
            {
                if (Solution.Feedback == null)
                {
                    if (Solution.EventSolutions.Count() == 0)
                    {
                        Solution.Feedback = new Feedback
                        {
                            Helpful = Helpful.unkown
                        };
                    }
                    else
                    {
                        // Only the first EventSolution decides the value, and any later entries
                        // are ignored.
                        if (Solution.EventSolutions.ToList()[0].Feedback)
                        {
                            Solution.Feedback = new Feedback
                            {
                                Helpful = Helpful.helpful
                            };
                        }
                        else
                        {
                            Solution.Feedback = new Feedback
                            {
                                Helpful = Helpful.nothelpful
                            };
                        }
                    }
                }

                return Solution.Feedback.Helpful;
            }
            // Creates an empty Feedback if the model has none, writes the value into the model and
            // raises change notification for Helpful.
            set
            {
                if (Solution.Feedback == null)
                {
                    Solution.Feedback = new Feedback();
                }
                Solution.Feedback.Helpful = value;
                OnPropertyChanged();
            }
        }

        public Solution Solution
        {
            get => GetValue<Solution>();
            set => SetValue(value);
        }

        /// <summary>
        /// The result is lazy: view models are created as it is enumerated, and each new
        /// enumeration rebuilds them with fresh indexes. For example, success rates 0.2, 0.9 and
        /// 0.5 give index 1 to 0.9, 2 to 0.5 and 3 to 0.2, and ties keep their input order.
        /// </summary>
        public static IEnumerable<SolutionViewModel> GenerateViewModels(IEnumerable<Solution> solutions)
        {
            int index = 1;
            foreach (var solution in solutions.OrderByDescending((x => x.SuccessRate)))
            {
                yield return new SolutionViewModel(solution, index++);
            }
        }
    }
}
