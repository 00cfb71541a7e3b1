using Utils.Common.Logging;
using System;
using System.ComponentModel;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Attributes.Editors;

namespace BRARIVIA.Docking.ViewModels.Panels
{
    /// <summary>
    /// Provides a base view model that should be inherited from by all panels that want to use the <see cref="BRARIVIA.Attributes.Editors.LazyContentAttribute"/> settings.
    /// </summary>
    /// <typeparam name="TParameter"> The type of the paramater. </typeparam>
    public abstract class LazyContentPanelViewModelBase<TParameter> : LoggerSourceViewModelBase, IClosableViewModel, IParameterizedViewModel<TParameter>, ISupportInitialize
    {
        /// <summary>
        /// Holds the latest parameter and its source while the panel is not loaded, so the newest
        /// value can be replayed on first load.
        /// </summary>
        private TParameter _parameter;
        private ParameterSource _source;

        /// <summary>
        /// Gets whether or not the current panel is loaded.
        /// </summary>
        public bool IsLoaded
        {
            get { return GetProperty(() => IsLoaded); }
            private set { SetProperty(() => IsLoaded, value); }
        }

        /// <summary>
        /// Invoked whenever the paramater value has changed.
        /// </summary>
        /// <param name="source"> The souce in which the chance occurred from. </param>
        /// <param name="settings"> The new paramater value. </param>
        protected abstract void ParameterOnChanged(ParameterSource source, TParameter settings);

        /// <summary>
        /// Invoked whenever the parameter value is being requested.
        /// </summary>
        /// <param name="target"> The target going to be pushed to. </param>
        /// <returns> The current value for the parameter. </returns>
        protected abstract TParameter GetParameter(ParameterTargets target);

        /// <summary>
        /// Clones a parameter.
        /// </summary>
        /// <param name="parameter"> The parameter to be cloned. </param>
        /// <returns> A clonned paramater. </returns>
        protected virtual TParameter CloneParameter(TParameter parameter)
        {
            return parameter.CloneSettings();
        }

        /// <summary>
        /// Invoked whenever the view needs to unload. Clean up memory for this view.
        /// </summary>
        protected virtual void OnUnload()
        {
        }

        /// <summary>
        /// Invoked whenever the view is being closed. Clean up references to objects.
        /// </summary>
        /// <param name="reason"> The reason why the view is being closed. </param>
        protected virtual void OnClose(CloseReason reason)
        {
        }

        /// <summary>
        /// Invoked whenever a view is closing.
        /// </summary>
        /// <param name="reason"> The reason why the view is closing. </param>
        /// <returns> A response on how to handle the view closing. </returns>
        protected virtual ClosingResponse RequestClose(CloseReason reason)
        {
            return new ClosingResponse();
        }

        /// <summary>
        /// Invoked whenever the panel is being loaded.
        /// </summary>
        /// <remarks>
        /// This is similar to the loaded event on the view, except that it will not fire until the panel is visible to the user.
        /// </remarks>
        protected virtual void OnPostInitializePanel()
        {
        }

        /// <summary>
        /// Invoked whenever the panel is being loaded.
        /// </summary>
        /// <remarks>
        /// This is similar to the loaded event on the view, except that it will not fire until the panel is visible to the user.
        /// Any logic to be placed here is expected to be rather quick, as it will delay the event for <see cref="OnPostInitializePanel"/>.
        /// </remarks>
        protected virtual void OnInitializePanel()
        {
        }

        ClosingResponse IClosableViewModel.RequestClose(CloseReason c)
        {
            return RequestClose(c);
        }

        void IClosableViewModel.OnClose(CloseReason c)
        {
            OnClose(c);

            // OnClose always runs, but OnUnload runs only for a panel that was loaded, so a panel
            // never shown is not unloaded.
            if (IsLoaded)
                OnUnload();

            // Clearing the flag lets a later Initialize load the panel again instead of returning
            // early.
            IsLoaded = false;
        }

        void IParameterizedViewModel<TParameter>.ParameterOnChanged(ParameterSource c, TParameter e)
        {
            // The value is stored even when loaded, so an unload and later reload replays the most
            // recent value rather than an older one.
            _parameter = e;
            _source = c;

            if (!IsLoaded)
                return;

            ParameterOnChanged(c, e); //If the panel is loaded, continue to pass event info. Otherwise, wait until the panel is loaded to pass this event.
        }

        TParameter IParameterizedViewModel<TParameter>.GetParameter(ParameterTargets c)
        {
            // Before loading, the derived class is not asked; the held value is returned instead,
            // which is the default value if no change has arrived yet.
            var parameter = IsLoaded ? GetParameter(c) : _parameter;

            // The clone and backing-model targets receive a copy, so neither a cloned panel nor
            // the backing model shares the live instance with this panel.
            if (c == ParameterTargets.Clone || c == ParameterTargets.BackingModel)
                return CloneParameter(parameter);

            return parameter;
        }

        void ISupportInitialize.Initialize()
        {
            // Repeated calls do nothing while the panel stays loaded, so the hooks run once per
            // load.
            if (IsLoaded)
                return;

            try
            {
                // The flag is set before the hooks so the replayed change below passes the loaded
                // check and reaches the derived class.
                IsLoaded = true;

                OnInitializePanel();

                var binding = this as IParameterizedViewModel<TParameter>;
                // Replays the held change through the interface method, which stores it again and
                // then forwards it; with no change yet this passes the default source and value.
                binding?.ParameterOnChanged(_source, _parameter);

                OnPostInitializePanel();
            }
            catch (Exception e)
            {
                // Any failure in the hooks is logged and swallowed, leaving IsLoaded true, so a
                // later Initialize does not retry.
                this.LogError(e);
            }
        }
    }
}
