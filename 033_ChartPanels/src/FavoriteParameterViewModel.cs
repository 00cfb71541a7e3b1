/*
 * A parameter template item that can be toggled as a favorite through a command. Each toggle is
 * reported to the injected key store under the item's name.
 */
using BRARIVIA.Docking.ViewModels.Panels;
using System;
using DevExpress.Mvvm;

internal class FavoriteParameterViewModel : ParameterTemplateItemViewModel
{
	private readonly IKeyStore _userSettings;
	private bool _isFavorite;
	private readonly IDelegateCommand _setFavoriteCommand;

	public FavoriteParameterViewModel(IKeyStore userSettings)
	{
        if (userSettings == null)
            throw new ArgumentNullException(nameof(userSettings));
            
		_userSettings = userSettings;
		_setFavoriteCommand = new DelegateCommand(OnSetFavorite);
	}
    public bool IsFavorite
    {
        get => _isFavorite;
        set
        {
            SetValue(ref _isFavorite, value);
        }
    }
	
	public IDelegateCommand SetFavoriteCommand => _setFavoriteCommand;

	/// <summary>
	/// The flag is flipped first, so the branch sees the new value: becoming a favorite removes the
	/// key named after the item, and leaving favorites resets that key.
	/// </summary>
	void OnSetFavorite()
	{
		IsFavorite = !IsFavorite;

		if (IsFavorite)
		{
			_userSettings.RemoveKey(Name);
		}
		else
		{
			_userSettings.ResetKey(Name);
		}
	}
}
