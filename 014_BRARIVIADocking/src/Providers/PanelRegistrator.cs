/*
 * Fluent registrators for a panel whose view model is T1. They record settings into a PanelConfig
 * and register related types in an Autofac ContainerBuilder. Each setter returns the registrator
 * itself so calls chain. The single variant reports IsSingle as true and registers the content
 * view. The plain variant adds attach-menu registration and flags for the clone and attach/detach
 * commands. Both keep their own references to the builder and config that they also pass to the
 * base.
 */
using Autofac;
using Autofac.Builder;
using DevExpress.Mvvm.Native;
using BRARIVIA.Docking.Extensions;
using System;
using System.Windows;

namespace BRARIVIA.Docking.Providers
{

    internal sealed class SinglePanelRegistrator<T1> : PanelRegistrator<T1, ISinglePanelRegistrator<T1>>, ISinglePanelRegistrator<T1>
    {
        private readonly ContainerBuilder _containerBuilder;
        private readonly PanelConfig _panelConfig;

        public SinglePanelRegistrator(ContainerBuilder builder, PanelConfig panelConfig) : base(builder, panelConfig)
        {
            _containerBuilder = builder;
            _panelConfig = panelConfig;
        }

        protected override bool IsSingle => true;

        /// <summary>
        /// This behaves like ContentView&lt;TView&gt;(true), registering the view as unique. Each
        /// call overwrites ViewType, so the last content view chosen is the one the config keeps.
        /// </summary>
        public override ISinglePanelRegistrator<T1> ContentView<TView>()
        {
            _panelConfig.ViewType = typeof(TView);
            _containerBuilder.RegisterView<TView>(true, false);

            return this;
        }

        public ISinglePanelRegistrator<T1> DefaultVisible(bool visible)
        {
            _panelConfig.DefaultVisible = visible;

            return this;
        }

        /// <summary>
        /// The unique flag is passed straight to RegisterView. The second argument is fixed at
        /// false in both overloads.
        /// </summary>
        public ISinglePanelRegistrator<T1> ContentView<TView>(bool unique) where TView : DependencyObject
        {
            _panelConfig.ViewType = typeof(TView);
            _containerBuilder.RegisterView<TView>(unique, false);

            return this;
        }
    }

    internal sealed class PanelRegistrator<T1> : PanelRegistrator<T1, IPanelRegistrator<T1>>, IPanelRegistrator<T1>
    {
        private readonly ContainerBuilder _containerBuilder;
        private readonly PanelConfig _panelConfig;

        public PanelRegistrator(ContainerBuilder builder, PanelConfig panelConfig) : base(builder, panelConfig)
        {
            _containerBuilder = builder ?? throw new ArgumentNullException(nameof(builder));
            _panelConfig = panelConfig ?? throw new ArgumentNullException(nameof(panelConfig));
        }

        public IPanelRegistrator<T1> UseInAttachMenu(Func<string> titleGetter)
        {
            // The config is registered under the name "<T1 name>AttachMenuConfig"; for example, a
            // view model named FooViewModel gives "FooViewModelAttachMenuConfig". titleGetter is
            // stored unevaluated, so the title is produced whenever it is called. If this is
            // called twice, Autofac treats the later registration as the default for that name.
            _containerBuilder.RegisterInstance(new AttachMenuConfig { ViewModelType = typeof(T1), TitleGetter = titleGetter })
                  .Named<AttachMenuConfig>($"{typeof(T1).Name}AttachMenuConfig")
                  .SingleInstance();

            return this;
        }

        public IPanelRegistrator<T1> SetCloneVisible(bool visible)
        {
            _panelConfig.IsCloneVisible = visible;
            return this;
        }

        public IPanelRegistrator<T1> SetAttachDetachVisible(bool visible)
        {
            _panelConfig.IsAttachDetachVisible = visible;
            return this;
        }
    }
}
