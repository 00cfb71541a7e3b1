/*
 * A view model exposing a replaceable observable list of column view models, whose text form comes
 * from a name delegate given at construction.
 */
using System;
using System.Collections.ObjectModel;
using DevExpress.Mvvm;
using JetBrains.Annotations;

[PublicAPI]
internal sealed class ColumnsViewModel2 : ViewModelBase
{
    private readonly Func<string> _nameGetter;
    private ObservableCollection<ColumnViewModel> _columnsSource;

    public ColumnsViewModel2(Func<string> nameGetter)
    {
        if (nameGetter == null)
        {
            throw new ArgumentNullException(nameof(nameGetter));
        }

        _nameGetter = nameGetter;
        ColumnsSource = new ObservableCollection<ColumnViewModel>();
    }

    public ObservableCollection<ColumnViewModel> ColumnsSource { get => _columnsSource; set => SetProperty(ref _columnsSource, value, nameof(ColumnsSource)); }

    public override string ToString()
    {
        // The delegate is called on each use, so the text tracks whatever name it returns at that
        // moment.
        return _nameGetter();
    }
}
