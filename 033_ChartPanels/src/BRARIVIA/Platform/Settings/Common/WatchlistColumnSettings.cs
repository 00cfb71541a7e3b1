/*
 * Extends list-view column settings with a nullable sort direction and an integer sort index, both
 * marked as data-contract members for serialization.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

using Utils.Xaml.ExtendedListView;

namespace BRARIVIA.Platform.Settings.Common;

[DataContract]
public class WatchlistColumnSettings : ListViewColumnSettings
{
	[DataMember]
	public ListSortDirection? SortDirection { get; set; }

	[DataMember]
	public int SortIndex { get; set; }
}
