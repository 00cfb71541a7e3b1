/*
 * Builds an import error that records the file, detail, line and column of failure.
 */
using System;

internal sealed partial class ImportException
{
	public ImportException(string message, string fileName, string detail, long lineNumber, long columnNumber)
		: base(message)
	{
		this.fileName = fileName;
		this.detail = detail;
		this.lineNumber = lineNumber;
		this.columnNumber = columnNumber;
	}
}
