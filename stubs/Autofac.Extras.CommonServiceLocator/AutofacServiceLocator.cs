// Stand-in for Autofac.Extras.CommonServiceLocator's adapter: the common service locator answered
// from an Autofac component context (the platform sets it as ServiceLocator's provider).
namespace Autofac.Extras.CommonServiceLocator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autofac;
    using global::CommonServiceLocator;

    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext container;

        public AutofacServiceLocator(IComponentContext container)
        {
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? this.container.Resolve(serviceType) : this.container.ResolveNamed(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            var enumerableType = typeof(IEnumerable<>).MakeGenericType(serviceType);
            return ((IEnumerable<object>)this.container.Resolve(enumerableType)).ToArray();
        }
    }
}
