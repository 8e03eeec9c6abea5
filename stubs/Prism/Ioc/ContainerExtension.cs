// Stand-in for Prism.Ioc and the container a Prism host brings (Unity/DryIoc): registrations by type and name, constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type, string name = null);
    }

    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>(string name = null) where TTo : TFrom;

        void RegisterInstance<TInterface>(TInterface instance);

        /// <summary>Registers the view as object under the name (default: its type name).</summary>
        void RegisterForNavigation<TView>(string name = null);

        /// <summary>Registers the view as object and its view model as IDialogAware under the name (default: the view's type name).</summary>
        void RegisterDialog<TView, TViewModel>(string name = null);

        void RegisterDialogWindow<TWindow>() where TWindow : IDialogWindow;
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider container, string name = null) => (T)container.Resolve(typeof(T), name);
    }

    /// <summary>
    /// Resolves a (type, name) pair to its registered instance, or to a new instance of the type
    /// registered for it. An unregistered concrete class asked for without a name is built as
    /// well. Constructors take the one with the most parameters that can all be resolved.
    /// </summary>
    public class ContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly Dictionary<(Type, string), Func<object>> _registrations = new Dictionary<(Type, string), Func<object>>();

        public void Register<TFrom, TTo>(string name = null) where TTo : TFrom => Map(typeof(TFrom), typeof(TTo), name);

        public void RegisterInstance<TInterface>(TInterface instance) => _registrations[(typeof(TInterface), null)] = () => instance;

        public void RegisterForNavigation<TView>(string name = null) => Map(typeof(object), typeof(TView), name ?? typeof(TView).Name);

        public void RegisterDialog<TView, TViewModel>(string name = null)
        {
            name = name ?? typeof(TView).Name;
            Map(typeof(object), typeof(TView), name);
            Map(typeof(IDialogAware), typeof(TViewModel), name);
        }

        public void RegisterDialogWindow<TWindow>() where TWindow : IDialogWindow => Map(typeof(IDialogWindow), typeof(TWindow), null);

        public object Resolve(Type type, string name = null)
        {
            if (_registrations.TryGetValue((type, name), out var create))
            {
                return create();
            }

            if (name == null && IsBuildable(type))
            {
                return Create(type);
            }

            throw new InvalidOperationException($"Nothing is registered for {type} named '{name}'.");
        }

        private void Map(Type from, Type to, string name) => _registrations[(from, name)] = () => Create(to);

        private object Create(Type type)
        {
            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
            var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType))) ?? constructors.First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        private bool CanResolve(Type type) => _registrations.ContainsKey((type, null)) || IsBuildable(type);

        private static bool IsBuildable(Type type) =>
            type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructors().Length > 0;
    }
}
