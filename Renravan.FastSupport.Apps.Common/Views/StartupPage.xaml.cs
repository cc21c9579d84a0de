/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class StartupPage : ContentPage {
		public StartupPage () {
			// Builds the XAML-declared controls; without it the page shows nothing.
			InitializeComponent ();
		}
	}
}
