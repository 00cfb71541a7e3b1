using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Views;

using CommonServiceLocator;

using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core.Serialization;

using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.Behaviors
{
	/// <summary>
	/// Поведение, которое позволяет элементу вернуть настойку расположения панелей / сделать снепшот расположения панелей
	/// Чтобы запомнить расположение панелей в таблице, а затем вернуть его обратно, используется команда GridControlCommands.ResetSettings
	/// </summary>
	public class ResetLayoutBehavior : Behavior<FrameworkElement>
	{
		/// <summary>
		/// Папка где храняться снепшоты с расположением всех элементов в таблице
		/// </summary>
		private static string _layoutsFolder;

		/// <summary>
		/// Ключ для хранения настроек. Просто произвольный ключ в словаре
		/// </summary>
		private static readonly DependencyProperty DictionaryProperty = DependencyProperty.RegisterAttached(nameof(DictionaryProperty).RemoveAllCode(), 
			typeof(string), typeof(GridControlCommandsBehavior),
			new PropertyMetadata(null));

		/// <summary>
		/// Команда восстановления настроек таблицы
		/// </summary>
		private static readonly CommandBinding _resetSettingsGridCommandBinding = new CommandBinding(GridControlCommands.ResetSettings, ResetSettings);

		///<summary>
		///  Свойство закрепляемых свойств XAML для UseSerializeOptions.
		/// </summary>
		public static readonly DependencyProperty UseSerializeOptionsProperty = DependencyProperty.RegisterAttached(nameof(UseSerializeOptionsProperty).RemoveAllCode(), typeof(bool),
			typeof(ResetLayoutBehavior), new PropertyMetadata(true));

		/// <summary>
		/// Указываем, чтобы работала сериализация
		/// </summary>
		public static void SetUseSerializeOptions(DependencyObject element, bool value) {
			element.SetValue(UseSerializeOptionsProperty, value);
		}

		/// <summary>
		/// Указываем, использовать ли сериализацию или работать со словарем
		/// </summary>
		public static bool GetUseSerializeOptions(DependencyObject element) {
			return (bool)element.GetValue(UseSerializeOptionsProperty);
		}

		/// <summary>
		/// Указываем, где будут храниться файлы расположения панелей
		/// </summary>
		public static string LayoutsFolder {
			set => _layoutsFolder = value;
			get => _layoutsFolder;
		}

		/// <summary>
		/// Устанавливаем данные в словарь
		/// </summary>
		private static void SetDataInDictioanry(DependencyObject d, string value) {
			d.SetValue(DictionaryProperty, value);
		}

		/// <summary>
		/// Получаем данные из словаря
		/// </summary>
		private static string GetDataFromDictionary(DependencyObject d) {
			return (string)d.GetValue(DictionaryProperty);
		}

		/// <summary>
		/// Указываем, где храниться данные по ID
		/// </summary>
		private static string GetSettingsFileName(string id)
		{
			if(id.IsNullOrWhiteSpace())
				return string.Empty;

			// Example: folder "C:\L" and id "grid1" give "C:\L\grid1.ofv"; an empty or blank id
			// gives an empty path, which File.Exists treats as missing.
			return Path.ChangeExtension(Path.Combine(LayoutsFolder, id), ".ofv");
		}

		/// <summary>
		/// Загружаем данные по имени из файла
		/// </summary>
		private static string LoadLayout(string path) {
			// A missing file or a read error both yield an empty string, so callers never see an
			// exception from here.
			string settings;
			try {
				settings = File.Exists(path)
					? File.ReadAllText(path)
					: string.Empty;
			}
			catch(Exception ex) {
				ServiceLocator.Current.GetInstance<Logger>().LogError("LoadLayout", ex, true);
				settings = string.Empty;
			}

			return settings;
		}

		/// <summary>
		/// One static binding is shared by every attached element; the handler uses the sender to
		/// find its own control.
		/// </summary>
		protected override void OnAttached() {
			base.OnAttached();

			AssociatedObject.Initialized += SaveLayoutAfterInitialized;
			AssociatedObject.CommandBindings.Add(_resetSettingsGridCommandBinding);
		}

		protected override void OnDetaching() {
			base.OnDetaching();

			AssociatedObject.Initialized -= SaveLayoutAfterInitialized;
			AssociatedObject.CommandBindings.Remove(_resetSettingsGridCommandBinding);
		}

		/// <summary>
		/// После создания контрола запоминаем расположение панелей в словарь
		/// </summary>
		private static void SaveLayoutAfterInitialized(object sender, EventArgs e) {
			var element = (FrameworkElement)sender;
			var path = GetSettingsFileName(element.Name);
			// Проверяем, есть ли файл разметки и если есть запоминать ли в словарь. Если нет файла, то пишем в словарь
			if(File.Exists(path))
				return;

			// The snapshot is taken at Initialized, before any stored layout is applied, so it
			// holds the layout declared in XAML.
			var settings = SerializationHelper.SerializeToString(stream => DXSerializer.Serialize(element, stream, element.GetType().Name,
				new DXOptionsLayout { LayoutVersion = DXSerializer.GetLayoutVersion(element), AcceptNestedObjects = AcceptNestedObjects.IgnoreChildrenOfDisabledObjects }));
			SetDataInDictioanry(element, settings);

			// Unsubscribes after the first snapshot so a second Initialized does not overwrite it;
			// on the early return above the handler stays attached.
			element.Initialized -= SaveLayoutAfterInitialized;
		}

		/// <summary>
		/// Обработчик восстановления настроек из словаря
		/// </summary>
		private static void ResetSettings(object sender, ExecutedRoutedEventArgs e) {
			// The sender is the element that owns the command binding, the one the behavior was
			// attached to.
			var control = (FrameworkElement)sender;
			// Пытаемся получить используемый словарь для хранения настоек
			string settings = GetDataFromDictionary(control);
			// Если в словаре нет настроек, то получаем настройки из файла
			if(settings.IsNullOrWhiteSpace()) {
				settings = LoadLayout(GetSettingsFileName(control.Name));
				// Сохраняем в словарь
				SetDataInDictioanry(control, settings);
			}

			// Восстанавливаем данные сериализатора
			if(GetUseSerializeOptions(control))
				SerializationHelper.DeserializeFromString(settings, stream => DXSerializer.Deserialize(control, stream, control.GetType().Name,
					new DXOptionsLayout { LayoutVersion = DXSerializer.GetLayoutVersion(control), AcceptNestedObjects = AcceptNestedObjects.IgnoreChildrenOfDisabledObjects }));
			// Восстанавливаем настройки из локального словаря без сериализации
			else
				SerializationHelper.DeserializeFromString(settings, stream => DXSerializer.Deserialize(control, stream, string.Empty, null));
		}
	}
}
