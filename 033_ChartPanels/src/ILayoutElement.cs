/// <summary>
/// A column or series laid out across a rendered list or chart; only visible ones are drawn.
/// </summary>
public interface ILayoutElement
{
    bool Visible { get; }
}
