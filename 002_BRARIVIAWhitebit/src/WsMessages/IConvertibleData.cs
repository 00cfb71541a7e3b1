namespace BRARIVIA.Whitebit.WsMessages;

/// <summary>
/// A message of the stream that <see cref="WhitebitJsonConverter"/> reads into its concrete type (a reply or a
/// push).
/// </summary>
public interface IConvertibleData
{
}
