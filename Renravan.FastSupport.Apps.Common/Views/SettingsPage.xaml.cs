using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : ContentPage
	{
		/// <summary>
		/// XamlCompilation compiles this page's XAML at build time, so binding-free markup errors
		/// fail the build.
		/// </summary>
		public SettingsPage()
		{
			// Builds the XAML tree; bindings resolve once the autowired view model is set.
			InitializeComponent();
		}
	}
}
