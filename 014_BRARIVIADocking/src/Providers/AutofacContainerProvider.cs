using Autofac;
using System;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// Провайдер контейнера Autofac
    /// </summary>
    public class AutofacContainerProvider
    {
        private readonly Func<IContainer> getContainer;

        /// <summary>
        /// Конструктор - создаёт экземпляр типа <see cref="AutofacContainerProvider"/>
        /// </summary>
        /// <param name="getContainer">Поставщик, возвращающий экземпляр типа <see cref="IContainer"/></param>
        public AutofacContainerProvider(Func<IContainer> getContainer)
        {
            // A null factory is rejected here, so the conditional call below always invokes it.
            if(getContainer == null)
            {
                throw new ArgumentNullException(nameof(getContainer));
            }

            this.getContainer = getContainer;
        }
        /// <summary>
        /// Возвращает действующий экземпляр контейнера
        /// </summary>
        /// <returns>Экземпляр типа <see cref="IContainer"/></returns>
        public IContainer GetContainer()
        {
            // The factory runs on every call, so callers get whatever container is current at that
            // moment.
            return this.getContainer?.Invoke();
        }
    }
}
