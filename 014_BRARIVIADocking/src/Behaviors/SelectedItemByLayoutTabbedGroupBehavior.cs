using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.ViewModels.Layouts;

using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Docking;

using Utils.Common.Logging;

namespace BRARIVIA.Docking.Behaviors
{
	/// <summary>
	/// TabbedGroup (визуальный компонент) отображает в заголовке таб-панели в виде вкладок и отображает выбранную панель во вью.
	/// Активная панель устанавливается во вью по свойству SelectedTabIndex класса TabbedGroup.
	/// Класс LayoutViewModel имеет свойство SelectedItemName. В зависимости от выбранной разметке, нужна соответствующая выбранная панель.
	/// Данное поведение переключает панели TabbedGroup в зависимости от выбранной разметки. Написано по подобию поведения SelectedItemByLayoutTabbedGroupBehavior из модуля CalibrationProgram_IdentificationEditor 
	/// </summary>
	public class SelectedItemByLayoutTabbedGroupBehavior : Behavior<TabbedGroup>
	{
		/// <summary>
		/// Сообщение о перед удалении разметки
		/// </summary>
		public static readonly DependencyProperty DeleteLayoutMessageProperty =
			DependencyProperty.Register(nameof(DeleteLayoutMessageProperty).RemoveAllCode(), typeof(DeleteLayoutMessage), typeof(SelectedItemByLayoutTabbedGroupBehavior),
				new PropertyMetadata(null, SelectedItemByLayoutTabbedGroupBehavior.DeleteLayoutMessagePropertyChanged));

		/// <summary>
		/// Сообщение перед началом загрузки разметки
		/// </summary>
		public static readonly DependencyProperty StartLoadLayoutMessageProperty =
			DependencyProperty.Register(nameof(StartLoadLayoutMessageProperty).RemoveAllCode(), typeof(StartLoadLayoutMessage), typeof(SelectedItemByLayoutTabbedGroupBehavior),
				new PropertyMetadata(null, SelectedItemByLayoutTabbedGroupBehavior.StartLoadLayoutMessagePropertyChanged));
		
		/// <summary>
		/// Сообщение после загрузки разметки
		/// </summary>
		public static readonly DependencyProperty EndLoadLayoutMessageProperty =
			DependencyProperty.Register(nameof(EndLoadLayoutMessageProperty).RemoveAllCode(), typeof(EndLoadLayoutMessage), typeof(SelectedItemByLayoutTabbedGroupBehavior),
				new PropertyMetadata(null, SelectedItemByLayoutTabbedGroupBehavior.EndLoadLayoutMessagePropertyChanged));

		/// <summary>
		/// Only a non-null new message triggers deletion; clearing the property does nothing.
		/// </summary>
		private static void DeleteLayoutMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var behavior = (SelectedItemByLayoutTabbedGroupBehavior)d;

			var msg = e.NewValue as DeleteLayoutMessage;
			if(msg == null)
				return;

			// Removes the remembered tab for that layout id from the dictionary stored on the
			// group.
			behavior.DeleteLayout(msg.Layout);
		}

		public DeleteLayoutMessage DeleteLayoutMessage
		{
			get { return (DeleteLayoutMessage)GetValue(DeleteLayoutMessageProperty); }
			set { SetValue(DeleteLayoutMessageProperty, value); }
		}

		/// <summary>
		/// The message is passed on even when null; StartLoadLayout returns early in that case.
		/// </summary>
		private static void StartLoadLayoutMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((SelectedItemByLayoutTabbedGroupBehavior)d).StartLoadLayout(e.NewValue as StartLoadLayoutMessage);
		}

		public StartLoadLayoutMessage StartLoadLayoutMessage
		{
			get { return (StartLoadLayoutMessage)GetValue(StartLoadLayoutMessageProperty); }
			set { SetValue(StartLoadLayoutMessageProperty, value); }
		}

		private static void EndLoadLayoutMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((SelectedItemByLayoutTabbedGroupBehavior)d).LoadLayout(e.NewValue as EndLoadLayoutMessage);
		}

		public EndLoadLayoutMessage EndLoadLayoutMessage
		{
			get { return (EndLoadLayoutMessage)GetValue(EndLoadLayoutMessageProperty); }
			set { SetValue(EndLoadLayoutMessageProperty, value); }
		}

		/// <summary>
		/// Удаляет сохраненные данные о разметке
		/// </summary>
		private void DeleteLayout(LayoutViewModel layout) {
			// The message may arrive before attach or after detach, when there is no group to
			// update.
			if(AssociatedObject == null)
				return;

			try {
				// A null dictionary means nothing was remembered, so there is nothing to remove; a
				// null layout makes Remove throw, and that is logged.
				AssociatedObject.GetSelectedItemByLayout()?.Remove(layout.Id);
			}
			catch(Exception ex) {
				this.LogError("DeleteLayout", ex, true);
			}
		}

		/// <summary>
		/// Сохраняет данные о разметке перед тем как загрузится следующая разметка
		/// </summary>
		private void StartLoadLayout(StartLoadLayoutMessage message) {
			// Кэшированная разметка, с которой работаем. Если нового окна нет, меняем нынешнее
			LayoutViewModel currentLayout = message?.CurrentLayout;
			// Both a missing group and a message without a current layout leave the stored choices
			// untouched.
			if(AssociatedObject == null || currentLayout == null)
				return;

			// Records which tab was selected in the layout being left, keyed by layout id, before
			// the next layout loads.
			try {
				// Словарь сохранения настроек
				Dictionary<string, string> settings = AssociatedObject.GetSelectedItemByLayout();
				if(settings == null)
					settings = new Dictionary<string, string>();

				// Если словарь не содержит нынешнего ключа, то добавляем его и работаем дальше
				if(!settings.ContainsKey(currentLayout.Id))
					settings.Add(currentLayout.Id, AssociatedObject.SelectedItem?.Name);
				else if(AssociatedObject.SelectedItem != null)
					settings[currentLayout.Id] = AssociatedObject.SelectedItem.Name;

				// Присваиваем обратно изменения
				AssociatedObject.SetSelectedItemByLayout(settings);
			}
			catch(Exception ex) {
				this.LogError("StartLoadLayout", ex, true);
			}
		}

		/// <summary>
		/// После загрузки разметки загружает последнюю выбранную панель для этой разметки если она есть
		/// </summary>
		private void LoadLayout(EndLoadLayoutMessage message) {
			// Кэшированная разметка, с которой работаем. Если нового окна нет, меняем нынешнее
			LayoutViewModel currentLayout = message?.CurrentLayout;
			// Without a group or current layout there is no tab to restore.
			if(AssociatedObject == null || currentLayout == null)
				return;

			try {
				// Словарь сохранения настроек
				Dictionary<string, string> settings = AssociatedObject.GetSelectedItemByLayout();
				// No dictionary means no tab was ever remembered, so the selection is left as
				// loaded.
				if(settings == null)
					return;

				// Если есть значение предыдущей панели
				if(settings.TryGetValue(currentLayout.Id, out string itemName)) {
					// Устанавливаем текущий таб выбранной предыдущей панелью
					AssociatedObject.SelectedTabIndex = AssociatedObject.Items.IndexOf(AssociatedObject.Items.FirstOrDefault(i => i.Name == itemName));
				}
			}
			catch(Exception ex) {
				// Errors are logged rather than thrown so a bad stored entry does not break layout
				// loading.
				this.LogError("LoadLayout", ex, true);
			}
		}
	}
}
