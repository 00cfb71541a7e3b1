/*
 * Mirrors a LayoutSettings record as bindable properties. Assigning Model copies its Id, Name,
 * IsActive, ActivePanelId and IsMain into this view model, and GetCommitedModel builds a fresh
 * LayoutSettings from the current property values. Edits stay on the view model until a caller
 * takes the committed copy, because nothing here writes back into the Model instance.
 */
using DevExpress.Mvvm;
using System;
using BRARIVIA.Docking.Settings;
using Utils.Xaml;

namespace BRARIVIA.Docking.ViewModels.Layouts
{
    public partial class LayoutViewModel : ViewModelBase
    {
        private string _id;

        private bool _isActive;

        private LayoutSettings _model;

        private string _activePanelId;

        private bool _isMain;

        /// <summary>
        /// Runs the parameterless constructor first, then rejects null before assigning Model,
        /// because ModelOnChanged reads fields from the value.
        /// </summary>
        public LayoutViewModel(LayoutSettings model): this()
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            Model = model;
        }
        public string Id
        {
            get => _id;
            set => SetValue(ref _id, value);
        }

        public string Name
        {
            get => GetProperty(() => Name);
            set => SetProperty(() => Name, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => SetValue(ref _isActive, value);
        }

        public LayoutSettings Model
        {
            get => _model;
            set
            {
                // ModelOnChanged runs only after SetValue stores a different instance, so
                // assigning the same LayoutSettings again does not copy its values a second time.
                SetValue(ref _model, value, () => ModelOnChanged(value));
            }
        }

        public string ActivePanelId
        {
            get => _activePanelId;
            set => SetValue(ref _activePanelId, value);
        }

        public bool IsMain
        {
            get => _isMain;
            set => SetValue(ref _isMain, value);
        }

        /// <summary>
        /// Virtual, so a derived view model can copy more fields; an override that skips base
        /// leaves these five properties out of step with the model.
        /// </summary>
        protected virtual void ModelOnChanged(LayoutSettings value)
        {
            Id = value.Id;
            Name = value.Name;
            IsActive = value.IsActive;
            ActivePanelId = value.ActivePanelId;
            IsMain = value.IsMain;
        }

        /// <summary>
        /// Returns a new object on every call, so changes made to it reach neither this view model
        /// nor Model.
        /// </summary>
        public LayoutSettings GetCommitedModel()
        {
            LayoutSettings result = new LayoutSettings();

            result.Id = this.Id;
            result.ActivePanelId = this.ActivePanelId;
            result.IsMain = this.IsMain;
            result.IsActive = this.IsActive;
            result.Name = this.Name;

            return result;
        }
    }
}
