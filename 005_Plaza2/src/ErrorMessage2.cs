using System;
using BRARIVIA.Plaza2.Schemas;

/// <summary>
/// An error of a connection to the router (its open failed), with the connection it came from.
/// </summary>
internal sealed class ErrorMessage2(IStateSource source, Exception exception) : Message(SchemeType.RouterError)
{
    private readonly IStateSource _source = source;
    private readonly Exception _exception = exception;

    public IStateSource GetSource() => this._source;
    public Exception GetException() => this._exception;

    public override string ToString() => $"{nameof(ErrorMessage2)}(Source = {this.GetSource()}, Error = {this.GetException()?.Message})";
}
