namespace BRARIVIA.Okx;

/// <summary>
/// Состояние соединения
/// </summary>
public enum OkxConnectionStatus
{
    /// <summary>
    /// Неопределён
    /// </summary>
    None = 0,

    /// <summary>
    /// Отключен
    /// </summary>
    Offline = 1,

    /// <summary>
    /// Соединение устанавливается
    /// </summary>
    Connecting = 2,

    /// <summary>
    /// К биржевому шлюзу подключено
    /// </summary>
    Working = 3,

    /// <summary>
    /// Соединение закрывается
    /// </summary>
    Disconnecting = 4,

    /// <summary>
    /// Соединение восстанавливается
    /// </summary>
    Reconnecting = 5,
}
