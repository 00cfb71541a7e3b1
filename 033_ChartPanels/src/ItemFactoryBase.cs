using DevExpress.Mvvm;

/// <summary>
/// Editor of one settings or data item: it loads its fields from the model it is given and builds
/// the edited item back.
/// </summary>
internal abstract class ItemFactoryBase<T> : ViewModelBase
{
	private T model;

	/// <summary>
	/// The item being edited; setting it loads the editor's fields through OnModelChanged.
	/// </summary>
	public T Model
	{
		get => model;
		set
		{
			model = value;
			OnModelChanged(value);
		}
	}

	protected abstract void OnModelChanged(T model);

	public abstract T CreateItem();
}
