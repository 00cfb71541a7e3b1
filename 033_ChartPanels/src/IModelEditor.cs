/// <summary>
/// An editor of one model: a model is loaded, then applied by SaveChanges.
/// </summary>
public interface IModelEditor<TModel>
{
    TModel Model { get; set; }

    bool HasChanges { get; }

    void LoadModel(TModel model);

    void SaveChanges();
}
