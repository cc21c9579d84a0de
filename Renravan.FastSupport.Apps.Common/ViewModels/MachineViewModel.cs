/*
 * Wraps a machine info record together with its extracted machine number. RulesDefined and
 * MachineSendsData are each set to "Check" or "Close" by a separate random draw. The constructor
 * is private, so only code inside this class can create instances.
 */
using System;
using Renravan.FastSupport.Apps.Model.TapioResponseModel;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public class MachineViewModel : ViewModelBase
    {
        private MachineViewModel(TapioMachineInfo tapioMachineInfo)
        {
            TapioMachineInfo = tapioMachineInfo;
            MachineNumber = TapioMachineInfo.ExtractMachineNumber();
            Random random = new Random();
            // Next(0, 2) returns 0 or 1, so each status comes out as "Check" in about half of all
            // instances.
            if (random.Next(0, 2) == 1)
            {
                RulesDefined = "Check";
            }
            else
            {
                RulesDefined = "Close";
            }
            if (random.Next(0, 2) == 1)
            {
                MachineSendsData = "Check";
            }
            else
            {
                MachineSendsData = "Close";
            }
        }

        public string MachineNumber { get; set; }
        public TapioMachineInfo TapioMachineInfo { get; set; }
        public string RulesDefined { get; set; }

        public string MachineSendsData { get; set; }
    }
}
