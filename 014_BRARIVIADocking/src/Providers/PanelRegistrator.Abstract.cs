using Autofac;
using BRARIVIA.Docking.Builders;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// Panel registrator of either kind: a single-instance panel registers its views as single
    /// ones.
    /// </summary>
    internal abstract class PanelRegistrator<TViewModel, TRegistrator> : PanelRegistratorBase<TViewModel, TRegistrator>
        where TRegistrator : class
    {
        protected PanelRegistrator(ContainerBuilder builder, PanelConfig panelConfig) : base(builder, panelConfig)
        {
        }

        protected virtual bool IsSingle => false;

        protected override bool IsFirstCreation() => IsSingle;
    }
}
