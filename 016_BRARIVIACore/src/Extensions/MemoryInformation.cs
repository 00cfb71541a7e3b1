namespace BRARIVIA.Core.Extensions
{
	/// <summary>
	/// One memory module as reported by Win32_PhysicalMemory; Capacity is in bytes.
	/// </summary>
	public sealed class MemoryInformation( string bankLabel, ulong capacity, ulong speed )
	{
		public string BankLabel { get; } = bankLabel;
		public ulong Capacity { get; } = capacity;
		public ulong Speed { get; } = speed;
	}
}
