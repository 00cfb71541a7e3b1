using System.Runtime.Serialization;

namespace Utils.Xaml.ExtendedListView
{
	/// <summary>
	/// Saved layout of one list column: which column, whether it shows, its place and its width.
	/// </summary>
	[DataContract]
	public class ListViewColumnSettings
	{
		[DataMember]
		public string? Id { get; set; }

		[DataMember]
		public bool IsVisible { get; set; }

		[DataMember]
		public int Order { get; set; }

		[DataMember]
		public double Width { get; set; }
	}
}
