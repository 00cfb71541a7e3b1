/// <summary>
/// CRUD view model base for when the model and view model are the same type. Both conversions
/// return the given instance.
/// </summary>
abstract class PassThroughBase<TModel, TParameter> : CrudViewModel<TModel, TModel, TParameter>
	where TModel : class
{
	protected PassThroughBase(IRepository<TModel, TParameter> repository) : base(repository)
	{
	}

	protected override TModel ToViewModel(TModel model)
	{
		return model;
	}

	protected override TModel ToModel(TModel model)
	{
		return model;
	}
}
