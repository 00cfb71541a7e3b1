/*
 * Backs a text-entry dialog. Text and Label are kept in the base class's property storage, and
 * each new Text value is passed to ValidateProperty together with the current ValidateText
 * delegate. IsMultiline and DefaultDialogSize are plain fields for the hosting view, and setting
 * them raises no notifications.
 */
using DevExpress.Mvvm;
using BRARIVIA.Localization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRARIVIA.Docking;
using BRARIVIA.Docking.ViewModels;
using Utils.Xaml;

namespace BRARIVIA.Docking.ViewModels
{
    public class InputTextViewModel : NotifyDataErrorInfoViewModel, IWithDefaultDialogSize
    {
        private bool _isMultiline;

        private Size _defaultDialogSize;

        private System.Func<string, ValidationResult> _validateAction;

        public string Text
        {
            get => GetProperty(() => Text);
            // ValidateText is read at the moment Text is set, so assigning a new delegate later
            // does not recheck the text already entered.
            set => SetProperty(() => Text, value, () => ValidateProperty(() => Text, value, ValidateText));
        }

        public string Label
        {
            get => GetProperty(() => Label);
            set => SetProperty(() => Label, value);
        }

        public bool IsMultiline
        {
            get => _isMultiline;
            set => _isMultiline = value;
        }

        public Size DefaultDialogSize
        {
            get => _defaultDialogSize;
            set => _defaultDialogSize = value;
        }

        public System.Func<string, ValidationResult> ValidateText
        {
            get => _validateAction;
            set => _validateAction = value;
        }

        /// <summary>
        /// Each read of CopyCommand builds a new command object, so two reads never return the same
        /// instance.
        /// </summary>
        public ICommand CopyCommand => new Utils.Xaml.DelegateCommand(() => { });
    }
}
