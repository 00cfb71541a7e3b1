using Autofac;
using DevExpress.Mvvm.UI;
using System;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// Поставщик представлений Autofac
    /// </summary>
    public class AutofacViewLocator : IViewLocator
    {
        /// <summary>
        /// A factory is stored instead of a container so that each lookup uses the container
        /// current at call time.
        /// </summary>
        private readonly Func<IContainer> container;

        ///<summary>
        /// Базовый конструктор.
        ///</summary>
        ///<param name="container">Поставщик контейнеров IoC</param>
        public AutofacViewLocator(Func<IContainer> container)
        {
            if(container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }
            this.container = container;
        }
        ///<summary>
        /// Возвращает представление по имени
        ///</summary>
        ///<param name="name">Имя представления</param>
        ///<returns>Представление</returns>
        public object ResolveView(string name)
        {
            // Views are registered by name as ViewInfo. The view itself is then resolved by its
            // type, so the type must be registered in the container too.
            ViewInfo viewInfo = this.container().ResolveNamed<ViewInfo>(name);
            // The factory is called a second time here, so both calls should return the same
            // container.
            return this.container().Resolve(viewInfo.ViewType);
        }

        ///<summary>
        /// Возвращает тип представления по имени
        ///</summary>
        ///<param name="name">Имя представления</param>
        ///<returns>Тип представления</returns>
        public Type ResolveViewType(string name)
        {
            // The same named ViewInfo lookup as in ResolveView, but the view type is returned
            // without creating a view.
            ViewInfo viewInfo = this.container().ResolveNamed<ViewInfo>(name);
            return viewInfo?.ViewType;
        }

        ///<summary>
        /// Возвращает имя представления по типу
        ///</summary>
        ///<param name="type">Тип представления</param>
        ///<returns>Имя представления</returns>
        public string GetViewTypeName(Type type)
        {
            // This is the reverse lookup, keyed by the view type instead of by name.
            ViewInfo viewInfo = container().ResolveKeyed<ViewInfo>(type);
            return viewInfo?.Name;
        }
    }
}
