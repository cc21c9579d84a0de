/*
 * Builds the item template for EventsPage's cell list. Each event the cell is bound to becomes a
 * ViewCell with a colored state strip, a title row, three figures with icons and a Close action in
 * the cell's context menu. CreateItemTemplate returns a DataTemplate whose factory lambda runs
 * once for every cell the list creates, so each cell gets its own views, bindings and triggers.
 * Most visual pieces are built twice, once for phones and once for tablets, and OnIdiom casts keep
 * only the one for the current device. Text bindings resolve against the cell's item, except the
 * Close command, which comes from the page's own BindingContext.
 */
using Renravan.FastSupport.Apps.Common.ViewModels;
using Renravan.FastSupport.Apps.Common.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renravan.FastSupport.Apps.Common.Controls;
using Renravan.FastSupport.Apps.Common.Converters;

namespace Renravan.FastSupport.Apps.Common.Views
{
    public partial class EventsPage : ContentPage
    {
        /// <summary>
        /// Returns a template rather than a cell, so the list can call the factory whenever it
        /// needs a new cell. Cells share nothing except the application resources and this page.
        /// </summary>
        private DataTemplate CreateItemTemplate() {
            return new DataTemplate(() => {
                // This outer grid has no row or column definitions, so its three children share
                // one cell and overlap. The state strip sits on the start edge and the divider at
                // the bottom. The content grid is added last, so it is drawn above the other two.
                var rowLayout = new Grid {
                    RowSpacing = 0
                };

                // A 7-unit-wide strip whose color shows whether the event is closed. It starts
                // transparent, and only the triggers below give it a color.
                var stateImage = new BoxView() {
                    HorizontalOptions = LayoutOptions.Start,
                    Color = Color.Transparent,
                    WidthRequest = 7
                };
                // Each of the two triggers matches one value of IsClosed. If the bound value
                // matches neither, for instance before the cell has a binding context, no setter
                // applies and the strip stays transparent.
                stateImage.Triggers.Add(new DataTrigger(typeof(BoxView)) {
                    Binding = new Binding("IsClosed"),
                    Value = "False",

                    Setters = {
                        new Setter {
                            // The resource color is read once, when the cell is built, and stored
                            // in the setter. Replacing the resource later does not recolor
                            // existing cells.
                            Property = BoxView.ColorProperty,
                            Value = Application.Current.Resources["FentavanLightGreyColor"]
                        }
                    }
                });
                // Closed events turn the strip green, so open and closed rows look different.
                stateImage.Triggers.Add(new DataTrigger(typeof(BoxView)) {
                    Binding = new Binding("IsClosed"),
                    Value = "True",
                    Setters = {
                        new Setter {
                            Property = BoxView.ColorProperty,
                            Value = Application.Current.Resources["FentavanGreenColor"]
                        }
                    }
                });
                rowLayout.Children.Add(stateImage);
                // A 2-unit-high divider that EndAndExpand pins to the bottom of the shared cell,
                // separating this row from the next. The resource is cast to Color, so the cast
                // fails if it holds any other type.
                rowLayout.Children.Add(new BoxView() {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 2,
                    BackgroundColor = (Color) Application.Current.Resources["DarkBackgroundColor"]
                });

                // The content grid has three auto-height rows: title and count, figures with
                // icons, and date and captions.
                var grid = new Grid();
                grid.ColumnSpacing = 5;
                grid.RowSpacing = 0;
                // The left padding of 15 keeps the content clear of the 7-wide state strip lying
                // beneath it.
                grid.Padding = new Thickness(15, 0, 0, 0);

                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Columns 0, 2 and 4 are equal star columns for the figures, and columns 1 and 3
                // are one unit wide for the separators. For example, on a 361-unit-wide grid, 361
                // - 15 padding - 4*5 spacing - 2 fixed = 324, which leaves 108 units per figure
                // column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });



                // TITLE **********************************************************************************
                //**************************************************************************

                var titlePhone = new Label {
                    FontSize = 18,
                    Margin = new Thickness(5, 15, 0, 10)
                };
                // The title text is the item's rule description passed through
                // LocalizedTextToStringConverter. The phone and tablet labels differ only in font
                // size.
                titlePhone.SetBinding(Label.TextProperty, new Binding("EventItem.LcsRule.RuleDescription",
                    converter: (IValueConverter) Application.Current.Resources["LocalizedTextToStringConverter"]));

                var titleTablet = new Label {
                    FontSize = 22,
                    Margin = new Thickness(5, 15, 0, 10)
                };
                titleTablet.SetBinding(Label.TextProperty, new Binding("EventItem.LcsRule.RuleDescription",
                    converter: (IValueConverter) Application.Current.Resources["LocalizedTextToStringConverter"]));

                // The cast picks the phone or tablet label for the current device idiom, and the
                // other label is built but never added. Left 0 to right 3 spans columns 0 to 2 of
                // row 0, which leaves column 4 free for the count.
                grid.Children.Add((Label) new OnIdiom<Label> {
                    Phone = titlePhone,
                    Tablet = titleTablet
                }, 0, 3, 0, 1);

                var countLabelPhone = new Label {
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 0, 20, 10),
                    FontSize = 18
                };
                countLabelPhone.SetBinding(Label.TextProperty, new Binding("CountSameEvent"));

                // In the phone variant the multi-events icon sits above the count.
                var countPhone = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Children = {
                        new PaintableImage
                        {
                            Source = "MultiEvents",
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Scale = 1,
                            Foreground = Color.Black
                        },
                        countLabelPhone
                    }
                };
                // The whole count block is shown or hidden by passing CountSameEvent through the
                // ConvertoVisible converter.
                countPhone.SetBinding(VisualElement.IsVisibleProperty, new Binding("CountSameEvent",
                    converter: (IValueConverter) FindStaticResource("ConvertoVisible")));

                var countLabelTablet = new Label {
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(5, 15, 50, 10),
                    FontSize = 22
                };
                countLabelTablet.SetBinding(Label.TextProperty, new Binding("CountSameEvent"));

                // In the tablet variant the icon sits beside the count, and the block is pushed to
                // the end of its column.
                var countTablet = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Children = {
                        new PaintableImage
                        {
                            Source = "MultiEvents",
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Scale = 1,
                            Foreground = Color.Black
                        },
                        countLabelTablet
                    }
                };
                countTablet.SetBinding(VisualElement.IsVisibleProperty, new Binding("CountSameEvent",
                    converter: (IValueConverter) FindStaticResource("ConvertoVisible")));

