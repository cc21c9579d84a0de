/*
 * Builds the events list page entirely in code: a grouped, pull-to-refresh ListView bound to the
 * view model, with header, footer and item templates supplied through small loader classes. Each
 * loader's LoadDataTemplate asks the page for a fresh DataTemplate and returns its content, so the
 * views are built whenever the list requests one.
 */
using System;
using Renravan.FastSupport.Apps.Common.Converters;
using Renravan.FastSupport.Apps.Common.Properties;
using Prism.Behaviors;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Renravan.FastSupport.Apps.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage : ContentPage
    {
        private ContentPage Eventspage;

        public EventsPage()
        {
            // Calls the code-built InitializeComponent below; it registers the "ConvertoVisible"
            // resource that the item template later looks up.
            InitializeComponent();
        }

        public void OnDelete(object sender, EventArgs e)
        {
            // The cast assumes this handler is only attached to MenuItem senders; any other sender
            // throws InvalidCastException.
            var menuItem = (MenuItem)sender;
            DisplayAlert("Delete", menuItem.CommandParameter.ToString(), "OK");
        }

        /// <summary>
        /// Builds the whole page in code; every binding below resolves against the view model that
        /// Prism autowiring sets as the binding context.
        /// </summary>
        private void InitializeComponent()
        {
            Eventspage = this;
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);

            Title = (string)new StringResources { Text = "TabBar_Events" }.ProvideValue(null);
            SetBinding(IsEnabledProperty, new Binding("IsBusyForView"));

            var titleLabel = new Label
            {
                Text = (string)new StringResources { Text = "TabBar_Events" }.ProvideValue(null),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            NavigationPage.SetTitleView(this, titleLabel);

            Resources.Add("ConvertoVisible", new EventStackToVisibleConverter());

            var eventsList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                IsPullToRefreshEnabled = true,
                SelectionMode = ListViewSelectionMode.Single,
                SeparatorVisibility = SeparatorVisibility.None
            };
            eventsList.SetBinding(ListView.ItemsSourceProperty, new Binding("EventsGrouped"));
            eventsList.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            eventsList.SetBinding(ListView.RefreshCommandProperty, new Binding("RefreshDataCommand"));
            eventsList.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedItem"));

            var tappedBehavior = new EventToCommandBehavior
            {
                EventName = "ItemTapped",
                EventArgsParameterPath = "Item"
            };
            tappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("EventTappedCommand"));
            eventsList.Behaviors.Add(tappedBehavior);

            var groupHeaderTemplate = new DataTemplate();
            var groupHeaderLoader = new GroupHeaderTemplateLoader
            {
                parentValues = new object[] { groupHeaderTemplate, eventsList, this },
                root = this
            };
            ((IDataTemplate)groupHeaderTemplate).LoadTemplate = groupHeaderLoader.LoadDataTemplate;
            eventsList.GroupHeaderTemplate = groupHeaderTemplate;

            var footerTemplate = new DataTemplate();
            var footerLoader = new FooterTemplateLoader
            {
                parentValues = new object[] { footerTemplate, eventsList, this },
                root = this
            };
            ((IDataTemplate)footerTemplate).LoadTemplate = footerLoader.LoadDataTemplate;
            eventsList.FooterTemplate = footerTemplate;

            var itemTemplate = new DataTemplate();
            var itemLoader = new ItemTemplateLoader
            {
                parentValues = new object[] { itemTemplate, eventsList, this },
                root = this
            };
            ((IDataTemplate)itemTemplate).LoadTemplate = itemLoader.LoadDataTemplate;
            eventsList.ItemTemplate = itemTemplate;

            Content = eventsList;
        }

        private sealed partial class GroupHeaderTemplateLoader
        {
            /// <summary>
            /// Holds the template, the list and the page, in that order.
            /// </summary>
            internal object[] parentValues;
            internal EventsPage root;

            /// <summary>
            /// Header content comes from the page's group header builder, whose label text is set
            /// only by its triggers.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateGroupHeaderTemplate().CreateContent();
        }

        private sealed class FooterTemplateLoader
        {
            internal object[] parentValues;
            internal EventsPage root;

            /// <summary>
            /// The footer is an empty BoxView.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateEmptyBoxTemplate().CreateContent();
        }

        private sealed class ItemTemplateLoader
        {
            internal object[] parentValues;
            internal EventsPage root;

            /// <summary>
            /// Row content comes from the page's item template builder.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateItemTemplate().CreateContent();
        }
    }
}
