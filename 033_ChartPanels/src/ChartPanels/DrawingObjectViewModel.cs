/*
 * Wraps one chart drawing object as an item in a list of drawing objects. Visible and Locked read
 * and write the model directly, while Name and Selected are copies taken when the model is set. A
 * later change to the one watched property is pushed back to the model, and the chart is redrawn.
 * Commands toggle flags, open the settings dialog and delete the object through the parent list.
 */
namespace ChartPanels 
{
    using static SyveFen.Chartingg.ChartControl;
    using DevExpress.Mvvm.POCO;
    using BRARIVIA.Docking.Behaviors;
    using BRARIVIA.Platform.DrawingObjects;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;
    using Utils.Common.Logging;
    using Utils.Xaml;

    internal sealed class DrawingObjectViewModel :
            ModelViewModelBase<DrawingObject>
    {
        /// <summary>
        /// Chart that is asked to redraw with the drawing-objects flag after every toggle and
        /// selection push.
        /// </summary>
        private readonly ChartViewModel _chart;
        /// <summary>
        /// Parent list, which is refreshed after the settings dialog and asked to remove the model
        /// on delete.
        /// </summary>
        private readonly DrawingObjectsViewModel _drawingObjects;
        private bool _selected;
        private string _name;
        private readonly ICommand _settingsCommand;
        private readonly ICommand _deleteCommand;
        private readonly ICommand _visibleChangeCommand;
        private readonly ICommand _lockedChangeCommand;

        public DrawingObjectViewModel(DrawingObject model, ChartViewModel chart, DrawingObjectsViewModel drawingObjects)
        {
            if (model == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805370744));
            if (chart == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805370695));
            if (drawingObjects == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805370706));

            _chart = chart;
            _drawingObjects = drawingObjects;
            // Links this view model to the parent so that GetService in SettingsCommandExecute can
            // resolve services through it.
            this.SetParentViewModel(drawingObjects);
            Model = model;

            _settingsCommand = new DelegateCommand(SettingsCommandExecute);
            _deleteCommand = new DelegateCommand(DeleteCommandExecute);
            // The toggles go through the Visible and Locked setters, so the model changes and a
            // notification is raised before the chart redraws.
            _visibleChangeCommand = new DelegateCommand(() =>
            {
                Visible = !Visible;
                _chart.DrawNow(ChartChangedArgs.VisualDrawingObjectsChanged);
            });
            _lockedChangeCommand = new DelegateCommand(() =>
            {
                Locked = !Locked;
                _chart.DrawNow(ChartChangedArgs.VisualDrawingObjectsChanged);
            });
        }

        public bool Selected { get => _selected; set => SetValue(ref _selected, value, nameof(Selected)); }
        public string Name { get => _name; set => SetValue(ref _name, value, nameof(Name)); }
        public bool Visible
        {
            get => base.Model.Visible;
            set
            {
                // An unchanged value is skipped, so no notification is raised. For example,
                // setting true while the model is already visible does nothing.
                if (base.Model.Visible == value)
                    return;

                base.Model.Visible = value;
                RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805330706));
            }
        }
        public bool Locked
        {
            get => base.Model.Locked;
            set
            {
                if (base.Model.Locked == value)
                    return;

                base.Model.Locked = value;
                RaisePropertyChanged(EmbeddedStringLoader.Lookup(1805370664));
            }
        }

        private void Shell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only one property name, looked up at runtime, is acted on, and every other change is
            // ignored.
            if (e.PropertyName != EmbeddedStringLoader.Lookup(1805370713))
                return;

            Model.Selected = Selected;
            _chart.DrawNow(ChartChangedArgs.VisualDrawingObjectsChanged);
        }

        protected override void OnModelChanged(DrawingObject model)
        {
            // Detaching first keeps the two copies below from being written back into the model
            // and redrawing the chart. It also stops the handler being attached twice when the
            // model is set again.
            PropertyChanged -= Shell_PropertyChanged;

            Name = model.Name;
            Selected = model.Selected;

            PropertyChanged += Shell_PropertyChanged;
        }

        public ICommand SettingsCommand { get => _settingsCommand; }
        private void SettingsCommandExecute() 
        {
            var dialogService = this.GetService<IDialogServiceEx>();
            DialogExtensions2.ShowChartSettings(dialogService, Model);

            // Refreshes the parent list so that it reflects any edits the dialog made to the
            // model.
            _drawingObjects.Refresh();
        }
        public ICommand DeleteCommand { get => _deleteCommand; }
        private void DeleteCommandExecute() 
        {
            _drawingObjects.RemoveObject(Model);
        }
        public ICommand VisibleChangeCommand { get => _visibleChangeCommand; }
        public ICommand LockedChangeCommand { get => _lockedChangeCommand; }
    }
}
