using System;
using System.Linq.Expressions;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.ViewModels.Panels;

namespace BRARIVIA.Docking.Extensions
{
    /// <summary>
    /// Расширения для сообщений отображения ViewModels
    /// </summary>
    public static class ShowViewModelExtension
    {
        /// <summary>
        /// Отобразить по типу ViewModels с параметром лямбда выражения
        /// </summary>
        /// <typeparam name="TViewModel">Тип ViewModel</typeparam>
        /// <param name="item">Объект отправляющий сообщения</param>
        /// <param name="parameter">Параметр лямбда выражения</param>
        /// <param name="targetName">Целевая панель</param>
        /// <param name="panelParameter">Дополнительные параметры отображения панели</param>
        /// <returns>Имя ViewModels</returns>
        public static string ShowPanelViewModel<TViewModel>(this object item,  Expression<Func<object>> parameter, string targetName = null, PanelParameter panelParameter = null) => ShowPanelViewModel(item, typeof(TViewModel), parameter, targetName, panelParameter);

        /// <summary>
        /// Отобразить по типу ViewModels
        /// </summary>
        /// <typeparam name="TViewModel">Тип ViewModel</typeparam>
        /// <param name="item">Объект отправляющий сообщения</param>
        /// <param name="parameter">Параметр</param>
        /// <param name="targetName">Целевая панель</param>
        /// <param name="panelParameter">Дополнительные параметры отображения панели</param>
        /// <returns>Имя ViewModels</returns>
        public static string ShowPanelViewModel<TViewModel>(this object item, object parameter = null, string targetName = null, PanelParameter panelParameter = null) => ShowPanelViewModel(item, typeof(TViewModel), parameter, targetName, panelParameter);

        /// <summary>
        /// Отобразить по типу ViewModels с параметром лямбда выражения
        /// </summary>
        /// <param name="item">Объект отправляющий сообщения</param>
        /// <param name="viewModelType">Тип</param>
        /// <param name="parameter">Параметр лямбда выражения</param>
        /// <param name="targetName">Целевая панель</param>
        /// <param name="panelParameter">Дополнительные параметры отображения панели</param>
        /// <returns>Имя ViewModels</returns>
        public static string ShowPanelViewModel(this object item, Type viewModelType, Expression<Func<object>> parameter, string targetName = null, PanelParameter panelParameter = null) => ShowPanelViewModel(item, viewModelType, (object)parameter, targetName, panelParameter);

        /// <summary>
        /// Отобразить по типу ViewModels
        /// </summary>
        /// <param name="item">Объект отправляющий сообщения</param>
        /// <param name="viewModelType">Тип</param>
        /// <param name="parameter">Параметр</param>
        /// <param name="targetName">Целевая панель</param>
        /// <param name="panelParameter">Дополнительные параметры отображения панели</param>
        /// <returns>Имя ViewModels</returns>
        public static string ShowPanelViewModel(this object item, Type viewModelType, object parameter = null, string targetName = null, PanelParameter panelParameter = null)
        {
            // The callback in the message overwrites this only if a handler invokes it during
            // Send, so with no receiver the caller gets an empty string back.
            var viewModelName = string.Empty;
            // Resolve is called on the sender object, so the messenger that receives the message
            // is whatever that object resolves to, not a fixed global instance.
            var messenger = item.Resolve<IMessenger>();

            // The lambda captures the local variable, so the name is only seen here if the
            // receiver calls back synchronously inside Send, before the return below.
            var message = new ShowPanelByTypeMessage(viewModelType, parameter, targetName, viewModel => viewModelName = viewModel);
            // PanelParameter is set after construction and may stay null when the caller passes
            // none.
            message.PanelParameter = panelParameter;

            // Send is expected to finish handling before it returns; a receiver that calls back
            // later would write to a local that has already been returned.
            messenger.Send(message);

            return viewModelName;
        }

        /// <summary>
        /// Отобразить по имени ViewModels с параметром лямбда выражения
        /// </summary>
        /// <param name="item">Объект отправляющий сообщения</param>
        /// <param name="viewModelName">Имя</param>
        /// <param name="parameter">Параметр</param>
        /// <param name="targetName">Целевая панель</param>
        /// <param name="panelParameter">Дополнительные параметры отображения панели</param>
        /// <returns>Показанная панель</returns>
        public static string ShowPanelViewModel(this object item, string viewModelName, Expression<Func<object>> parameter, string targetName = null, PanelParameter panelParameter = null) => ShowPanelViewModel(item, viewModelName, (object)parameter, targetName, panelParameter);

        /// <summary>
        /// Отобразить по имени ViewModels
        /// </summary>
        /// <param name="item">Объект отправляющий сообщения</param>
        /// <param name="viewModelName">Имя</param>
        /// <param name="parameter">Параметр</param>
        /// <param name="targetName">Целевая панель</param>
        /// <param name="panelParameter">Дополнительные параметры отображения панели</param>
        /// <returns>Имя панели</returns>
        public static string ShowPanelViewModel(this object item, string viewModelName, object parameter = null, string targetName = null, PanelParameter panelParameter = null)
        {
            // Only the name is checked here; a null parameter, target or panel parameter is passed
            // on to the message unchanged.
            if(viewModelName == null) throw new ArgumentNullException(nameof(viewModelName));

            // As in the type overload, the empty string is returned unless a receiver reports a
            // name through the callback during Send.
            var viewModel = string.Empty;
            var messenger = item.Resolve<IMessenger>();
            // The expression overload routes here with its expression cast to object, so the
            // receiver must tell a lambda parameter from a plain one by its runtime type.
            var message = new ShowPanelByNameMessage(viewModelName, parameter, targetName, s => viewModel = s);
            message.PanelParameter = panelParameter;
           
            messenger.Send(message);
            return viewModel;
        }
    }
}
