/*
 * Exports a table view to a stream or a file in a DevExpress XtraPrinting ExportFormat.
 */
using DevExpress.XtraPrinting;
using System.IO;

namespace BRARIVIA.Docking.Behaviors
{
	public interface ITableViewExportService
	{
		void ExportToStream(Stream stream, ExportFormat format);
		void ExportToFile(string file, ExportFormat format);
	}
}
