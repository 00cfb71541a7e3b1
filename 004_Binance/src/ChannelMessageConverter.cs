/*
 * Json.NET converter that builds an instance of T0 from an already parsed JObject by letting
 * Json.NET map its properties onto a new T0. The channel type passed to the constructor is only
 * stored.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARIVIA.Binance.SystemMessages;

/// <inheritdoc />
/// <summary>
///     Converts from broker specific responses
/// </summary>
/// <typeparam name="T0"></typeparam>
internal class ChannelMessageConverter<T0> : JObjectConverter where T0 : new()
{
    #region Fields

    private readonly MessageChannelTypes _channelType;

    #endregion

    #region Constructor

    public ChannelMessageConverter(MessageChannelTypes channelType)
    {
        this._channelType = channelType;
    }

    #endregion

    #region Methods

    public override Boolean CanConvert(Type objectType)
    {
        _ = objectType ?? throw new ArgumentNullException("objectType");

        // Claims T0 itself and any type that derives from it or implements it.
        return typeof(T0).IsAssignableFrom(objectType);
    }

    protected override Object CreateFromJson(JObject item)
    {
        return item.ToObject<T0>();
    }
    #endregion
}
