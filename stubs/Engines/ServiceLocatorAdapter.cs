// Stand-in for the Prism host's CommonServiceLocator adapter: answers the service locator from the container.
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Prism.Ioc;

namespace Engines
{
    public class ServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IContainerProvider _container;

        public ServiceLocatorAdapter(IContainerProvider container)
        {
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key) => _container.Resolve(serviceType, key);

        // The container cannot list registrations.
        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
    }
}
