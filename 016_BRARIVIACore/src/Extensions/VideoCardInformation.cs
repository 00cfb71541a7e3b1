namespace BRARIVIA.Core.Extensions
{
	/// <summary>
	/// One video controller as reported by Win32_VideoController.
	/// </summary>
	public sealed class VideoCardInformation( ulong adapterRAM, string caption, string description, string videoProcessor )
	{
		public ulong AdapterRAM { get; } = adapterRAM;
		public string Caption { get; } = caption;
		public string Description { get; } = description;
		public string VideoProcessor { get; } = videoProcessor;
	}
}
