/*
 * Adds a bindable string Uri to WebView, held in its own property apart from the inherited Source
 * and defaulting to null.
 */
using System;
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.Controls
{
	public class CustomWebView : WebView
	{
		public static readonly BindableProperty UriProperty = BindableProperty.Create<CustomWebView, string>(p => p.Uri, default(string));
		public string Uri
		{
			get { return (string)GetValue(UriProperty); }
			set { SetValue(UriProperty, value); }
		}
	}
}