                // The count block goes in column 4 of row 0, the slot the title span leaves free.
                grid.Children.Add((StackLayout) new OnIdiom<StackLayout> {
                    Phone = countPhone,
                    Tablet = countTablet
                }, 4, 0);



                // value**********************************************************
                //****************************************************************
                var clockPhone = new Label {
                    Style = (Style) Application.Current.Resources["KeyLabelStyle"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                clockPhone.SetBinding(Label.TextProperty, new Binding("ClockTime"));

                var clockTablet = new Label {
                    Style = (Style) Application.Current.Resources["KeyLabelStyle"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                clockTablet.SetBinding(Label.TextProperty, new Binding("ClockTime"));

                // On tablets the date sits under the clock time in the same block. On phones it
                // gets a label of its own further down.
                var dateTablet = new Label {
                    Style = (Style) Application.Current.Resources["StyleTableCell"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                dateTablet.SetBinding(Label.TextProperty, new Binding("Date"));

                // The first figure block goes in column 0, row 1. The outer StackLayout only adds
                // 5 units of padding around whichever idiom variant the cast picks.
                grid.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(5),
                    Children =
                    {
                        (StackLayout) new OnIdiom<StackLayout>
                        {
                            // The phone variant stacks the icon over the time. The tablet variant
                            // puts the icon beside a column holding both time and date.
                            Phone = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Children =
                                {
                                    new PaintableImage
                                    {
                                        Source= "Clock"  ,
                                        VerticalOptions=LayoutOptions.Center,
                                        HorizontalOptions=LayoutOptions.Center,
                                        HeightRequest=40,
                                        Scale=1,
                                        Foreground=Color.Black
                                    },
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Vertical,
                                        Children = { clockPhone }
                                    }
                                }
                            },
                            Tablet = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children =
                                {
                                    new PaintableImage
                                    {
                                        Source= "Clock"  ,
                                        VerticalOptions=LayoutOptions.Center,
                                        HorizontalOptions=LayoutOptions.Center,
                                        HeightRequest=40,
                                        Scale=1,
                                        Foreground=Color.Black
                                    },
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Vertical,
                                        Children = { clockTablet, dateTablet }
                                    }
                                }
                            }
                        }
                    }
                }, 0, 1);

                var datePhone = new Label {
                    Style = (Style) Application.Current.Resources["StyleTableCell"],
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Start
                };
                datePhone.SetBinding(Label.TextProperty, new Binding("Date"));
                // Row and column are set as attached properties because the Children.Add overload
                // used below takes no position. This places the phone date in row 2, column 0,
                // under the clock block.
                Grid.SetRow(datePhone, 2);
                Grid.SetColumn(datePhone, 0);

                // On tablets an empty Label is added instead. With no position set, it lands in
                // row 0, column 0 and shows no text.
                grid.Children.Add((Label) new OnIdiom<Label> {
                    Phone = datePhone,
                    Tablet = new Label()
                });

