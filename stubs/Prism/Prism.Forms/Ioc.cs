// Stand-in for Prism's container abstraction: registrations hand on to
// Microsoft.Extensions.DependencyInjection; a type that is not registered is built with the
// constructor whose arguments can all be resolved and that has the most of them.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>
    /// Builds the service provider on the first resolve and reuses it. Unlike the DryIoc container
    /// behind Prism, a registration added after that resolve is never seen.
    /// </summary>
    public interface IContainerProvider
    {
        T Resolve<T>();
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<T>();
        void RegisterInstance<T>(T instance);
        void RegisterForNavigation<TView>() where TView : Page;
    }

    public class ContainerExtension : IContainerProvider, IContainerRegistry
    {
        private readonly ServiceCollection _Services = new ServiceCollection();
        private readonly Dictionary<string, Type> _Pages = new Dictionary<string, Type>();
        private IServiceProvider _Provider;

        public ContainerExtension()
        {
            _Services.AddTransient<INavigationService>(p => new PageNavigationService(this, null));
        }

        public void Register<TFrom, TTo>() where TTo : TFrom => _Services.AddTransient(typeof(TFrom), typeof(TTo));

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => _Services.AddSingleton(typeof(TFrom), typeof(TTo));

        public void RegisterSingleton<T>() => _Services.AddSingleton(typeof(T));

        public void RegisterInstance<T>(T instance) => _Services.AddSingleton(typeof(T), instance);

        public void RegisterForNavigation<TView>() where TView : Page => _Pages[typeof(TView).Name] = typeof(TView);

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type) => Resolve(type, null);

        /// <summary>
        /// Builds the page registered for navigation under the given name.
        /// </summary>
        public Page CreatePage(string name)
        {
            if (!_Pages.TryGetValue(name, out var type))
                throw new InvalidOperationException($"No page is registered for navigation as {name}.");
            // The page is made from its parameterless constructor, not by the container, unlike
            // Prism, which resolves pages registered for navigation from its container.
            return (Page)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Resolves a type; a view model gets the navigation service of its own page.
        /// </summary>
        public object Resolve(Type type, Page page)
        {
            if (type == typeof(INavigationService) && page != null)
                return new PageNavigationService(this, page);
            _Provider = _Provider ?? _Services.BuildServiceProvider();
            var registered = _Provider.GetService(type);
            if (registered != null || type.IsInterface || type.IsAbstract)
                return registered ?? throw new InvalidOperationException($"{type.Name} is not registered.");
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                try
                {
                    var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, page)).ToArray();
                    return constructor.Invoke(arguments);
                }
                catch (InvalidOperationException)
                {
                }
            }
            throw new InvalidOperationException($"{type.Name} has no constructor whose arguments can be resolved.");
        }
    }
}
