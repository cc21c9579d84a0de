/*
 * Builds the list-cell template for the solutions page in code. LoadSolutionDataTemplate builds
 * both a phone and a tablet Grid, lets OnIdiom pick one, and puts it in a FentavanListViewCell.
 * Both layouts stack the same four layers in one root Grid: a background box, a left stripe, a
 * bottom separator, and the content grid. Bindings read Index, Helpful and several Solution
 * properties from the cell's binding context. DataTriggers on Helpful grey out or dim parts of the
 * cell, or turn the stripe green. Colors, styles and the converter come from LookupResource, which
 * throws when a key is not found.
 */
using System;
using Xamarin.Forms;
using Renravan.FastSupport.Apps.Model;
using Renravan.FastSupport.Apps.Common.Controls;
using Renravan.FastSupport.Apps.Common.Properties;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views
{
    public partial class SolutionsPage : ContentPage
    {
        private object LoadSolutionDataTemplate()
        {
            // Both grids are built here, whichever one is used; the cast to Grid below returns the
            // one for the current device idiom.
            var layout = new OnIdiom<Grid>
            {
                Phone = CreatePhoneLayout(),
                Tablet = CreateTabletLayout()
            };

            var cell = new FentavanListViewCell();
            cell.View = (Grid)layout;
            return cell;
        }

        /// <summary>
        /// Two rows: a header with the index and title in a 1:7 column split, and a details row
        /// with hint rows on the left and the success rate on the right, in equal columns.
        /// </summary>
        private Grid CreatePhoneLayout()
        {
            var header = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                Padding = new Thickness(15, 10, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) }
                }
            };

            var index = CreateIndexLabel(25, new Thickness(5, 0, 5, 0));
            index.LineBreakMode = LineBreakMode.NoWrap;
            header.Children.Add(index);

            // The title keeps its default column 0 unless moved, so SetColumn below is needed to
            // keep it from overlapping the index label.
            var title = CreateTitleLabel(BindingMode.Default);
            title.FontSize = 18;
            title.Margin = new Thickness(5, 0, 0, 0);
            // WordWrap lets long titles take several lines in the narrow 7/8-width column instead
            // of being cut off.
            title.LineBreakMode = LineBreakMode.WordWrap;
            title.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(title, 1);
            header.Children.Add(title);

            var details = new Grid
            {
                RowSpacing = 0,
                Padding = new Thickness(15, 10, 0, 0),
                Margin = new Thickness(0, 15, 0, 20),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };
            // Row 1 of the content grid below; the header has no row set, so it stays in row 0.
            Grid.SetRow(details, 1);
            // When the solution is marked not helpful, the whole details block is dimmed to 0.4
            // opacity.
            details.Triggers.Add(HelpfulTrigger(typeof(Grid), Helpful.nothelpful, CreateOpacitySetter()));

            var hints = new StackLayout { Orientation = StackOrientation.Vertical };
            hints.Children.Add(CreateInfoRow("LightBulb", new Label { Text = Localize("Instruction") }, "Solution_SuggestionDescription", new Thickness(0, 10, 0, 0)));
            var durationRow = CreateInfoRow("Timer", CreateDurationLabel(), "Solution_ExecutionDurationDescription", new Thickness(0, 20, 0, 10));
            Grid.SetRow(durationRow, 2);
            hints.Children.Add(durationRow);
            details.Children.Add(hints);

            // Column 1 of the details grid, to the right of the hint rows.
            details.Children.Add(CreateSuccessRate(30, 1));

            var content = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            content.Children.Add(header);
            content.Children.Add(details);

            // The root Grid has no definitions, so all four children fill the same cell and
            // overlap. Later children are drawn on top, so the content sits above the highlight
            // box and the stripe.
            var root = new Grid();
            root.Children.Add(CreateHighlightBox());
            root.Children.Add(CreateHelpfulStripe());
            root.Children.Add(CreateSeparator());
            root.Children.Add(content);
            return root;
        }

        /// <summary>
        /// One row with three columns: the index sized to its text, the details taking 3/4 of the
        /// remaining width, and the success rate taking 1/4.
        /// </summary>
        private Grid CreateTabletLayout()
        {
            var content = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                Padding = new Thickness(15, 10, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            content.Children.Add(CreateIndexLabel(75, new Thickness(5, 0, 20, 0)));

            // Title, instruction and duration go in rows 0 to 2; the last row takes any leftover
            // height.
            var details = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(0, 15, 0, 20),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };
            Grid.SetColumn(details, 1);
            details.Triggers.Add(HelpfulTrigger(typeof(Grid), Helpful.nothelpful, CreateOpacitySetter()));

            // The default binding mode of Label.Text is OneWay, so this title binds the same way
            // as the phone title, which passes Default.
            var title = CreateTitleLabel(BindingMode.OneWay);
            title.Margin = new Thickness(0);
            Grid.SetRow(title, 0);
            details.Children.Add(title);

            var instructionRow = CreateInfoRow("LightBulb", new Label { Text = Localize("Instruction") }, "Solution_SuggestionDescription", new Thickness(0, 10, 0, 0));
            Grid.SetRow(instructionRow, 1);
            details.Children.Add(instructionRow);

            var durationRow = CreateInfoRow("Timer", CreateDurationLabel(), "Solution_ExecutionDurationDescription", new Thickness(0, 20, 0, 10));
            Grid.SetRow(durationRow, 2);
            details.Children.Add(durationRow);

            content.Children.Add(details);
            // Column 2, the 1-star column, with a larger font than the phone's 30.
            content.Children.Add(CreateSuccessRate(40, 2));

            var root = new Grid();
            root.Children.Add(CreateHighlightBox());
            root.Children.Add(CreateHelpfulStripe());
            root.Children.Add(CreateSeparator());
            root.Children.Add(content);
            return root;
        }

        /// <summary>
        /// Fills the whole cell behind the content; it stays transparent unless Helpful is
        /// nothelpful, which turns it light grey.
        /// </summary>
        private BoxView CreateHighlightBox()
        {
            var box = new BoxView { Color = Color.Transparent };
            box.Triggers.Add(HelpfulTrigger(typeof(BoxView), Helpful.nothelpful,
                new Setter { Property = BoxView.ColorProperty, Value = LookupResource("FentavanLightGreyColor") }));
            return box;
        }

        /// <summary>
        /// A 7-unit strip pinned to the left edge; transparent unless the entry is rated, then dark
        /// grey for not helpful and green for helpful.
        /// </summary>
        private BoxView CreateHelpfulStripe()
        {
            var stripe = new BoxView
            {
                Color = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 7
            };
            // Helpful can equal only one value at a time, so at most one of these two color
            // triggers applies.
            stripe.Triggers.Add(HelpfulTrigger(typeof(BoxView), Helpful.nothelpful,
                new Setter { Property = BoxView.ColorProperty, Value = LookupResource("FentavanDarkGreyColor") }));
            stripe.Triggers.Add(HelpfulTrigger(typeof(BoxView), Helpful.helpful,
                new Setter { Property = BoxView.ColorProperty, Value = LookupResource("FentavanGreenColor") }));
            return stripe;
        }

        private BoxView CreateSeparator()
        {
            // EndAndExpand with a 2-unit height keeps this line at the bottom edge of the
            // overlapping root cell.
            return new BoxView
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 2,
                BackgroundColor = (Color)LookupResource("DarkBackgroundColor")
            };
        }

        private Label CreateIndexLabel(double fontSize, Thickness margin)
        {
            var label = new Label
            {
                Margin = margin,
                FontSize = fontSize,
                VerticalOptions = LayoutOptions.Start,
                TextColor = (Color)LookupResource("FentavanLightBlueColor")
            };
            Grid.SetColumn(label, 0);
            // The string format prefixes the value with a hash, so Index 3 shows as "#3".
            label.SetBinding(Label.TextProperty, new Binding("Index", stringFormat: "#{0}"));
            // For a not-helpful entry the index turns black and is dimmed to 0.4 opacity.
            label.Triggers.Add(HelpfulTrigger(typeof(Label), Helpful.nothelpful,
                new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                CreateOpacitySetter()));
            return label;
        }

        private Label CreateTitleLabel(BindingMode mode)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)LookupResource("FentavanLightBlueColor")
            };
            // The converter comes from resources and turns the bound Solution.SolutionTitle value
            // into the displayed string.
            var converter = (IValueConverter)LookupResource("LocalizedTextToStringConverter");
            label.SetBinding(Label.TextProperty, new Binding("Solution.SolutionTitle", mode, converter));
            label.Triggers.Add(HelpfulTrigger(typeof(Label), Helpful.nothelpful,
                new Setter { Property = Label.TextColorProperty, Value = Color.Black }));
            return label;
        }

        private static Label CreateDurationLabel()
        {
            var label = new Label();
            // A Duration of 15 shows as "15 Min."
            label.SetBinding(Label.TextProperty, new Binding("Solution.Duration", stringFormat: "{0} Min."));
            return label;
        }

        /// <summary>
        /// Builds a horizontal row with an icon on the left and the given headline above a
        /// localized description. The caller can still set grid attached properties on the returned
        /// row.
        /// </summary>
        private StackLayout CreateInfoRow(string icon, Label headline, string descriptionKey, Thickness margin)
        {
            var image = new PaintableImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 35,
                Scale = 1
            };
            // The icon name string is stored in SourceProperty, and the icon is painted black.
            image.SetValue(PaintableImage.SourceProperty, icon);
            image.SetValue(PaintableImage.ForegroundProperty, Color.Black);

            // Casting to Style throws if the resource under this key is not a Style.
            var description = new Label
            {
                Text = Localize(descriptionKey),
                Style = (Style)LookupResource("StyleTableCell")
            };

            var texts = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            texts.Children.Add(headline);
            texts.Children.Add(description);

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = margin
            };
            row.Children.Add(image);
            row.Children.Add(texts);
            return row;
        }

        /// <summary>
        /// Puts the bound success percentage above a localized caption, in the given column of the
        /// parent grid; the whole stack dims when the entry is not helpful.
        /// </summary>
        private StackLayout CreateSuccessRate(double fontSize, int column)
        {
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0)
            };
            Grid.SetColumn(stack, column);
            stack.Triggers.Add(HelpfulTrigger(typeof(StackLayout), Helpful.nothelpful, CreateOpacitySetter()));

            var rate = new Label
            {
                FontSize = fontSize,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0)
            };
            // A RelativeSuccessRate of 85 shows as "85%".
            rate.SetBinding(Label.TextProperty, new Binding("Solution.RelativeSuccessRate", stringFormat: "{0}%"));
            stack.Children.Add(rate);

            stack.Children.Add(new Label
            {
                Text = Localize("Solution_QualityDescription"),
                Style = (Style)LookupResource("StyleTableCell")
            });
            return stack;
        }

        private static Setter CreateOpacitySetter()
        {
            // Each call returns a new Setter, so every trigger that dims an element gets its own
            // instance.
            return new Setter { Property = VisualElement.OpacityProperty, Value = 0.4 };
        }

        /// <summary>
        /// Creates a DataTrigger bound to Helpful. Its setters apply while Helpful equals the given
        /// value, and the properties return to their own values when it stops matching.
        /// </summary>
        private static DataTrigger HelpfulTrigger(Type targetType, Helpful value, params Setter[] setters)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("Helpful"),
                Value = value
            };
            foreach (var setter in setters)
                trigger.Setters.Add(setter);
            return trigger;
        }

        private static string Localize(string key)
        {
            // Uses the StringResources markup extension directly, passing a null service provider,
            // and casts the result to string.
            return (string)new StringResources { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Searches the page's own resources first and the application's resources second, so a
        /// page-level key shadows an application-level key with the same name.
        /// </summary>
        private object LookupResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A key missing from both dictionaries makes template creation fail here rather than
            // leave a null color or style.
            throw new InvalidOperationException("StaticResource not found for key " + key);
        }
    }
}
