/*
 * Storage for chart drawing objects: query, add, hide, rename, delete and select them, import
 * ticks, and save or refresh.
 */
using System.Collections.Generic;
using OBVENO.Types;
using BRARIVIA.Platform.DrawingObjects;

public interface IDrawingObjectStore
{
	IEnumerable<DrawingObject> GetDrawingObjects();

	/// <summary>
	/// Narrows the results to one instrument and one time frame, both passed as strings.
	/// </summary>
	IEnumerable<DrawingObject> GetDrawingObjects(string instrument, string timeFrame);

	void AddRange(IEnumerable<DrawingObject> drawingObjects);

	void SetVisibility(DrawingObject drawingObject, bool isVisible);

	void Delete(DrawingObject drawingObject);

	void Rename(string oldName, string newName);

	void Delete(string name);

	void Clear();

	/// <summary>
	/// Switches the whole store between read-only and editable.
	/// </summary>
	void SetReadOnly(bool isReadOnly);

	void ImportTicks(List<Tick> ticks, string instrument, decimal tickSize, IAlertSink alertSink);

	void Refresh();

	void Save();

	void SetLabelVisible(string name, bool isVisible);

	void Select(string name);
}
