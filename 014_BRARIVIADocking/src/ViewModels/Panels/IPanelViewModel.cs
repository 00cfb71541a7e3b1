/*
 * Defines the contract for a docking panel view model: identity and naming, title, content and
 * toolbar views, and visibility and activation. It also covers float placement, topmost handling,
 * parameters, settings, grouping and closing. It inherits property-change notification, the
 * DevExpress MVVM docking properties and IDisposable. It reports closing and mouse entry through
 * the Closed and MouseEnter events. ISinglePanelViewModel extends it with InvalidateMeasure.
 */
using BRARIVIA.Attributes;
using BRARIVIA.Docking.Controls;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Docking.Services;
using BRARIVIA.Docking.Settings;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.VisualElements;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BRARIVIA.Docking.Factories;
using System.Collections.Generic;
using BRARIVIA.Admin;
using DevExpress.Xpf.Editors.Settings;
using System.ComponentModel;
using DevExpress.Xpf.PropertyGrid;
using DevExpress.XtraRichEdit.Model;
using BRARIVIA.Docking;
using Configuration = BRARIVIA.Core.Configuration;
using DevExpress.Xpf.Layout.Core;
using DevExpress.Xpf.Utils;

namespace BRARIVIA.Docking.ViewModels.Panels
{
	/// <summary>
	/// Совместимость с новыми панелями. 
	/// </summary>
	public interface ISinglePanelViewModel : IPanelViewModel
	{
		void InvalidateMeasure();
	}


	public interface IPanelViewModel : INotifyPropertyChanged, IMVVMDockingProperties, IDisposable
	{
		event Action<IPanelViewModel> Closed;

		event Action MouseEnter;

		string Id { get; set; }
		string LayoutId { get; set; }

		string ViewModelKey { get; }

		bool IsRestored { get; set; }

		string Name { get; set; }

		object Title { get; }

		object DataContext { get; set; }
		object ContentView { get; set; }
		object ToolBar { get; set; }

		object AdditionalToolBar { get; set; }
		/// <summary>
		/// Возвращает или устанавливает значение, указывающее виден ли данный эелемент в данный момент или нет.
		/// </summary>
		bool IsVisible { get; set; }

		bool? InLayout { get; }

		/// <summary>
		/// Возвращает или устанавливает состояние активности элемента.
		/// </summary>
		bool IsActive { get; set; }

		bool AllowSettingsCommand { get; set; }

		/// <summary>
		/// ActualFloatLocation is read-only while FloatLocation is settable; both are nullable
		/// Points.
		/// </summary>
		Point? ActualFloatLocation { get; }
		Point? FloatLocation { get; set; }
		Size FloatSize { get; set; }

		bool IsClone { get; set; }

		bool DisableClosingBehavior { get; set; }

		IParameterPanelWrapper ParameterWrapper { get; set; }

		Func<string> SettingsTitle { get; set; }

		ISettingsViewModelFactory SettingsViewModelFactory { get; set; }

		bool ShowCaptionText { get; set; }

		FloatState? FloatState { get; set; }
		bool? ActualTopmost { get; }

		void SetIsVisible(bool value);
		void Initialize();

		string GetParentName();

		void SetTitleGetter(Func<IPanelViewModel, object> title);
		void RefreshTitle();
		void Close();

		void RaiseClose(CloseReason reason);

		/// <summary>
		/// SkipLoadType holds SkipLoadTypes flags, so it can carry several reasons at once, for
		/// example MissingInstrument | Bundle.
		/// </summary>
		bool SkipOnLoad { get; set; }
		SkipLoadTypes SkipLoadType { get; set; }

		/// <summary>
		/// Unlike Close, this takes a CloseReason and returns a ClosingResponse.
		/// </summary>
		ClosingResponse RequestClosing(CloseReason reason);

		Rect? RestoreFloatBounds { get; set; }

		PanelSettings LastSettings { get; set; }

		DialogResult<object> CreateFirstParameter(IShowPanelConfig config);

		bool CanSelectGroup { get; }
		bool CanSettings { get; }
        string SettingsHotKeyTip { get; }

		IEnumerable<object> ToolBarItemsSource { get; set; }
		IEnumerable<object> AdditionalToolBarItemsSource { get; set; }

        void ChangeParameter(ParameterSource source, object parameter);

        ICommand SettingsCommand { get; set; }


		 /// <summary>
		 /// Topmost has three forms here. SaveTopmost and RestoreTopmost take no arguments.
		 /// GetStoredTopmost and SetStoredTopmost read and write a stored bool. SetTopmost below
		 /// also takes direct.
		 /// </summary>
		 void SaveTopmost();
		 void RestoreTopmost();

		bool GetStoredTopmost();
		void SetStoredTopmost(bool value);

		void Activate();
        /// <summary>
        /// Пытается активировать плавающее окно в ближайший доступный момент. Не гарантирует активацию.
        /// </summary>
        Task ActivateIfFloatAsync(DispatcherPriority priority);
        /// <summary>
        /// Synchronous form of ActivateIfFloatAsync, with no dispatcher priority.
        /// </summary>
        void ActivateIfFloat();

		bool GetIsActive();

		/// <summary>
		/// direct defaults to false, so SetTopmost(value) and SetTopmost(value, false) are the same
		/// call.
		/// </summary>
		void SetTopmost(bool value, bool direct = false);

		ICommand ClosingCommand { get; }

		void RaiseMouseEnter();

		/// <summary>
		/// SelectedGroup is a nullable index; RestoreSelectedGroup takes the same int? form.
		/// </summary>
		int? SelectedGroup { get; set; }
		bool AllowGrouping { get; set; }

		IPanelViewModel CenterByPanel { get; set; }

		void RestoreSelectedGroup(int? groupIndex);

		/// <summary>
		/// A WPF DataTemplate for the caption, settable per panel.
		/// </summary>
		DataTemplate CaptionTemplate { get; set; }
	}
}
