/*
 * Builds, in code, the templates for the events page's grouped list: a header cell whose label
 * text switches between two group properties, and an empty placeholder box. Both templates take
 * their colors and styles from a lookup that searches the page's resources before the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renravan.FastSupport.Apps.Common.ViewModels;
using Renravan.FastSupport.Apps.Common.Controls;

namespace Renravan.FastSupport.Apps.Common.Views
{
    public partial class EventsPage : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                // The color resource must exist, because a null from the lookup cannot be unboxed
                // to Color.
                var headerLayout = new StackLayout
                {
                    BackgroundColor = (Color)FindStaticResource("FentavanLightBlueColor")
                };

                var headerLabel = new Label
                {
                    Margin = new Thickness(20, 8, 0, 0),
                    Style = (Style)FindStaticResource("StyleTableSectionHeader"),
                    LineBreakMode = LineBreakMode.TailTruncation
                };

                // This binding's source is the page, so ShowTapioName is read from the page's
                // BindingContext. The setter's "KeyReplace" binding still resolves against the
                // group item.
                var replacedKeyTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("BindingContext.ShowTapioName", source: this),
                    Value = "true"
                };
                replacedKeyTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextProperty,
                    Value = new Binding("KeyReplace")
                });
                headerLabel.Triggers.Add(replacedKeyTrigger);

                // If ShowTapioName matches neither "true" nor "false", no setter applies and the
                // label text stays unset.
                var plainKeyTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("BindingContext.ShowTapioName", source: this),
                    Value = "false"
                };
                plainKeyTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextProperty,
                    Value = new Binding("Key")
                });
                headerLabel.Triggers.Add(plainKeyTrigger);

                headerLayout.Children.Add(headerLabel);

                return new ViewCell { View = headerLayout };
            });
        }

        private DataTemplate CreateEmptyBoxTemplate()
        {
            // Each use of the template creates a new BoxView with default settings.
            return new DataTemplate(() => new BoxView());
        }

        /// <summary>
        /// Page-level resources take precedence over application ones. Returns null when neither
        /// dictionary holds the key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
