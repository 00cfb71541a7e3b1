using Autofac;
using System;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// Обозначение зоны разрешения Autofac
    /// </summary>
    public class AutofacResolveScope : IResolveScope
    {
        private readonly ILifetimeScope lifetimeScope;

        ///<summary>
        /// Базовый конструктор
        ///</summary>
        public AutofacResolveScope(ILifetimeScope lifetimeScope)
        {
            // A null scope is rejected, so Dispose can always reach a scope.
            if(lifetimeScope is null)
            {
                throw new ArgumentNullException(nameof(lifetimeScope));
            }

            this.lifetimeScope = lifetimeScope;
        }

        ///<summary>
        /// Зона версий IoC.
        /// </summary>
        public ILifetimeScope LifetimeScope => this.lifetimeScope;

        ///<summary>
        /// Освобождает занятые ресурсы зоны разрешения.
        ///</summary>
        public void Dispose()
        {
            // Disposing this object disposes the wrapped scope, which also releases the instances
            // it resolved.
            this.LifetimeScope.Dispose();
        }
    }
}
