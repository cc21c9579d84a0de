/*
 * Code-behind for a compiled-XAML Xamarin.Forms page; its constructor just loads the markup.
 */
using Renravan.FastSupport.Apps.Common.Controls;
using Renravan.FastSupport.Apps.Common.Properties;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MachinesPage : ContentPage
	{
		public MachinesPage()
		{
			// Loads the page's XAML; any member named in that markup stays null until this call.
			InitializeComponent();
		}
	}
}
