/*
 * Holds a position's volume, average price and new average price as bindable decimals, each stored
 * and change-notified by DevExpress ViewModelBase under its property expression.
 */
using DevExpress.Mvvm;
using System.Linq.Expressions;

internal sealed class PositionViewModel2 : ViewModelBase
{
    public decimal Volume
    {
        get => GetProperty(() => Volume);
        set => SetProperty(() => Volume, value);
    }

    public decimal AveragePrice
    {
        get => GetProperty(() => AveragePrice);
        set => SetProperty(() => AveragePrice, value);
    }

    public decimal NewAveragePrice
    {
        get => GetProperty(() => NewAveragePrice);
        set => SetProperty(() => NewAveragePrice, value);
    }
}
