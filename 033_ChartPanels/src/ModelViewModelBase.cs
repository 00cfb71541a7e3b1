using System.ComponentModel;
using BRARIVIA.Docking.ViewModels;

/// <summary>
/// Базовое представление, связанное с моделью.
/// </summary>
internal abstract class ModelViewModelBase<TModel> : LoggerSourceViewModelBase
	where TModel : class
{
	private TModel model;

	/// <summary>
	/// Вызывается при изменении модели.
	/// </summary>
	protected abstract void OnModelChanged(TModel newModel);

	/// <summary>
	/// Модель.
	/// </summary>
	[Browsable(false)]
	public TModel Model
	{
		get => model;
		// OnModelChanged runs through SetValue's change callback, so subclasses are notified only
		// when a different model is assigned.
		set => SetValue(ref model, value, () => OnModelChanged(value), EmbeddedStringLoader.Lookup(1805382340));
	}
}
