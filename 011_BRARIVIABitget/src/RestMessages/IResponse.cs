namespace BRARIVIA.Bitget.RestMessages;

/// <summary>A REST reply: the exchange's code and message.</summary>
public interface IResponse
{
    string Code { get; }

    string Msg { get; }
}
