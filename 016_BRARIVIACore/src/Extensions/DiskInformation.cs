namespace BRARIVIA.Core.Extensions
{
	/// <summary>
	/// One disk drive as reported by Win32_DiskDrive; Size is in bytes.
	/// </summary>
	public sealed class DiskInformation( string deviceID, string interfaceType, string manufacturer, string model, string serialNumber, ulong size )
	{
		public string DeviceID { get; } = deviceID;
		public string InterfaceType { get; } = interfaceType;
		public string Manufacturer { get; } = manufacturer;
		public string Model { get; } = model;
		public string SerialNumber { get; } = serialNumber;
		public ulong Size { get; } = size;
	}
}
