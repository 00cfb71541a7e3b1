/*
 * Backs a sound settings dialog. InitializeAsync loads the saved SoundsSettings on a worker thread
 * and wraps each system sound entry in a SystemSoundFileViewModel. Edits to IsEnabled or to any
 * entry raise the shared IsChanged flag, and that flag enables the Apply command. Apply and Ok
 * write the edits back into Model and save it through the provider. LoadDefaults merges the
 * provider's defaults into the list, and Closing detaches the entry handlers. InitializeAsync has
 * to finish before any command walks SystemSoundFileSource.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Providers.Notifications.Sounds;
using BRARIVIA.Platform.Settings.Sounds;

internal sealed class SoundsSettingsViewModel : ItemFactoryBase<SoundsSettings>, IWithDefaultDialogSize, ISupportInitializeAsync
{
	private readonly ISoundsSettingsProvider _settingsProvider;
	private readonly ISoundPlayer _soundPlayer;
	private readonly PathProvider _pathProvider;
	private bool _changed;
	private bool _enabled;
	private ObservableCollection<SystemSoundFileViewModel> _systemSoundFileSource;

	public SoundsSettingsViewModel(ISoundsSettingsProvider settingsProvider,
		ISoundPlayer soundPlayer,
		PathProvider pathProvider)
	{
		if (settingsProvider == null)
			throw new ArgumentNullException(nameof(settingsProvider));

		if (soundPlayer == null)
			throw new ArgumentNullException(nameof(soundPlayer));

		if (pathProvider == null)
			throw new ArgumentNullException(nameof(pathProvider));


		_settingsProvider = settingsProvider;
		_soundPlayer = soundPlayer;
		_pathProvider = pathProvider;

		IsChanged = false;
		DefaultDialogSize = new Size(450.0, 400.0);

		LoadDefaultsCommand = new DelegateCommand(LoadDefaults);
		OkCOmmand = new DelegateCommand(Ok);
		// Apply can execute only while there are unsaved edits.
		ApplyCommand = new DelegateCommand(Apply, () => IsChanged);
		ClosingCommand = new DelegateCommand(Closing);
	}

	/// <summary>
	/// These are the property names that count as user edits when an entry view model raises them.
	/// OnSoundsChanged ignores any other notification from an entry.
	/// </summary>
	private readonly string[] _propertiesForChanged =
	{
		nameof(SystemSoundFileSource),
		nameof(SystemSoundFileViewModel.Model),
		nameof(IsEnabled),
	};

	public bool IsChanged
	{
		get => _changed;
		set => SetValue(ref _changed, value);
	}

	public bool IsEnabled
	{
		get => _enabled;
		// The callback marks the dialog dirty when SetValue stores a new value. This also happens
		// when OnModelChanged or LoadDefaults assigns it.
		set => SetValue(ref _enabled, value, () =>
		{
			IsChanged = true;
		});
	}

	public ObservableCollection<SystemSoundFileViewModel> SystemSoundFileSource
	{
		get => _systemSoundFileSource;
		set => SetValue(ref _systemSoundFileSource, value);
	}

	public Size DefaultDialogSize { get; }

	public ObservableCollection<UICommand> ToolBarItemsSource { get; } = new ObservableCollection<UICommand>(new[]
	{
		new UICommand(Strings.ApplyCommand, string.Empty, (ICommand<CancelEventArgs>)null, false, false, null, true, Dock.Right, DialogButtonAlignment.Right)
	});

	private void OnSoundsChanged(object sender, PropertyChangedEventArgs e)
	{
		if (_propertiesForChanged.Contains(e.PropertyName))
		{
			IsChanged = true;
		}
	}

	private void Apply()
	{
		ApplySettings();
	}

	private void Closing()
	{
		// Detaches the handlers added in CreateSoundFileViewModel, so the entries stop setting
		// IsChanged.
		foreach (var soundItem in SystemSoundFileSource)
			soundItem.PropertyChanged -= OnSoundsChanged;
	}

	private void ApplySettings()
	{
		// Sounds
		var soundsSettings = Model;
		soundsSettings.IsEnabled = IsEnabled;
		// Each entry writes its edits through ApplyToModel, and the array keeps the list order.
		soundsSettings.SystemSoundFilles = SystemSoundFileSource
			.Select(x => x.ApplyToModel())
			.ToArray();

		// Save changes
		_settingsProvider.SetSettings(soundsSettings);

		// The flag is cleared only after saving, so if SetSettings throws, the dialog stays marked
		// dirty.
		IsChanged = false;
	}

	public ICommand OkCOmmand { get; }

	private void Ok()
	{
		// Unchanged settings are not saved again, and the window closes either way.
		if (IsChanged)
			ApplySettings();

		this.GetService<ICurrentWindowService>().Close();
	}

	public ICommand ApplyCommand { get; }

	public ICommand LoadDefaultsCommand { get; }

	public ICommand ClosingCommand { get; }

	private void LoadDefaults()
	{
		// Any answer other than Yes leaves the current values untouched.
		if (this.GetService<IMessageBoxService>().Show(Strings.LoadSoundsSettingsDefaultsQuestionMessage, Strings.SoundsSettingsTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
			return;

		var loadedSettings = _settingsProvider.GetDefaultSettings();

		IsEnabled = loadedSettings.IsEnabled;

		// Defaults are matched by Sound. A matching entry takes the default model, an unknown
		// sound is appended as a new subscribed entry, and entries with no default are kept.
		foreach (var loadedSettings1 in loadedSettings.SystemSoundFilles)
		{
			var soundFilesItem = SystemSoundFileSource.FirstOrDefault(x => x.Sound == loadedSettings1.Sound);
			if (soundFilesItem == null)
			{
				SystemSoundFileSource.Add(CreateSoundFileViewModel(loadedSettings1));
			}
			else
			{
				soundFilesItem.Model = loadedSettings1;
			}
		}
	}

	protected override void OnModelChanged(SoundsSettings model)
	{
		// Only IsEnabled is taken from the model here, because the sound entries are built
		// separately in InitializeAsync.
		IsEnabled = model.IsEnabled;
	}

	public override SoundsSettings CreateItem()
	{
		// Builds a fresh SoundsSettings from the current edits without touching Model or saving.
		return new SoundsSettings
		{
			SystemSoundFilles = SystemSoundFileSource.Select(x => x.CreateItem()).ToArray(),
			IsEnabled = IsEnabled
		};
	}

	private SystemSoundFileViewModel CreateSoundFileViewModel(SystemSoundFileSettings model)
	{
		var result = new SystemSoundFileViewModel(model, _soundPlayer, _pathProvider);

		result.SetParentViewModel(this);
		// Every entry made here, whether at load or by LoadDefaults, reports its edits through
		// OnSoundsChanged.
		result.PropertyChanged += OnSoundsChanged;

		return result;
	}

	public bool IsInitialized { get; private set; }

	public async Task InitializeAsync()
	{
		// Calls made after a completed load do nothing.
		if (IsInitialized)
			return;

		// Reading the settings and building the entries run on the thread pool. The bound
		// properties are assigned only after the await.
		var (settings, fileSettings) = await Task.Run(() =>
		{
			var loadedSettings = _settingsProvider.GetSettings();
			var files = loadedSettings.SystemSoundFilles.Select(CreateSoundFileViewModel);

			return (loadedSettings, new ObservableCollection<SystemSoundFileViewModel>(files));
		});

		Model = settings;

		SystemSoundFileSource = fileSettings;

		IsInitialized = true;
	}
}