                var qualityPhone = new Label {
                    Style = (Style) Application.Current.Resources["KeyLabelStyle"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // The success-rate figure shares column 2 with its caption, which sits below it in
                // row 2.
                qualityPhone.SetBinding(Label.TextProperty, new Binding("BestSolutionSuccessrate"));

                var qualityTablet = new Label {
                    Style = (Style) Application.Current.Resources["KeyLabelStyle"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                qualityTablet.SetBinding(Label.TextProperty, new Binding("BestSolutionSuccessrate"));

                // The quality block has the same structure as the clock block: padding around an
                // idiom-picked stack, vertical on phones and horizontal on tablets. It goes in
                // column 2, row 1.
                grid.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(5),
                    Children =
                    {
                        (StackLayout) new OnIdiom<StackLayout>
                        {
                            Phone = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Children =
                                {
                                    new PaintableImage
                                    {
                                        Source= "ChartLine"  ,
                                        VerticalOptions=LayoutOptions.Center,
                                        HorizontalOptions=LayoutOptions.Center,
                                        HeightRequest=40,
                                        Scale=1,
                                        Foreground=Color.Black
                                    },
                                    qualityPhone
                                }
                            },
                            Tablet = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children =
                                {
                                    new PaintableImage
                                    {
                                        Source= "ChartLine"  ,
                                        VerticalOptions=LayoutOptions.Center,
                                        HorizontalOptions=LayoutOptions.Center,
                                        HeightRequest=40,
                                        Scale=1,
                                        Foreground=Color.Black
                                    },
                                    qualityTablet
                                }
                            }
                        }
                    }
                }, 2, 1);

                var durationPhone = new Label {
                    Style = (Style) Application.Current.Resources["KeyLabelStyle"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // The duration figure follows the same pattern, in column 4, with its caption
                // below it in row 2.
                durationPhone.SetBinding(Label.TextProperty, new Binding("BestSolutionDuration"));

                var durationTablet = new Label {
                    Style = (Style) Application.Current.Resources["KeyLabelStyle"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                durationTablet.SetBinding(Label.TextProperty, new Binding("BestSolutionDuration"));

                grid.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(5),
                    Children =
                    {
                        (StackLayout) new OnIdiom<StackLayout>
                        {
                            Phone = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Children =
                                {
                                    new PaintableImage
                                    {
                                        Source= "Timer"  ,
                                        VerticalOptions=LayoutOptions.Center,
                                        HorizontalOptions=LayoutOptions.Center,
                                        HeightRequest=40,
                                        Scale=1,
                                        Foreground=Color.Black
                                    },
                                    durationPhone
                                }
                            },
                            Tablet = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children =
                                {
                                    new PaintableImage
                                    {
                                        Source= "Timer"  ,
                                        VerticalOptions=LayoutOptions.Center,
                                        HorizontalOptions=LayoutOptions.Center,
                                        HeightRequest=40,
                                        Scale=1,
                                        Foreground=Color.Black
                                    },
                                    durationTablet
                                }
                            }
                        }
                    }
                }, 4, 1);

                // The captions are localized each time a cell is built, not once per template.
                // Their bottom margin of 15 gives row 2 space above the bottom divider.
                grid.Children.Add(new Label {
                    Style = (Style) Application.Current.Resources["StyleTableCell"],
                    Text = Localize("EventOverView_QualityDescription"),
                    Margin = new Thickness(0, 0, 0, 15),
                },2, 2);

                grid.Children.Add(new Label {
                    Style = (Style) Application.Current.Resources["StyleTableCell"],
                    Text = Localize("EventOverView_NecessaryTimeToFixDescription"),
                    Margin = new Thickness(0, 0, 0, 15),
                }, 4, 2);


                // Each separator fills its one-unit column (left 1 to right 2 here, and left 3 to
                // right 4 below). Each spans rows 1 and 2 (top 1 to bottom 3), so the title row
                // stays undivided.
                grid.Children.Add(new BoxView {
                    BackgroundColor = Color.LightGray,
                    WidthRequest = 1,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.End
                }, 1, 2, 1, 3);
                grid.Children.Add(new BoxView {
                    BackgroundColor = Color.LightGray,
                    WidthRequest = 1,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.End
                }, 3, 4, 1, 3);

                // The content grid is added after the strip and divider, so it is drawn above
                // them.
                rowLayout.Children.Add(grid);

                var viewCell = new ViewCell();
                // The cell's enabled state is the inverse of IsClosed: an open event's cell can be
                // tapped, a closed event's cell cannot.
                viewCell.SetBinding(Cell.IsEnabledProperty, new Binding("IsClosed", converter: new InvertBooleanConverter()));

                // Adds a Close entry to the cell's context menu, flagged as destructive so the
                // platform can present it that way.
                var closeAction = new MenuItem { Text = Localize("Close"), IsDestructive = true };
                // The command is read from the page's BindingContext, because the cell's own
                // context is the event item. With this page as the source, the binding follows the
                // page if its view model is replaced.
                closeAction.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteCommand", source: this));
                // The parameter is the item the cell is bound to, so DeleteCommand receives the
                // event to close.
                closeAction.SetBinding(MenuItem.CommandParameterProperty, new Binding("BindingContext", source: viewCell));
                viewCell.ContextActions.Add(closeAction);
                // The outer grid becomes the cell's view only after all its children, triggers and
                // bindings are attached.
                viewCell.View = rowLayout;
                return viewCell;
            });
        }

        /// <summary>
        /// Turns a resource key into text by creating a StringResources extension with that key and
        /// calling ProvideValue with no service provider. The direct cast throws if the result is a
        /// non-string object, and a null result is returned as null.
        /// </summary>
        private static string Localize(string key) {
            return (string) new StringResources { Text = key }.ProvideValue(null);
        }

    }

}
