using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views
{
    /// <summary>
    /// Solutions page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SolutionsPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the SolutionsPage class.
        /// </summary>
        public SolutionsPage()
        {
            // Builds the controls declared in the page's XAML; it must run before any of them are
            // accessed, or they are still null.
            this.InitializeComponent();
            SolutionsList.ItemTemplate = new DataTemplate(LoadSolutionDataTemplate);
        }
    }
}
