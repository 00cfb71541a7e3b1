namespace BRARIVIA.Phemex;

/// <summary>
/// A message of the stream that <see cref="PhemexJsonConverter"/> reads: the converter picks the
/// message class from the fields it finds.
/// </summary>
public interface IConvertibleData
{
}
