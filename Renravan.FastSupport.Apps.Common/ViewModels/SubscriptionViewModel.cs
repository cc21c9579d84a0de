/*
 * Turns each AssignedMachine into a row view model. The row shows the machine's tmid as its number
 * and two status strings, "Check" or "Close", taken from its serviceAssistSupported and
 * receivingData flags.
 */
using Renravan.FastSupport.Apps.Model;
using Prism.Mvvm;
using System.Collections.Generic;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public class SubscriptionViewModel : ViewModelBase
    {
        /// <summary>
        /// The constructor is private, so instances come only from GenerateViewModels. The strings
        /// are fixed here, and the plain auto-properties raise no change notification if they are
        /// set later.
        /// </summary>
        private SubscriptionViewModel(AssignedMachine assignedMachine)
        {
            AssignedMachine = assignedMachine;
            MachineNumber = AssignedMachine.tmid;


            if (AssignedMachine.serviceAssistSupported)
            {
                RulesDefined = "Check";
            }
            else
            {
                RulesDefined = "Close";
            }
            if (AssignedMachine.receivingData)
            {
                MachineSendsData = "Check";
            }
            else
            {
                MachineSendsData = "Close";
            }
        }

        /// <summary>
        /// Builds an eager list with one entry per machine, in input order. An empty input gives an
        /// empty list.
        /// </summary>
        public static List<SubscriptionViewModel> GenerateViewModels(IEnumerable<AssignedMachine> tapioMachineInfo)
        {
            List<SubscriptionViewModel> modelList = new List<SubscriptionViewModel>();
            foreach (var item in tapioMachineInfo)
            {
                modelList.Add(new SubscriptionViewModel(item));
            }
            return modelList;
        }

        public string MachineNumber { get; set; }

        public AssignedMachine AssignedMachine { get; set; }

        public string RulesDefined { get; set; }

        public string MachineSendsData { get; set; }
    }
}
