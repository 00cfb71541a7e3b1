/*
 * Wraps a column model for binding: the constructor builds the initial Model from the factory,
 * CreateModel builds further separate instances from the same factory, and ToString shows the
 * model's text, falling back to the type name when there is none.
 */
using System;
using SyveFen.TradingModule.Columns;
using DevExpress.Mvvm;

internal sealed class ColumnViewModel : ViewModelBase
{
    private readonly Func<IColumn> _modelFactory;
    private IColumn _model;

    public ColumnViewModel(Func<IColumn> modelFactory)
    {
        _modelFactory = modelFactory;
        Model = _modelFactory?.Invoke();
    }

    public IColumn Model
    {
        get
        {
            return _model;
        }
        set
        {
            this.SetProperty<IColumn>(ref _model, value, "Model");
        }
    }

    /// <summary>
    /// Leaves Model unchanged and returns null when no factory was given.
    /// </summary>
    public IColumn CreateModel()
    {
        Func<IColumn> factory = _modelFactory;
        if (factory == null)
            return null;
        return factory();
    }

    public override string ToString()
    {
        string text = Model?.ToString();
        if (text == null)
            text = base.ToString();
        return text;
    }
}
