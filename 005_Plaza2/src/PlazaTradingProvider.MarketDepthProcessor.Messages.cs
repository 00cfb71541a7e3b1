/*
 * Message holding an IStateSource connection and a State, with
 * SchemeType.EnsureMarketDepthReplYAMLScheme passed to the base Message. A null connection throws
 * ArgumentNullException during construction.
 */
using System;
using BRARIVIA.Plaza2.Schemas;
using ru.micexrts.cgate;

internal sealed class SessionStateMessage(IStateSource connection, State state) : Message(SchemeType.EnsureMarketDepthReplYAMLScheme)
{
    private readonly IStateSource _connection = connection ?? throw new ArgumentNullException(nameof(connection));
    
    private readonly State _state = state;

    public IStateSource GetConnection() => this._connection;
    public State GetState() => this._state;

    public override string ToString() => $"EnsureMarketDepthReplYAMLScheme(Connection = {this.GetConnection()}, State = {this.GetState()})";
}
