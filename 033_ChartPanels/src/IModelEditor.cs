/// <summary>
/// Editor of one model: loads it, tells whether it was edited, and writes the edits back.
/// </summary>
public interface IModelEditor<TModel>
{
	TModel Model { get; }

	bool HasChanges { get; }

	void LoadModel(TModel model);

	void SaveChanges();
}
