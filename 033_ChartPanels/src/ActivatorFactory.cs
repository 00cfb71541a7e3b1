/*
 * Creates each view model through new TViewModel(), ignoring the given model.
 */
#nullable enable

public sealed class ActivatorFactory<TViewModel, TModel> : ViewModelCache<TViewModel, TModel>
	where TViewModel : class, IModelEditor<TModel>, new()
{
	protected override TViewModel CreateViewModel(TModel model)
		=> new TViewModel();
}
