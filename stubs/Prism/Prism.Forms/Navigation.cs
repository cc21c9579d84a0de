// Stand-in for Prism's navigation: "/X" makes page X the root; "X" selects the tab of the current
// TabbedPage that holds X, returns to the current tab's first page when X is the root page itself,
// else pushes X on the navigation stack of the navigating page (for the application, the current
// tab's). The new page's view model gets OnNavigatingTo/OnNavigatedTo.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Creates pages through the container and places them as root or on a navigation stack,
    /// calling the new page's view model before and after placing it. Unlike Prism, no view model
    /// ever gets OnNavigatedFrom, and going back calls no view model at all.
    /// </summary>
    public class NavigationParameters : Dictionary<string, object>
    {
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(NavigationParameters parameters);
        void OnNavigatedTo(NavigationParameters parameters);
        void OnNavigatingTo(NavigationParameters parameters);
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);
        Task NavigateAsync(string name, NavigationParameters parameters);
        Task<bool> GoBackAsync();
    }

    public class PageNavigationService : INavigationService
    {
        private readonly ContainerExtension _Container;
        private readonly Page _Page;

        public PageNavigationService(ContainerExtension container, Page page)
        {
            _Container = container;
            _Page = page;
        }

        public Task NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task NavigateAsync(string name, NavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            var application = Application.Current;
            if (name.StartsWith("/") || application.MainPage == null)
            {
                var root = Arrive(name.TrimStart('/'), parameters, page => application.MainPage = page);
                Arrived(root, parameters);
                return;
            }
            if (application.MainPage is TabbedPage tabs)
            {
                var tab = tabs.Children.FirstOrDefault(child => (child is NavigationPage n ? n.RootPage : child).GetType().Name == name);
                if (tab != null)
                {
                    tabs.CurrentPage = tab;
                    return;
                }
            }
            if (application.MainPage.GetType().Name == name)
            {
                if ((application.MainPage as TabbedPage)?.CurrentPage is NavigationPage current)
                    await current.PopToRootAsync();
                return;
            }
            var navigation = Stack();
            var pushed = Arrive(name, parameters, page => { });
            await navigation.PushAsync(pushed);
            Arrived(pushed, parameters);
        }

        public async Task<bool> GoBackAsync()
        {
            var navigation = Stack();
            if (navigation.NavigationStack.Count < 2)
                return false;
            await navigation.PopAsync();
            return true;
        }

        private INavigation Stack()
        {
            if (_Page?.Parent is NavigationPage)
                return _Page.Navigation;
            var main = Application.Current.MainPage;
            return ((main as TabbedPage)?.CurrentPage ?? main).Navigation;
        }

        private Page Arrive(string name, NavigationParameters parameters, System.Action<Page> place)
        {
            var page = _Container.CreatePage(name);
            (page.BindingContext as INavigationAware)?.OnNavigatingTo(parameters);
            place(page);
            return page;
        }

        private static void Arrived(Page page, NavigationParameters parameters)
        {
            (page.BindingContext as INavigationAware)?.OnNavigatedTo(parameters);
        }
    }
}
