namespace BRARIVIA.Core.Extensions
{
	/// <summary>
	/// One processor as reported by Win32_Processor.
	/// </summary>
	public sealed class CPUInformation( string name, int numberOfCores, string processorId )
	{
		public string Name { get; } = name;
		public int NumberOfCores { get; } = numberOfCores;
		public string ProcessorId { get; } = processorId;
	}
}
