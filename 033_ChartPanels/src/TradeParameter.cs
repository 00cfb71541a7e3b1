/*
 * Editable price and volume view over a MyTrade: the properties notify through SetValue,
 * OnModelChanged fills them from the model passed in, and ApplyToModel writes them back.
 */
using System;
using OBVENO.DataFeedsCore;

internal sealed class TradeParameter : ModelViewModelBase<MyTrade>
{
    public TradeParameter(MyTrade model)
    {
        if (model == null)
            throw new ArgumentNullException(nameof(model));

        this.Model = model;
    }

    public decimal Price { get => this.price; set => SetValue(ref this.price, value); }

    public decimal Volume { get => this.volume; set => SetValue(ref this.volume, value); }

    /// <summary>
    /// Returns the same model instance after writing the edited values into it.
    /// </summary>
    public MyTrade ApplyToModel()
    {
        this.Model.Volume = this.Volume;
        this.Model.Price = this.Price;

        return this.Model;
    }

    protected override void OnParameterChanged(object parameter)
    {
        base.OnParameterChanged(parameter);

        // Only a MyTrade parameter replaces the model; any other value gets only the base
        // handling.
        if (parameter is MyTrade trade)
            this.Model = trade;
    }

    protected override void OnModelChanged(MyTrade oldModel)
    {
        this.Volume = oldModel.Volume;
        this.Price = oldModel.Price;
    }

    private decimal volume;
    private decimal price;
}
