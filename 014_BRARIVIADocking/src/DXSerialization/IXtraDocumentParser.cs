/*
 * Parses XtraDocument text and writes it back. It finds properties by object name or by name, and
 * finds a parent by type name or by a predicate. It also reindexes an items property.
 */
using System;

namespace BRARIVIA.Docking.DXSerialization
{
	public interface IXtraDocumentParser
	{
		XtraDocument FromString(string value);
		string ConvertToString(XtraDocument document);
		XtraProperty FindPropertyByObjectName(XtraDocument document, string name);
		void ReindexForItems(XtraProperty itemsProperty);
		XtraPropertySearchResult FindParentByType(XtraDocument document, XtraProperty child, string typeName);
		XtraProperty FindPropertyByName(XtraDocument document, string name);
		XtraPropertySearchResult FindParent(XtraDocument document, XtraProperty child, Func<XtraProperty, bool> selector);
	}
}
