/*
 * Keeps a named list of parameter templates stored in a SettingsGroup and offers commands to
 * apply, overwrite, add, delete, rename, export and import them. Derived classes capture the
 * current parameter through GetParameter and apply a loaded template through OnApplyTemplate, and
 * may react through OnSaved, OnDeleted and OnRenamed. The settings group is the store, and
 * ItemsSource mirrors its names once InitializeAsync has filled it; commands that touch
 * ItemsSource need that call first. Each command asks for confirmation or a name through
 * DevExpress dialog services, then catches and logs any exception. Import decodes a file according
 * to the chosen dialog filter, stores it under the file's name and can apply it at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRARIVIA.Localization;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Converters;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Utils.Common.Settings;

namespace BRARIVIA.Docking.ViewModels.Panels
{
	/// <summary>
	/// TTemplate needs a parameterless constructor because Save and TryLoadTemplate build fresh
	/// instances; its Value holds the captured parameter object.
	/// </summary>
	public abstract class ParameterTemplatesListViewModelBase<TTemplate> : LoggerSourceViewModelBase, ISupportInitializeAsync where TTemplate : ParameterTemplateSettings, new()
	{
		/// <summary>
		/// Every load, save and delete goes through this group, and the names in ItemsSource are
		/// kept in step with the names it holds.
		/// </summary>
		private readonly SettingsGroup settingsGroup;

		/// <summary>
		/// Stays null until InitializeAsync has finished loading names from the store.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<ParameterTemplateItemViewModel> itemsSource;

		private ParameterTemplateItemViewModel selectedItem;

		private string displayTitle;

		private string templateExtension;

		private string oldTemplateExtension;

		private IOldTemplateConverter oldTemplateConverter;

		private bool allowImportOldTemplate;

		private bool isInitialized;

		/// <summary>
		/// Set only after ItemsSource has been assigned, so any later InitializeAsync call does
		/// nothing.
		/// </summary>
		public bool IsInitialized
		{
			get
			{
				return isInitialized;
			}
			private set
			{
				isInitialized = value;
			}
		}

		public System.Windows.Input.ICommand ChangeParameterCommand { get; }

		public System.Windows.Input.ICommand SaveCommand { get; }

		public System.Windows.Input.ICommand AddCommand { get; }

		public System.Windows.Input.ICommand DeleteCommand { get; }

		public System.Windows.Input.ICommand RenameCommand { get; }

		public System.Windows.Input.ICommand ExportCommand { get; }

		public System.Windows.Input.ICommand ImportCommand { get; }

		/// <summary>
		/// Used only in the log line written when ChangeParameterCommand applies a template;
		/// override to change that wording.
		/// </summary>
		protected virtual string Source
		{
			get
			{
				return "Группировка рамки параметров";
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<ParameterTemplateItemViewModel> ItemsSource
		{
			get
			{
				return itemsSource;
			}
			set
			{
				SetValue(ref itemsSource, value, "ItemsSource");
			}
		}

		public ParameterTemplateItemViewModel SelectedItem
		{
			get
			{
				return selectedItem;
			}
			set
			{
				SetValue(ref selectedItem, value, "SelectedItem");
			}
		}

		public string DisplayTitle
		{
			get
			{
				return displayTitle;
			}
			set
			{
				SetValue(ref displayTitle, value, "DisplayTitle");
			}
		}

		/// <summary>
		/// Inserted into the filter format for both the export dialog and the first import filter
		/// entry.
		/// </summary>
		public string TemplateExtension
		{
			get
			{
				return templateExtension;
			}
			set
			{
				SetValue(ref templateExtension, value, "TemplateExtension");
			}
		}

		public string OldTemplateExtension
		{
			get
			{
				return oldTemplateExtension;
			}
			set
			{
				SetValue(ref oldTemplateExtension, value, "OldTemplateExtension");
			}
		}

		/// <summary>
		/// Read only by ConvertOldToNewTemplate; if AllowImportOldTemplate is true and this is
		/// null, importing an old file throws InvalidOperationException, which TryImport shows to
		/// the user.
		/// </summary>
		public IOldTemplateConverter OldTemplateConverter
		{
			get
			{
				return oldTemplateConverter;
			}
			set
			{
				SetValue(ref oldTemplateConverter, value, "OldTemplateConverter");
			}
		}

		/// <summary>
		/// When true, the import dialog gets a second filter entry, and choosing it makes
		/// CreateTemplateFromBytes use the old-format converter.
		/// </summary>
		public bool AllowImportOldTemplate
		{
			get
			{
				return allowImportOldTemplate;
			}
			set
			{
				SetValue(ref allowImportOldTemplate, value, "AllowImportOldTemplate");
			}
		}

		/// <summary>
		/// Rejects a null group up front and builds every command; all except Add and Import are
		/// disabled while SelectedItem is null.
		/// </summary>
		protected ParameterTemplatesListViewModelBase(SettingsGroup settingsGroup)
		{
			if (settingsGroup == null)
			{
				throw new ArgumentNullException("settingsGroup");
			}
			this.settingsGroup = settingsGroup;
			ChangeParameterCommand = new DelegateCommand(delegate
			{
				try
				{
					// Captured once so the message and the load refer to the same item even if the
					// selection changes while the dialog is open.
					ParameterTemplateItemViewModel item = SelectedItem;
					// GetMessageBoxResult falls back to None, so any answer other than Yes,
					// including closing the box, leaves everything unchanged.
					if (MessageBoxResult.Yes == GetService<IDialogService>().ShowMessageBox(this, delegate(ICustomMessageBoxConfig c)
					{
						c.Message(Strings.ChangePanelParameterMessage.Put(item.Name)).Caption(DisplayTitle).Buttons(MessageBoxButton.YesNo)
							.Icon(MessageBoxImage.Question);
					}).GetMessageBoxResult(MessageBoxResult.None))
					{
						TTemplate template;
						// On a failed load TryLoadTemplate has already logged and shown an error,
						// so nothing more is done here.
						if (TryLoadTemplate(item.Name, out template))
						{
							LoggerHelper.LogInfo(this, "Применен " + Source + " из шаблона с именем '" + item.Name + "'");
							OnApplyTemplate(template);
						}
					}
				}
				catch (Exception ex)
				{
					LoggerHelper.LogError(this, "Не удалось применить шаблон к параметру", ex, true);
				}
			}, () => SelectedItem != null);
			SaveCommand = new DelegateCommand(delegate
			{
				try
				{
					ParameterTemplateItemViewModel item = SelectedItem;
					if (MessageBoxResult.Yes == GetService<IDialogService>().ShowMessageBox(this, delegate(ICustomMessageBoxConfig c)
					{
						c.Message(Strings.PanelParameterTemplateOverwriteMessage.Put(item.Name)).Caption(DisplayTitle).Buttons(MessageBoxButton.YesNo)
							.Icon(MessageBoxImage.Question);
					}).GetMessageBoxResult(MessageBoxResult.None))
					{
						// Replaces the stored template under the selected name with the current
						// parameter; the item object itself is kept.
						object parameter = GetParameter();
						TTemplate template = Save(item.Name, parameter);
						OnSaved(item, template);
					}
				}
				catch (Exception ex)
				{
					LoggerHelper.LogError(this, "Не удалось сохранить шаблон", ex, true);
				}
			}, () => SelectedItem != null);
			AddCommand = new DelegateCommand(delegate
			{
				try
				{
					InputTextResponse inputTextResponse = GetService<IDialogService>().InputText(this, delegate(IInputTextConfig c)
					{
						// Passing null as oldName means no existing name is exempt from the check.
						c.OnValidateText((string n) => ValidateName(n, null)).Text(Strings.DefaultPanelParameterTemplateName).Title(Strings.AddNewPanelParameterTemplate)
							.Label(Strings.Name);
					});
					if (inputTextResponse.IsOk)
					{
						string text = inputTextResponse.Text;
						object parameter = GetParameter();
						ParameterTemplateItemViewModel item = CreateItem(text);
						TTemplate template = Save(text, parameter);
						// Reached only after Save returns; if Save throws, the item is never added
						// and the list stays in step with the store.
						ItemsSource.Add(item);
						OnSaved(item, template);
					}
				}
				catch (Exception ex)
				{
					LoggerHelper.LogError(this, "Не удалось добавить шаблон", ex, true);
				}
			});
			DeleteCommand = new DelegateCommand(delegate
			{
				try
				{
					ParameterTemplateItemViewModel item = SelectedItem;
					if (MessageBoxResult.Yes == GetService<IDialogService>().ShowMessageBox(this, delegate(ICustomMessageBoxConfig c)
					{
						c.Message(Strings.DeletePanelParameterTemplateMessage.Put(item.Name)).Caption(DisplayTitle).Buttons(MessageBoxButton.YesNo)
							.Icon(MessageBoxImage.Question);
					}).GetMessageBoxResult(MessageBoxResult.None))
					{
						// The store entry goes first; if Delete throws, the item remains in the
						// list.
						this.settingsGroup.Delete(item.Name);
						ItemsSource.Remove(item);
						OnDeleted(item);
					}
				}
				catch (Exception ex)
				{
					LoggerHelper.LogError(this, "Не удалось удалить шаблон", ex, true);
				}
			}, () => SelectedItem != null);
			RenameCommand = new DelegateCommand(delegate
			{
				try
				{
					ParameterTemplateItemViewModel item = SelectedItem;
					string oldName = item.Name;
					InputTextResponse inputTextResponse = GetService<IDialogService>().InputText(this, delegate(IInputTextConfig c)
					{
						c.Text(item.Name).Label(Strings.Name).Title(Strings.RenamePanelParameterTemplateTitle)
							.OnValidateText((string n) => ValidateName(n, item.Name));
					});
					if (inputTextResponse.IsOk)
					{
						TTemplate template;
						// The template is read under the old name before anything is deleted, so a
						// failed load aborts the rename with no change.
						if (TryLoadTemplate(item.Name, out template))
						{
							// Example: renaming "A" to "B" removes A from the store, saves A's
							// content as B, and calls OnRenamed("A", item) while item.Name is
							// already "B".
							this.settingsGroup.Delete(item.Name);
							item.Name = inputTextResponse.Text;
							Save(item.Name, template);
							OnRenamed(oldName, item);
						}
					}
				}
				catch (Exception ex)
				{
					LoggerHelper.LogError(this, "Не удалось переименовать шаблон", ex, true);
				}
			}, () => SelectedItem != null);
			ExportCommand = new DelegateCommand(delegate
			{
				try
				{
					ParameterTemplateItemViewModel selectedItem = SelectedItem;
					ISaveFileDialogService service = GetService<ISaveFileDialogService>();
					// Export offers only the new-format filter, and its bytes come from the
					// group's serializer, the same decoding Import uses for the first filter
					// entry.
					service.Filter = string.Format(Strings.ParameterTemplateFilterFormat, TemplateExtension);
					service.DefaultFileName = selectedItem.Name;
					if (service.ShowDialog())
					{
						TTemplate template;
						if (TryLoadTemplate(selectedItem.Name, out template))
						{
							byte[] bytes = this.settingsGroup.Serializer.Serialize(template);
							File.WriteAllBytes(service.GetFullFileName(), bytes);
						}
					}
				}
				catch (Exception ex)
				{
					LoggerHelper.LogError(this, "Не удалось экспортировать шаблон", ex, true);
				}
			}, () => SelectedItem != null);
			ImportCommand = new DelegateCommand(delegate
			{
				try
				{
					IOpenFileDialogService service = GetService<IOpenFileDialogService>();
					// Which filter entry the user picks here decides how CreateTemplateFromBytes
					// decodes the file.
					service.Filter = GetOpenDialogFilter();
					if (service.ShowDialog())
					{
						(bool, TTemplate) tuple = TryImport(service);
						bool imported = tuple.Item1;
						TTemplate template = tuple.Item2;
						if (imported)
						{
							string fullFileName = service.GetFullFileName();
							// The template name comes from the file name, e.g. "C:\x\Layout.tpl"
							// gives "Layout"; it does not pass through ValidateName.
							string name = Path.GetFileNameWithoutExtension(fullFileName);
							ParameterTemplateItemViewModel parameterTemplateItemViewModel = ItemsSource.FirstOrDefault((ParameterTemplateItemViewModel i) => i.Name == name);
							MessageBoxResult messageBoxResult = MessageBoxResult.None;
							// For an existing name the user must confirm overwriting; No ends the
							// import with nothing changed, while Yes replaces the entry and, since
							// the result is already Yes, applies the template without asking
							// again.
							if (parameterTemplateItemViewModel != null)
							{
								messageBoxResult = GetService<IDialogService>().ShowMessageBox(this, delegate(ICustomMessageBoxConfig c)
								{
									c.Message(Strings.PanelParameterTemplateOverwriteMessage.Put(parameterTemplateItemViewModel.Name)).Caption(DisplayTitle).Buttons(MessageBoxButton.YesNo)
										.Icon(MessageBoxImage.Question);
								}).GetMessageBoxResult(MessageBoxResult.None);
								if (messageBoxResult != MessageBoxResult.Yes)
								{
									return;
								}
								this.settingsGroup.Delete(parameterTemplateItemViewModel.Name);
								Save(name, template);
							}
							else
							{
								// For a new name the item is added and saved, and messageBoxResult
								// stays None, so the apply question follows.
								ParameterTemplateItemViewModel newItem = CreateItem(name);
								ItemsSource.Add(newItem);
								Save(name, template);
							}
							if (messageBoxResult != MessageBoxResult.Yes)
							{
								messageBoxResult = GetService<IDialogService>().ShowMessageBox(this, delegate(ICustomMessageBoxConfig c)
								{
									c.Message(Strings.ChangePanelParameterMessage.Put(name)).Caption(DisplayTitle).Buttons(MessageBoxButton.YesNo)
										.Icon(MessageBoxImage.Question);
								}).GetMessageBoxResult(MessageBoxResult.None);
							}
							// Declining to apply still leaves the imported template stored.
							if (messageBoxResult != MessageBoxResult.Yes)
							{
								return;
							}
							LoggerHelper.LogInfo(this, "Применен шаблон из файла '" + fullFileName + "'");
							OnApplyTemplate(template);
						}
					}
				}
				catch (Exception ex)
				{
					LoggerHelper.LogError(this, "Не удалось импортировать шаблон", ex, true);
				}
			}, () => true);
		}

		public async Task InitializeAsync()
		{
			if (!IsInitialized)
			{
				// GetItems is lazy, so GetNames and CreateItem run on the thread pool while the
				// collection constructor enumerates them; ItemsSource is assigned after the await.
				ItemsSource = await Task.Run(() => new System.Collections.ObjectModel.ObservableCollection<ParameterTemplateItemViewModel>(GetItems(settingsGroup)));
				IsInitialized = true;
			}
		}

		protected abstract object GetParameter();

		protected IEnumerable<ParameterTemplateItemViewModel> GetItems(SettingsGroup settingsGroup)
		{
			// Deferred: nothing is read from the store until the sequence is enumerated.
			return settingsGroup.GetNames().Select(CreateItem);
		}

		/// <summary>
		/// Used for the initial load, Add and Import; override to create items with extra state.
		/// </summary>
		protected virtual ParameterTemplateItemViewModel CreateItem(string name)
		{
			ParameterTemplateItemViewModel parameterTemplateItemViewModel = new ParameterTemplateItemViewModel();
			parameterTemplateItemViewModel.Name = name;
			return parameterTemplateItemViewModel;
		}

		protected virtual string GetOpenDialogFilter()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// With AllowImportOldTemplate on, the result is the new-format filter, a '|' and the
			// old-format filter, so the dialog shows two entries and the old format is second.
			stringBuilder.AppendFormat(Strings.ParameterTemplateFilterFormat, TemplateExtension);
			if (AllowImportOldTemplate)
			{
				stringBuilder.Append('|').AppendFormat(Strings.ParameterOldTemplateFilterFormat, OldTemplateExtension);
			}
			return stringBuilder.ToString();
		}

		protected virtual ValidationResult ValidateName(string name, string oldName)
		{
			// Checks the candidate against the names currently in the list rather than against the
			// store; oldName is the current name when renaming and null when adding.
			return ItemsSource.Select((ParameterTemplateItemViewModel i) => i.Name).ValidateTemplateName(name, oldName);
		}

		protected abstract void OnApplyTemplate(TTemplate template);

		protected virtual void OnDeleted(ParameterTemplateItemViewModel item)
		{
		}

		protected virtual void OnRenamed(string oldName, ParameterTemplateItemViewModel item)
		{
		}

		protected virtual void OnSaved(ParameterTemplateItemViewModel item, TTemplate template)
		{
		}

		/// <summary>
		/// If the converter returns an object of another type, the cast throws, and TryImport's
		/// general handler logs and shows it.
		/// </summary>
		protected virtual TTemplate ConvertOldToNewTemplate(byte[] bytes)
		{
			if (OldTemplateConverter == null)
			{
				throw new InvalidOperationException("Конвертер для старых шаблонов группировок параметров не задан");
			}
			return (TTemplate)OldTemplateConverter.ConvertToNewTemplate(bytes);
		}

		protected virtual TTemplate CreateTemplateFromBytes(int index, byte[] bytes)
		{
			ISerializer serializer = settingsGroup.Serializer;
			// Index 2 means the old format only while AllowImportOldTemplate is on; otherwise
			// every index is deserialized as the new format.
			if (index == 2 && AllowImportOldTemplate)
			{
				return ConvertOldToNewTemplate(bytes);
			}
			return serializer.Deserialize<TTemplate>(bytes);
		}

		protected virtual bool TryLoadTemplate(string name, out TTemplate template)
		{
			try
			{
				// A template whose Value is null counts as damaged: a warning is logged, the
				// damage message is shown and false is returned. Any exception also shows that
				// message and returns false with template set to null.
				template = settingsGroup.Load(name, () => new TTemplate());
				if (template.Value == null)
				{
					LoggerHelper.LogWarn(this, "Ошибка загрузки шаблона с именем '{0}'", name);
					ShowLoadErrorMassage();
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				ShowLoadErrorMassage();
				LoggerHelper.LogError(this, "Не удалось загрузить файл с шаблоном", ex, true);
				template = null;
				return false;
			}
		}

		/// <summary>
		/// Wraps the parameter in a new TTemplate and returns it so callers can pass the same
		/// instance to OnSaved.
		/// </summary>
		protected TTemplate Save(string name, object parameter)
		{
			TTemplate template = new TTemplate
			{
				Value = parameter
			};
			Save(name, template);
			return template;
		}

		protected void Save(string name, TTemplate template)
		{
			settingsGroup.Save(name, template);
		}

		private void ShowLoadErrorMassage()
		{
			GetService<IDialogService>().ShowMessageBox(this, delegate(ICustomMessageBoxConfig c)
			{
				c.Caption(DisplayTitle).Message(Strings.TemplateFileDamaged).Icon(MessageBoxImage.Hand)
					.Buttons(MessageBoxButton.OK);
			});
		}

		/// <summary>
		/// Reads the chosen file and decodes it according to FilterIndex; any exception is logged
		/// and shown with its message, and (false, null) keeps ImportCommand from touching the
		/// store.
		/// </summary>
		private (bool Success, TTemplate Template) TryImport(IOpenFileDialogService dialogService)
		{
			try
			{
				string fullFileName = dialogService.GetFullFileName();
				byte[] bytes = File.ReadAllBytes(fullFileName);
				int filterIndex = dialogService.FilterIndex;
				TTemplate template = CreateTemplateFromBytes(filterIndex, bytes);
				return (Success: true, Template: template);
			}
			catch (IOException ex)
			{
				LoggerHelper.LogError(this, "Ошибка при импорте шаблона", ex, true);
				GetService<IDialogService>().ShowMessageBox(this, delegate(ICustomMessageBoxConfig c)
				{
					c.Caption(Strings.ErrorImportTitle).Message(ex.Message).Buttons(MessageBoxButton.OK)
						.Icon(MessageBoxImage.Hand);
				});
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "Ошибка при импорте шаблона", ex, true);
				GetService<IDialogService>().ShowMessageBox(this, delegate(ICustomMessageBoxConfig c)
				{
					c.Caption(Strings.ErrorImportTitle).Message(ex.Message).Buttons(MessageBoxButton.OK)
						.Icon(MessageBoxImage.Hand);
				});
			}
			return (false, null);
		}
	}
}
