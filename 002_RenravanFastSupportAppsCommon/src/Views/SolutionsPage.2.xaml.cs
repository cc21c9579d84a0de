using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SolutionsPage : ContentPage
    {
        /// <summary>
        /// Prism's ViewModelLocator autowires the view model, so the constructor takes no
        /// arguments.
        /// </summary>
        public SolutionsPage()
        {
            InitializeComponent();
        }
    }
}
