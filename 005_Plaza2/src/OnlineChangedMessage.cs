using BRARIVIA.Plaza2.Schemas;

/// <summary>
/// Tells that a replication client went online or offline; the connector reads the clients' state itself.
/// </summary>
internal sealed class OnlineChangedMessage(IStateSource source) : Message(SchemeType.OnlineChanged)
{
    private readonly IStateSource _source = source;

    public IStateSource GetSource() => this._source;

    public override string ToString() => $"{nameof(OnlineChangedMessage)}(Source = {this.GetSource()})";
}
