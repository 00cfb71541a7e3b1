/// <summary>
/// A view model that edits a copy of a model (EditableViewModel): load the model, apply the
/// pending changes, and the model it shows.
/// </summary>
public interface IModelEditor<TModel>
{
	TModel Model { get; }

	bool HasChanges { get; }

	void LoadModel(TModel model);

	void SaveChanges();
}
