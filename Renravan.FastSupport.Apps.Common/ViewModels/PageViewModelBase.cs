/*
 * Gives every page view model a Title and an IsBusy flag, both kept through the inherited GetValue
 * and SetValue store.
 */
namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public abstract class PageViewModelBase : ViewModelBase
    {
        public string Title
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public bool IsBusy
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }
    }
}
