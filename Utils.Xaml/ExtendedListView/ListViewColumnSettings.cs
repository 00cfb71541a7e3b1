namespace Utils.Xaml.ExtendedListView
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Saved state of one list column: which column, whether shown, its place and its width.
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
