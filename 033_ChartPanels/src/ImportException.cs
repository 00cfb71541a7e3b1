using System;

/// <summary>
/// Carries the import location as file, detail, line and column.
/// </summary>
internal sealed partial class ImportException : Exception
{
	private readonly string fileName;

	private readonly string detail;

	private readonly long lineNumber;

	private readonly long columnNumber;

	public string GetFileName()
	{
		return fileName;
	}

	public string GetDetail()
	{
		return detail;
	}

	public long GetLineNumber()
	{
		return lineNumber;
	}

	public long GetColumnNumber()
	{
		return columnNumber;
	}
}
