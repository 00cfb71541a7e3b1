/*
 * Declares the cursor choices as a plain enum whose members take the values zero upward, in the
 * order written.
 */
namespace BRARIVIA.Rendering
{
    /// <summary>
    /// The mouse cursors a render control can show.
    /// </summary>
    public enum StdCursor
    {
        /// <summary>
        /// As the zero value, this is what default(StdCursor) or an unassigned cursor field holds;
        /// moving members would change that.
        /// </summary>
        NotSet,
        Default,
        None,
        NULL,
        Arrow,
        ArrowCursor,
        Cross,
        CrossCursor,
        Hand,
        IBeam,
        SizeAll,
        SizeNS,
        SizeWE,
        SizeNESW,
        HSplit,
        MoveAll,
        MoveHorizontal,
        NoMove2D,
        PanWest,
        Pin,
        DRAW,
        Crapplet,
        Defer,
        HLineCursor,
        HLineMovingCursor,
        VLineCur,
        NoMove,
    }
}
