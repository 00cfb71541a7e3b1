/// <summary>
/// A view model that edits a settings model and builds a new model from what was edited
/// (the settings panels' editors).
/// </summary>
internal abstract class ItemFactoryBase<TModel> : ModelViewModelBase<TModel>
	where TModel : class
{
	public abstract TModel CreateItem();
}
