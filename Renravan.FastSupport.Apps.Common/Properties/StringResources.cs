/*
 * Acts as a XAML markup extension that turns the Text key into a localized string. The culture
 * comes from the ILocalize service, and the strings come from the assembly's embedded resources.
 * Both are stored in static fields and are created by the first instance that is constructed;
 * later instances reuse them. ProvideValue looks up the key, falls back to the key itself, and
 * fills {0} with Parameter.
 */
using System;
using System.Reflection;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ResourceManager = System.Resources.ResourceManager;

namespace Renravan.FastSupport.Apps.Common.Properties
{
    [ContentProperty ("Text")]
    internal class StringResources : IMarkupExtension
    {
        private static System.Globalization.CultureInfo _CultureInfo;
        private static ResourceManager _ResourceManager;

        public string Text { private get; set; }

        public string Parameter { private get; set; }

        private readonly object _Locker = new object();
        private string ResourceId = "Renravan.FastSupport.Apps.Common.Properties.resources";

        public StringResources()
        {
            if (_CultureInfo == null)
            {
                lock (_Locker)
                {
                    if(_CultureInfo == null)
                        _CultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                }
            }

            if (_ResourceManager == null)
            {
                lock (_Locker)
                {
                    if(_ResourceManager == null)
                        _ResourceManager = new ResourceManager(ResourceId, typeof(StringResources).GetTypeInfo().Assembly);
                }
            }
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // An empty or whitespace key yields an empty string rather than the key.
            if(String.IsNullOrWhiteSpace(Text))
                return String.Empty;

            try
            {
                // A key missing from the resources is used as the format string itself. If
                // String.Format throws, for example on an unmatched brace, the raw key is returned
                // instead of any looked-up text.
                return String.Format(_ResourceManager.GetString(Text, _CultureInfo) ?? Text, Parameter);
            }
            catch (Exception)
            {
                return Text;
            }
        }
    }
}
