namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение о том, что перетаскиваемый макет отпущен
    /// </summary>
    public class DroppedLayoutMessage
    {
    }
}
