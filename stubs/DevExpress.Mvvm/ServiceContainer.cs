// Stand-in for DevExpress.Mvvm.ServiceContainer and IServiceContainer (DevExpress MVVM framework):
// services kept by key and looked up by type, in this container and then in the parent view model's.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    public enum ServiceSearchMode
    {
        PreferLocal,
        LocalOnly,
        PreferParents,
    }

    public interface IServiceContainer
    {
        void Clear();
        void RegisterService(object service, bool yieldToParent = false);
        void RegisterService(string key, object service, bool yieldToParent = false);
        void UnregisterService(object service);
        T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class;
        T GetService<T>(string key, ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class;
        object GetService(Type type, string key = null, ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal);
    }

    public class ServiceContainer : IServiceContainer
    {
        private sealed class Entry
        {
            public string Key;
            public object Service;
            public bool YieldToParent;
        }

        private static IServiceContainer defaultContainer = new ServiceContainer(null);
        private readonly object owner;
        private readonly List<Entry> entries = new List<Entry>();

        public ServiceContainer(object owner)
        {
            this.owner = owner;
        }

        public static IServiceContainer Default
        {
            get => defaultContainer;
            set => defaultContainer = value ?? new ServiceContainer(null);
        }

        private IServiceContainer ParentContainer
        {
            get
            {
                object parent = (owner as ISupportParentViewModel)?.ParentViewModel;
                if (parent == null || ReferenceEquals(parent, owner))
                    return ReferenceEquals(this, defaultContainer) ? null : defaultContainer;
                return (parent as ISupportServices)?.ServiceContainer;
            }
        }

        public void Clear()
        {
            entries.Clear();
        }

        public void RegisterService(object service, bool yieldToParent = false)
        {
            RegisterService(null, service, yieldToParent);
        }

        public void RegisterService(string key, object service, bool yieldToParent = false)
        {
            if (service == null)
                throw new ArgumentNullException(nameof(service));
            entries.RemoveAll(e => ReferenceEquals(e.Service, service) || (key != null && e.Key == key));
            entries.Add(new Entry { Key = key, Service = service, YieldToParent = yieldToParent });
        }

        public void UnregisterService(object service)
        {
            entries.RemoveAll(e => ReferenceEquals(e.Service, service));
        }

        public T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            return (T)GetService(typeof(T), null, searchMode);
        }

        public T GetService<T>(string key, ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            return (T)GetService(typeof(T), key, searchMode);
        }

        public object GetService(Type type, string key = null, ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal)
        {
            Entry local = entries.LastOrDefault(e => type.IsInstanceOfType(e.Service) && (key == null || e.Key == key));
            if (searchMode == ServiceSearchMode.LocalOnly)
                return local?.Service;
            bool parentFirst = searchMode == ServiceSearchMode.PreferParents || (local != null && local.YieldToParent);
            if (local != null && !parentFirst)
                return local.Service;
            object fromParent = ParentContainer?.GetService(type, key, searchMode);
            return fromParent ?? local?.Service;
        }
    }
}
