/// <summary>
/// The two nested sequences' rewind: while they are reading their inner sequence (states -3 and
/// 1), that one is rewound too.
/// </summary>
internal static partial class Sequences
{
    internal sealed partial class ValueSequence
    {
        void IResettable.Rewind()
        {
            if (this.state == -3 || this.state == 1)
            {
                this.Finish();
            }
        }
    }

    internal sealed partial class AccumulatingSequence
    {
        void IResettable.Rewind()
        {
            if (this.state == -3 || this.state == 1)
            {
                this.Finish();
            }
        }
    }
}
