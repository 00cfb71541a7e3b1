namespace BRARIVIA.Docking.Messages
{
    /// <summary>
    /// Сообщение о начале перетаскивания макета
    /// </summary>
    public class StartDragLayoutMessage
    {
    }
}
