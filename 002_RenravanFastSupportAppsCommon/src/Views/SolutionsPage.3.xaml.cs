using Renravan.FastSupport.Apps.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SolutionsPage : ContentPage
    {
        
    }
}
