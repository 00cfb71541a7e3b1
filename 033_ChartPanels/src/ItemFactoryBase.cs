/// <summary>
/// A view model over a model that also makes the model from its edits (CreateItem): the rows of the
/// settings and edit dialogs.
/// </summary>
internal abstract class ItemFactoryBase<TModel> : ModelViewModelBase<TModel>
	where TModel : class
{
	public abstract TModel CreateItem();
}
