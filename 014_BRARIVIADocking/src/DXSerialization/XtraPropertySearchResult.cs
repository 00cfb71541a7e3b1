namespace BRARIVIA.Docking.DXSerialization;

/// <summary>
/// Result of an owner-chain search; Path holds every visited node keyed by object name, including
/// the target.
/// </summary>
public class XtraPropertySearchResult
{
    #region Свойства

    /// <summary>
    /// Признак того, что свойство обнаружено
    /// </summary>
    public bool Exists { get; set; }

    /// <summary>
    /// Обнаруженное свойство/объект
    /// </summary>
    public XtraProperty TargetProperty { get; set; }

    /// <summary>
    /// Путь до искомого свойства
    /// </summary>
    public IDictionary<string, XtraProperty> Path { get; set; }

    #endregion

    #region Конструкторы

    public XtraPropertySearchResult()
    {
        Path = new Dictionary<string, XtraProperty>();
    }

    #endregion
}
