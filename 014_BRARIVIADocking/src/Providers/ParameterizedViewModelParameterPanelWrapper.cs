/*
 * Supplies and updates the TParameter of a panel whose data context is an
 * IParameterizedViewModel<TParameter>. Values come from a template provider keyed by the panel
 * config's store name and extension, from a default factory, from a ready instance, or from an
 * object-initializer expression. The initializer's member assignments are compiled into an Action
 * and applied to a freshly loaded default. CreateFirstParameter gets the first value, falls back
 * to a warning box plus the default factory on a null result or an exception, then lets
 * EditFirstParameter veto it. ChangeParameter converts incoming values and forwards them with
 * their source to the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.Providers
{
    public class ParameterizedViewModelParameterPanelWrapper<TParameter> : IParameterPanelWrapper
        where TParameter : class
    {
        #region Fields
        private readonly IPanelViewModel _panel;
        private readonly PanelConfig _config;
        /// <summary>
        /// Fallback producer passed to the template provider for when no template loads, and used
        /// directly by OpenParameterFileVery; when it is null, neither path has a fallback.
        /// </summary>
        private Func<TParameter> _defaultParameterFactory;
        /// <summary>
        /// Optional hook run on the first parameter; returning false makes CreateFirstParameter
        /// fail.
        /// </summary>
        private Func<IShowPanelConfig, TParameter, bool> _editFirstParameter;
        #endregion
        #region Constructors
        public ParameterizedViewModelParameterPanelWrapper(IPanelViewModel panel, PanelConfig config)
        {
            if (panel == null)
                throw new ArgumentNullException(nameof(panel));
            if (config == null)
                throw new ArgumentNullException(nameof(config));
            this._panel = panel;
            this._config = config;
        }
        #endregion
        public Func<IShowPanelConfig, TParameter, bool> EditFirstParameter { get => _editFirstParameter; set => this._editFirstParameter = value; }
        /// <summary>
        /// Returns this so the call can be chained onto construction.
        /// </summary>
        public ParameterizedViewModelParameterPanelWrapper<TParameter> SetDefaultParameterFactory(Func<TParameter> factory)
        {
            this._defaultParameterFactory = factory;
            return this;
        }
        #region Private Method
        /// <summary>
        /// Turns one initializer entry such as X = 5 into param.X = 5; the right-hand expression is
        /// evaluated only when the compiled lambda runs.
        /// </summary>
        private Expression Bind(Expression param, MemberAssignment assignment)
        {
            var memberExpression = Expression.MakeMemberAccess(param, assignment.Member);
            return Expression.Assign(memberExpression, assignment.Expression);
        }
        /// <summary>
        /// Flattens nested initializers: new P { Inner = { A = 1 } } yields param.Inner.A = 1,
        /// which writes into the existing Inner object instead of replacing it. List bindings
        /// produce nothing.
        /// </summary>
        private IEnumerable<Expression> Bind(Expression param, IEnumerable<MemberBinding> bindings)
        {
            foreach (var binding in bindings)
            {
                if (binding is MemberAssignment assignment)
                    yield return Bind(param, assignment);
                else if (binding is MemberMemberBinding binding2)
                    foreach (var item in Bind(Expression.MakeMemberAccess(param, binding2.Member), binding2.Bindings))
                    {
                        yield return item;
                    }
            }
        }
        /// <summary>
        /// A body that is not an object initializer compiles to a no-op, so a plain constructor
        /// call leaves the target unchanged; otherwise the assignments run in binding order.
        /// </summary>
        private Action<TParameter> CreateParameterFactory(Expression expression)
        {
            MemberInitExpression memberInitExpression = null;
            var initParameterExpression = Expression.Parameter(typeof(TParameter), "defaultParameter");
            if ((memberInitExpression = expression as MemberInitExpression) == null)
                expression = Expression.Empty();
            else
                expression = Expression.Block(Bind(initParameterExpression, memberInitExpression.Bindings));
            return Expression.Lambda<Action<TParameter>>(expression, initParameterExpression).Compile();
        }
        private TParameter InitParameterFactory(Expression initParameterFactory)
        {
            // The provider is tried first; it is itself given the default factory as its fallback.
            TParameter defaultParameter = (TParameter)(CreateDefaultParameter() ?? _defaultParameterFactory?.Invoke() ?? default(TParameter));
            // The initializer's own object is never built; only its assignments are copied onto
            // the loaded default, so properties it doesn't mention keep their template values.
            CreateParameterFactory(initParameterFactory).Invoke(defaultParameter);
            return defaultParameter;
        }
        private bool TryViewModelCreateOrGetParameter(IShowPanelConfig config, out TParameter parameter)
        {
            try
            {
                parameter = CreateDefaultParameter(config.Parameter);
                if (parameter == null)
                {
                    // A null result is logged as a warning and handled by the same fallback as an
                    // exception.
                    this.LogWarn($"Не донастроен для {ToString()} ParameterTemplateStoreName, DefaultFileParameterTemplateIfNotExists, ParameterEditDialog и (TParameter, IShowPanelConfig)=>bool CreateDefaultParameterFromEditDialog," +
                      $" Создаётся пустой объект для обеспечения работоспособности приложения.");
                    return OpenParameterFileVery(config, out parameter);
                }
            }
            catch (Exception ex)
            {
                this.LogError("Ошибка попытки отображения параметров среды в диалоговом окне. Применен стандартный предварительно сохраненный файл с параметрами", ex, true);
                return OpenParameterFileVery(config, out parameter);
            }
            return true;
        }
        private bool OpenParameterFileVery(IShowPanelConfig config, out TParameter parameter)
        {
            // The group name is only used in the warning text.
            string currentTemplateGroup = this.Resolve<IDefaultParameterTemplateProvider>().GetDefaultName(_config.ParameterTemplateStoreName);
            config.ParentViewModel.GetDialogService().ShowMessageBox(config.ParentViewModel, customBox =>
            {
                customBox.Message(Strings.DefaultTemplateFileDamaged.Put(currentTemplateGroup))
                         .Caption(config.ApplicationName)
                         .Icon(System.Windows.MessageBoxImage.Warning)
                         .Buttons(System.Windows.MessageBoxButton.OK);
            });
            // A null factory or a null result returns false, which makes CreateFirstParameter
            // fail.
            parameter = this._defaultParameterFactory?.Invoke();
            return parameter != null;
        }
        /// <summary>
        /// Copies by name: each writable property of the target gets the same-named property of
        /// source, or null when source has no such property.
        /// </summary>
        private void FastCloneApply(TParameter parameter, object source)
        {
            foreach (var property in parameter.GetType()
                                              .GetProperties()
                                              .Where(x => x.CanWrite))
            {
                Type type = source.GetType();
                var value = type.GetProperty(property.Name)?.GetValue(source);
                property.SetValue(parameter, value);
            }
        }
        #endregion
        public void ChangeParameter(ParameterSource source, object parameter)
        {
            // Does nothing unless the panel's data context is parameterized by TParameter.
            if (!(_panel.DataContext is IParameterizedViewModel<TParameter> viewModel))
                return;
            TParameter value;
            if (parameter is Expression<Func<object>> exp)
            {
                // An initializer expression is applied on top of the loaded default, as in
                // InitParameterFactory.
                value = (TParameter)CreateDefaultParameter();
                CreateParameterFactory(exp.Body).Invoke(value);
            }
            else if (parameter is TParameter param)
                value = param;
            else
            {
                // Any other object is copied into a new instance made with TParameter's
                // parameterless constructor.
                value = Activator.CreateInstance<TParameter>();
                FastCloneApply(value, parameter);
            }
            viewModel.ParameterOnChanged(source, value);
        }
        public object GetParameter(ParameterTargets target)
        {
            if (this._panel.DataContext is IParameterizedViewModel<TParameter> viewModel)
                return viewModel.GetParameter(target);
            return null;
        }
        public object CreateDefaultParameter()
        {
            var provider = this.Resolve<IDefaultParameterTemplateProvider>();
            // The default factory is wrapped in a lambda so that it is called only if the provider
            // needs a fallback.
            return provider.LoadDefault(_config.ParameterTemplateStoreName, _config.TemplateExtension, () =>
            {
                return _defaultParameterFactory?.Invoke();
            });
        }
        public TParameter CreateDefaultParameter(object parameter)
        {
            // A ready instance wins, then lambdas typed to return TParameter or object; anything
            // else, null included, gets the provider's default.
            switch (parameter)
            {
                case TParameter defaultParamInitExpression:
                    return defaultParamInitExpression;
                case Expression<Func<TParameter>> lambda:
                    return InitParameterFactory(lambda.Body);
                case Expression<Func<object>> expression:
                    return InitParameterFactory(expression.Body);
            }
            return (TParameter)CreateDefaultParameter();
        }
        public DialogResult<object> CreateFirstParameter(IShowPanelConfig config)
        {
            // A failure here means no usable parameter was obtained even after the fallback.
            if (!TryViewModelCreateOrGetParameter(config, out TParameter parameter))
                return DialogResult.CreateFail<object>();
            if (this.EditFirstParameter != null)
                if (!this.EditFirstParameter(config, parameter))
                    return DialogResult.CreateFail<object>();
            // The parameter is returned only after the optional edit hook has accepted it.
            return DialogResult.Create<object>(parameter);
        }
    }
}
