/*
 * Edits one SystemSoundFileSettings entry: its enabled flag, file path, sound and default flag.
 * The constructor stores the sound player and path provider before assigning Model, and
 * OnModelChanged copies the model's fields into the bindable properties. ApplyToModel writes the
 * edits back into that same Model instance, while CreateItem builds a new one. PlayCommand plays
 * the current file. ChangeFileCommand lets the user pick a replacement file and clears IsDefault.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Providers.Notifications.Sounds;
using BRARIVIA.Platform.Settings.Sounds;

using Utils.Common;

internal sealed class SystemSoundFileViewModel : ItemFactoryBase<SystemSoundFileSettings>
{
	#region Fields

	private readonly ISoundPlayer _soundPlayer;
	private readonly PathProvider _pathProvider;
	private bool _isEnabled;
	private string _filePath;
	private PlatformSounds _sound;
	private bool _isDefault;
	private bool _isPlaying;
	private ICommand _playCommand;
	private ICommand _changeFileCommand;

	#endregion

	#region Constructor

	public SystemSoundFileViewModel(
		SystemSoundFileSettings model,
		ISoundPlayer soundPlayer,
		PathProvider pathProvider)
	{
		if (model == null)
			throw new ArgumentNullException(nameof(model));

		if (soundPlayer == null)
			throw new ArgumentNullException(nameof(soundPlayer));

		if (pathProvider == null)
			throw new ArgumentNullException(nameof(pathProvider));

		_soundPlayer = soundPlayer;
		_pathProvider = pathProvider;

		Model = model;

		// PlayCanExecute gates PlayCommand, so play stays disabled until FilePath names an
		// existing file.
		_playCommand = new AsyncCommand(PlayExecute, PlayCanExecute);
		_changeFileCommand = new DelegateCommand(ChangeFileExecute);
	}

	#endregion

	#region Public properties

	public bool IsEnabled
	{
		get => _isEnabled;
		set => SetProperty(ref _isEnabled, value, nameof(IsEnabled));
	}

	public string FilePath
	{
		get => _filePath;
		set => SetProperty(ref _filePath, value, nameof(FilePath));
	}

	public PlatformSounds Sound
	{
		get => _sound;
		set => SetProperty(ref _sound, value, nameof(Sound));
	}

	public bool IsDefault
	{
		get => _isDefault;
		set => SetProperty(ref _isDefault, value, nameof(IsDefault));
	}

	public bool IsPlaying
	{
		get => _isPlaying;
		set => SetProperty(ref _isPlaying, value, nameof(IsPlaying));
	}

	#endregion

	#region Overrided methods

	/// <summary>
	/// The settings object held in Model is changed in place and returned, so any other holder of
	/// that instance sees the edits.
	/// </summary>
	public SystemSoundFileSettings ApplyToModel()
	{
		var item = Model;

		item.IsEnabled = IsEnabled;
		item.FilePath = FilePath;
		item.Sound = Sound;
		item.IsDefault = IsDefault;

		return item;
	}

	protected override void OnModelChanged(SystemSoundFileSettings item)
	{
		IsEnabled = item.IsEnabled;
		FilePath = item.FilePath;
		Sound = item.Sound;
		IsDefault = item.IsDefault;
	}

	public override SystemSoundFileSettings CreateItem()
	{
		var item = new SystemSoundFileSettings
		{
			IsEnabled = IsEnabled,
			FilePath = FilePath,
			IsDefault = IsDefault,
			Sound = Sound
		};

		return item;
	}

	#endregion

	#region PlayCommand

	public ICommand PlayCommand => _playCommand;

	/// <summary>
	/// File.Exists returns false for a null or empty path, so a blank FilePath disables play
	/// without throwing.
	/// </summary>
	private bool PlayCanExecute() =>
		File.Exists(FilePath);

	/// <summary>
	/// IsPlaying is set to false in the finally block, so it resets whether playback succeeds or
	/// fails.
	/// </summary>
	private async Task PlayExecute()
	{
		try
		{
			IsPlaying = true;
			await _soundPlayer.PlaySoundByNameAsync(FilePath, true);
		}
		catch (Exception ex)
		{
			var productInfo = this.Resolve<IProductInfo>();

			// The exception message is inserted into the localized error text, and the product
			// name from IProductInfo is used as the dialog caption.
			DialogExtensions3.ShowConfiguredMessageBox(this, Strings.PlaySoundError.Put(ex.Message),
				productInfo.GetProductName(), MessageBoxButton.OK, MessageBoxImage.Error, null);
		}
		finally
		{
			IsPlaying = false;
		}
	}

	#endregion

	#region ChangeFileCommand

	public ICommand ChangeFileCommand => _changeFileCommand;

	private void ChangeFileExecute()
	{
		var openFileDialogService = this.GetService<IOpenFileDialogServiceEx>();

		// With FilePath "C:\sounds\alert.wav" the dialog opens in "C:\sounds". With a blank path
		// it opens at the root settings path from the path provider.
		openFileDialogService.InitialDirectory = FilePath.IsNullOrWhiteSpace()
			? PlatformPathExtensions.GetRootSettingsPath(_pathProvider)
			: Path.GetDirectoryName(FilePath);

		var fileResult = openFileDialogService.ShowDialog();
		// If the dialog is cancelled, FilePath and IsDefault stay unchanged.
		if (!fileResult)
			return;

		FilePath = openFileDialogService.GetFullFileName();
		// A user-chosen file counts as a non-default sound.
		IsDefault = false;
	}

	#endregion
}
