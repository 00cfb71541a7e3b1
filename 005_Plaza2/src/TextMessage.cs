using System;
using BRARIVIA.Plaza2.Schemas;

/// <summary>
/// The exchange's refusal of a posted order: the order's ExtId and the text of the reply; an empty text carries no
/// error.
/// </summary>
internal sealed class TextMessage(long orderId, string text) : Message(SchemeType.OrderError)
{
    private readonly long _orderId = orderId;
    private readonly string _text = text;

    public long GetOrderId() => this._orderId;
    public Exception GetException() => string.IsNullOrEmpty(this._text) ? null : new Exception(this._text);

    public override string ToString() => $"{nameof(TextMessage)}(Order = {this.GetOrderId()}, Text = {this._text})";
}
