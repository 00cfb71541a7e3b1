/*
 * Immutable records of the machine's hardware: the processor, memory modules, video cards, disks
 * and displays, with screens nested inside the display record. Each record is a set of get-only
 * values fixed by its constructor. Nothing here reads the hardware; values are stored exactly as
 * the caller passes them, with no checks or conversions.
 */
namespace Utils.Common.SystemInformation
{
	using System.Drawing;

	public class CPUInformation
	{
		public CPUInformation(string name, int numberOfCores, string processorId)
		{
			Name = name;
			NumberOfCores = numberOfCores;
			ProcessorId = processorId;
		}

		public string Name { get; }

		public int NumberOfCores { get; }

		public string ProcessorId { get; }
	}

	public class MemoryInformation
	{
		public MemoryInformation(string bankLabel, ulong capacity, ulong speed)
		{
			BankLabel = bankLabel;
			Capacity = capacity;
			Speed = speed;
		}

		public string BankLabel { get; }

		/// <summary>
		/// In bytes.
		/// </summary>
		public ulong Capacity { get; }

		/// <summary>
		/// In MHz.
		/// </summary>
		public ulong Speed { get; }
	}

	public class VideoCardInformation
	{
		public VideoCardInformation(ulong adapterRAM, string caption, string description, string videoProcessor)
		{
			AdapterRAM = adapterRAM;
			Caption = caption;
			Description = description;
			VideoProcessor = videoProcessor;
		}

		public ulong AdapterRAM { get; }

		public string Caption { get; }

		public string Description { get; }

		public string VideoProcessor { get; }
	}

	public class DiskInformation
	{
		public DiskInformation(string deviceID, string interfaceType, string manufacturer, string model, string serialNumber, ulong size)
		{
			DeviceID = deviceID;
			InterfaceType = interfaceType;
			Manufacturer = manufacturer;
			Model = model;
			SerialNumber = serialNumber;
			Size = size;
		}

		public string DeviceID { get; }

		public string InterfaceType { get; }

		public string Manufacturer { get; }

		public string Model { get; }

		public string SerialNumber { get; }

		/// <summary>
		/// In bytes.
		/// </summary>
		public ulong Size { get; }
	}

	public class DisplayInformation
	{
		/// <summary>
		/// The screens array is kept, not copied, so later changes to its elements show through
		/// Screens; a null array stays null.
		/// </summary>
		public DisplayInformation(float dpiX, float dpiY, RectangleF visibleClipBounds, ScreenInformation[] screens)
		{
			DpiX = dpiX;
			DpiY = dpiY;
			VisibleClipBounds = visibleClipBounds;
			Screens = screens;
		}

		public float DpiX { get; }

		public float DpiY { get; }

		/// <summary>
		/// Floating-point bounds, unlike the whole-pixel rectangles of each screen.
		/// </summary>
		public RectangleF VisibleClipBounds { get; }

		public ScreenInformation[] Screens { get; }
	}

	public class ScreenInformation
	{
		/// <summary>
		/// Several screens can be passed with Primary set; nothing here enforces a single primary
		/// one.
		/// </summary>
		public ScreenInformation(bool primary, string deviceName, Rectangle workingArea, Rectangle bounds)
		{
			Primary = primary;
			DeviceName = deviceName;
			WorkingArea = workingArea;
			Bounds = bounds;
		}

		public bool Primary { get; }

		public string DeviceName { get; }

		/// <summary>
		/// Stored independently of Bounds; nothing checks that it lies within them.
		/// </summary>
		public Rectangle WorkingArea { get; }

		public Rectangle Bounds { get; }
	}
}
