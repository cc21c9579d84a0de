/*
 * A tabbed page whose tabs and layout come from its XAML markup, compiled at build time and loaded
 * when the page is constructed.
 */
using Renravan.FastSupport.Apps.Common.Properties;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : Xamarin.Forms.TabbedPage
    {

        public MainPage()
        {
            try
            {
                // Builds the page's children from the XAML; any exception here reaches whoever
                // creates the page unchanged.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
