/*
 * Exposes a DevExpress GridControl that callers can read and write.
 */
using DevExpress.Xpf.Grid;

internal interface IGridHost
{
	GridControl GridControl { get; set; }
}
