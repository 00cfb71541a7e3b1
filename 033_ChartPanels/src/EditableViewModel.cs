using DevExpress.Mvvm;
using System;
using System.ComponentModel;

/// <summary>
/// Модель представления с отложенным применением изменений модели.
/// </summary>
/// <typeparam name="TModel">Тип модели.</typeparam>
[ClassFeature]
internal abstract class EditableViewModel<TModel> : ViewModelBase, IModelEditor<TModel>, INotifyPropertyChanged
{
    private TModel _pendingModel;
    [FieldDescription(DisplayName = nameof(ModelOnChangedCore))]
    private TModel _model;
    private bool _hasChanges;

    /// <summary>
    /// Применение модели.
    /// </summary>
    /// <param name="model">Модель.</param>
    protected abstract void ApplyModel(TModel model);

    /// <summary>
    /// Свойство Есть ли изменения.
    /// </summary>
    public bool HasChanges
    {
        get => _hasChanges;
        private set => _hasChanges = value;
    }

    /// <summary>
    /// Загрузка модели для последующего сохранения.
    /// </summary>
    /// <param name="model">Модель.</param>
    public void LoadModel(TModel model)
    {
        // A null model is rejected here, so a model saved after LoadModel is never null.
        if (model == null)
            throw new ArgumentNullException(nameof(model));

        _pendingModel = model;
        HasChanges = true;
    }

    /// <summary>
    /// Сохранение загруженной модели.
    /// </summary>
    public void SaveChanges()
    {
        // Setting Model already calls ApplyModel when the value changes, so a changed model is
        // applied twice here; an equal one is applied once.
        Model = _pendingModel;
        ApplyModel(_pendingModel);
        // Calling SaveChanges without LoadModel assigns the default pending value.
        HasChanges = false;
    }

    /// <summary>
    /// Reapplies whatever is in Model, which after SaveChanges is the model that was loaded.
    /// </summary>
    void ModelOnChangedCore()
        => ApplyModel(Model);

    /// <summary>
    /// Свойство модели.
    /// </summary>
    public TModel Model
    {
        get => _model;
        set
        {
            // Equals avoids raising PropertyChanged and reapplying for the same or an equal model.
            if(Equals(_model, value))
                return;

            _model = value;
            RaisePropertyChanged(nameof(Model));
            ModelOnChangedCore();
        }
    }
}
