/*
 * Builds the solution page's visual tree in code and binds it by path names to a view model that
 * Prism autowires as the binding context. A five-row grid stacks a header with the title and two
 * key figures, a busy indicator, a PDF area and a yes/no feedback area. The PDF area is a button
 * on Android and a web view on iOS, both in row 3. Helpers take styles and colors from the
 * application's resource dictionary and take text from StringResources.
 */
using Renravan.FastSupport.Apps.Common.Controls;
using Renravan.FastSupport.Apps.Common.Properties;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views
{
    public partial class SolutionPage : ContentPage
    {
        /// <summary>
        /// Autowiring is set before any binding, so each path below resolves against the view
        /// model.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            this.SetBinding(TitleProperty, "Title");

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            NavigationPage.SetTitleView(this, titleLabel);

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(120) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header with the solution title and its key figures
            var headerGrid = new Grid { BackgroundColor = (Color)FindResource("FentavanLightBlueColor") };
            Grid.SetRow(headerGrid, 0);
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var solutionTitleLabel = new Label
            {
                Margin = new Thickness(10, 18, 10, 0),
                FontSize = 28,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            solutionTitleLabel.SetBinding(Label.TextProperty, new Binding("ParentSolution.SolutionTitle", converter: (IValueConverter)FindResource("LocalizedTextToStringConverter")));
            Grid.SetRow(solutionTitleLabel, 0);
            Grid.SetColumn(solutionTitleLabel, 0);
            Grid.SetColumnSpan(solutionTitleLabel, 3);
            headerGrid.Children.Add(solutionTitleLabel);

            var keyFigures = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(keyFigures, 1);
            Grid.SetColumn(keyFigures, 0);
            Grid.SetColumnSpan(keyFigures, 3);
            keyFigures.Children.Add(CreateKeyFigure("Timer", "ParentSolution.Duration", "{0} Min."));
            keyFigures.Children.Add(CreateKeyFigure("ChartLine", "ParentSolution.RelativeSuccessRate", "{0}%"));
            headerGrid.Children.Add(keyFigures);
            rootGrid.Children.Add(headerGrid);

            // Busy indicator
            var busyGrid = new Grid { BackgroundColor = Color.Transparent };
            Grid.SetRow(busyGrid, 2);
            busyGrid.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            var activityIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyGrid.Children.Add(activityIndicator);
            rootGrid.Children.Add(busyGrid);

            // PDF button, shown on Android only
            var androidStar = Device.RuntimePlatform == Device.Android ? GridLength.Star : new GridLength(0);
            var pdfGrid = new Grid();
            Grid.SetRow(pdfGrid, 3);
            pdfGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = androidStar });
            pdfGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = androidStar });
            pdfGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = androidStar });
            pdfGrid.RowDefinitions.Add(new RowDefinition { Height = androidStar });
            pdfGrid.RowDefinitions.Add(new RowDefinition { Height = androidStar });
            pdfGrid.RowDefinitions.Add(new RowDefinition { Height = androidStar });

            var pdfButton = new Button
            {
                Text = Localize("ShowFile"),
                ImageSource = ImageSource.FromFile("pdf"),
                Style = (Style)FindResource("PdfButtonStyle"),
                IsVisible = Device.RuntimePlatform == Device.Android
            };
            Grid.SetRow(pdfButton, 1);
            Grid.SetColumn(pdfButton, 1);
            pdfButton.SetBinding(Button.CommandProperty, "ShowPDFCommand");
            pdfGrid.Children.Add(pdfButton);
            rootGrid.Children.Add(pdfGrid);

            // PDF view, shown on iOS only
            var pdfView = new CustomWebView { IsVisible = Device.RuntimePlatform == Device.iOS };
            pdfView.SetBinding(CustomWebView.UriProperty, "PdfFilePath");
            Grid.SetRow(pdfView, 3);
            pdfView.SetBinding(WebView.SourceProperty, "PdfFilePath");
            var tapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "WebViewTapped");
            pdfView.GestureRecognizers.Add(tapGestureRecognizer);
            rootGrid.Children.Add(pdfView);

            // Feedback area
            var feedbackLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(feedbackLayout, 4);
            var feedbackDisabledTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("FeedbackEnabled"),
                Value = false
            };
            feedbackDisabledTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("FentavanMediumLightGreyColor") });
            feedbackLayout.Triggers.Add(feedbackDisabledTrigger);

            var questionLabel = new Label
            {
                Margin = new Thickness(10, 8, 10, 8),
                Text = Localize("Solution_DoesSolutionSolveYourIssue"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            feedbackLayout.Children.Add(questionLabel);

            var feedbackButtons = new OnIdiom<StackLayout>
            {
                Phone = CreateFeedbackButtons("ButtonStyleSmall"),
                Tablet = CreateFeedbackButtons("ButtonStyle")
            };
            feedbackLayout.Children.Add((StackLayout)feedbackButtons);
            rootGrid.Children.Add(feedbackLayout);

            Content = rootGrid;
        }

        /// <summary>
        /// Builds an icon and a formatted value side by side in a padded column that centers and
        /// expands, so the two figures share the header width.
        /// </summary>
        private static StackLayout CreateKeyFigure(string icon, string valuePath, string stringFormat)
        {
            var image = new PaintableImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                Scale = 1
            };
            image.SetValue(PaintableImage.SourceProperty, icon);
            image.SetValue(PaintableImage.ForegroundProperty, Color.White);

            var valueLabel = new Label
            {
                Style = (Style)FindResource("KeyLabelStyle"),
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            // With stringFormat "{0} Min.", a Duration of 15 shows "15 Min.".
            valueLabel.SetBinding(Label.TextProperty, new Binding(valuePath, stringFormat: stringFormat));

            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            row.Children.Add(image);
            row.Children.Add(valueLabel);

            var figure = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            figure.Children.Add(row);
            return figure;
        }

        /// <summary>
        /// Called once for phone and once for tablet, so two button rows are built even though
        /// OnIdiom keeps only one.
        /// </summary>
        private static StackLayout CreateFeedbackButtons(string styleKey)
        {
            var buttons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 10, 10, 20)
            };
            // Binding IsEnabled here disables both buttons together when FeedbackEnabled is false.
            buttons.SetBinding(VisualElement.IsEnabledProperty, "FeedbackEnabled");

            var yesButton = CreateFeedbackButton(styleKey, "Yes", "SolutionHelpfulCommand");
            yesButton.BackgroundColor = (Color)FindResource("FentavanLightBlueColor");
            yesButton.TextColor = Color.White;
            buttons.Children.Add(yesButton);

            buttons.Children.Add(CreateFeedbackButton(styleKey, "No", "SolutionNotHelpfulCommand"));
            return buttons;
        }

        private static Button CreateFeedbackButton(string styleKey, string textKey, string commandPath)
        {
            var button = new Button
            {
                Style = (Style)FindResource(styleKey),
                Text = Localize(textKey),
                VerticalOptions = LayoutOptions.Center
            };
            button.SetBinding(Button.CommandProperty, commandPath);

            // This trigger only recolors the button; disabling comes from the parent row's
            // IsEnabled binding.
            var disabledTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("FeedbackEnabled"),
                Value = false
            };
            disabledTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("FentavanDarkGreyColor") });
            disabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = FindResource("FentavanMediumLightGreyColor") });
            disabledTrigger.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = FindResource("FentavanLightGreyColor") });
            button.Triggers.Add(disabledTrigger);
            return button;
        }

        /// <summary>
        /// Reads only the application-level dictionary, and callers cast the result to the type
        /// they expect.
        /// </summary>
        private static object FindResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static string Localize(string key)
        {
            // Resolves the key once at build time, so the assigned text does not change
            // afterwards.
            return (string)new StringResources { Text = key }.ProvideValue(null);
        }
    }
}
