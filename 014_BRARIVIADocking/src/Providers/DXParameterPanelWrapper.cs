#pragma warning disable SA1512 // Single-line comments should not be followed by blank line
#pragma warning disable SA1513 // Closing brace should be followed by blank line
#pragma warning disable SA1515 // Single-line comment should be preceded by blank line

using Autofac;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using Utils.Common.Serialization;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// Панель в которой переданный параметр считается всегда признаком сессии
    /// </summary>
    public class DXParameterPanelWrapper : IParameterPanelWrapper
    {
        private readonly IPanelViewModel panel;
        private readonly ISerializer serializer;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="panel">Панель</param>
        /// <param name="serializer">Сериализатор</param>
        public DXParameterPanelWrapper(IPanelViewModel panel, ISerializer serializer)
        {
            // Neither argument is checked for null. The panel is used in every parameter call, and
            // the serializer only when saving.
            this.panel = panel;
            this.serializer = serializer;
        }

        /// <summary>
        /// Создает параметр для первичной инициализации панели
        /// </summary>
        /// <param name="config">Конфигурация панели</param>
        public DialogResult<object> CreateFirstParameter(IShowPanelConfig config)
        {
            // The config is ignored, so a first open always starts with the default parameter,
            // which is null.
            return DialogResult.Create(this.CreateDefaultParameter());
        }

        /// <summary>
        /// Создает пустой параметр
        /// </summary>
        public object CreateDefaultParameter()
        {
            return null;
        }

        /// <summary>
        /// Возвращает параметр для сохранения сессии
        /// </summary>
        private object GetSaveParameter()
        {
            // Only DataContexts that implement ISupportParameter carry a parameter. Any other
            // DataContext saves null.
            var value = this.panel.DataContext is ISupportParameter dx ? dx.Parameter : null;
            if(value == null)
            {
                return null;
            }

            // The runtime type is used, not the declared one, so the round trip keeps the concrete
            // parameter type.
            var type = value.GetType();
            var dataSource = this.serializer.Serialize(value, type);
            // The session receives the value rebuilt by the serializer, not the live parameter
            // object held by the DataContext.
            return this.serializer.Deserialize(dataSource, type, null, null);
        }

        /// <summary>
        /// Изменение значений параметра
        /// </summary>
        /// <param name="source">Источник изменен</param>
        /// <param name="parameter">Параметр</param>
        public void ChangeParameter(ParameterSource source, object parameter)
        {
            // The source is ignored. Every change is applied to the DataContext, and it is
            // silently dropped if the DataContext has no parameter support.
            if(this.panel.DataContext is ISupportParameter dx)
            {
                dx.Parameter = parameter;
            }
        }

        /// <summary>
        /// Получает значения параметра
        /// </summary>
        /// <param name="target">Цель</param>
        /// <returns>Параметр</returns>
        public object GetParameter(ParameterTargets target)
        {
            switch(target)
            {
                // Only the save target goes through the serializer round trip. Every other target
                // gets the live parameter object.
                case ParameterTargets.Save:
                    return this.GetSaveParameter();
                default:
                    if(this.panel.DataContext is ISupportParameter dx)
                    {
                        return dx.Parameter;
                    }

                    return null;
            }
        }
    }
}
