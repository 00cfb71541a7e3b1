/// <summary>
/// A view model bound to a model, which builds a new model from its edited values.
/// </summary>
internal abstract class ItemFactoryBase<TModel> : ModelViewModelBase<TModel>
	where TModel : class
{
	public abstract TModel CreateItem();
}
