/*
 * Code-behind for a content page whose XAML is compiled at build time and adds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;

namespace Renravan.FastSupport.Apps.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentFullscreenPage : ContentPage
    {
        public DocumentFullscreenPage()
        {
            // Loads the page's compiled XAML markup.
            InitializeComponent();
        }
    }
}
