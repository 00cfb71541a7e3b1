public sealed partial class ChartViewModel
{
    private MouseOverValues mouseOverValues;

    public MouseOverValues MouseOverValues => mouseOverValues ??= new MouseOverValues(this);
}
