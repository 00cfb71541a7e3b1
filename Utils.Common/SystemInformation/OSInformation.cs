/*
 * Holds a snapshot of operating system facts: name, version parts, service pack, memory, language,
 * product key and whether certain runtime redistributables are present. The long constructor fixes
 * every get-only value at once, so a caller must pass all 23 in this order. The empty constructor
 * leaves them at their defaults (null strings, zero numbers, false flags), with no way to set them
 * later. Only the last three properties can be changed after construction.
 */
namespace Utils.Common.SystemInformation
{
	/// <summary>
	/// What is known of the operating system.
	/// </summary>
	public class OSInformation
	{
		public OSInformation()
		{
		}

		/// <summary>
		/// Many neighbouring parameters share a type (strings, ints, bools), so swapping two still
		/// compiles; named arguments keep calls checkable. The two architecture strings come first
		/// and last.
		/// </summary>
		public OSInformation(string caption, string name, string osArchitectureText, string status, string version, string installDate,
			ulong freePhysicalMemory, ulong freeVirtualMemory, string osLanguage, int versionMajor, int versionMinor, string servicePack,
			int servicePackMajorVersion, int servicePackMinorVersion, int buildNumber, string versionString, bool hasProductKey, string productKey,
			bool isVcRedist2013Installed, bool isVcRedist2015Installed, bool isVcRedist2019Installed, string vcRedist2019BundleVersion, string osArchitecture)
		{
			Caption = caption;
			Name = name;
			OSArchitectureText = osArchitectureText;
			Status = status;
			Version = version;
			InstallDate = installDate;
			FreePhysicalMemory = freePhysicalMemory;
			FreeVirtualMemory = freeVirtualMemory;
			OSLanguage = osLanguage;
			VersionMajor = versionMajor;
			VersionMinor = versionMinor;
			ServicePack = servicePack;
			ServicePackMajorVersion = servicePackMajorVersion;
			ServicePackMinorVersion = servicePackMinorVersion;
			BuildNumber = buildNumber;
			// Kept apart from Version and the numeric version parts; nothing keeps them
			// consistent.
			VersionString = versionString;
			// HasProductKey and ProductKey are set independently; a key may be present while the
			// flag is false, or the reverse.
			HasProductKey = hasProductKey;
			ProductKey = productKey;
			IsVcRedist2013Installed = isVcRedist2013Installed;
			IsVcRedist2015Installed = isVcRedist2015Installed;
			IsVcRedist2019Installed = isVcRedist2019Installed;
			VcRedist2019BundleVersion = vcRedist2019BundleVersion;
			OSArchitecture = osArchitecture;
		}

		public string Caption { get; }

		public string Name { get; }

		/// <summary>
		/// The architecture as the system names it ("64-bit").
		/// </summary>
		public string OSArchitectureText { get; }

		public string Status { get; }

		public string Version { get; }

		public string InstallDate { get; }

		public ulong FreePhysicalMemory { get; }

		public ulong FreeVirtualMemory { get; }

		public string OSLanguage { get; }

		public int VersionMajor { get; }

		public int VersionMinor { get; }

		public string ServicePack { get; }

		public int ServicePackMajorVersion { get; }

		public int ServicePackMinorVersion { get; }

		public int BuildNumber { get; }

		public string VersionString { get; }

		public bool HasProductKey { get; }

		public string ProductKey { get; }

		public bool IsVcRedist2013Installed { get; }

		public bool IsVcRedist2015Installed { get; }

		public bool IsVcRedist2019Installed { get; }

		public string VcRedist2019BundleVersion { get; }

		/// <summary>
		/// The architecture as "x64" or "x32".
		/// </summary>
		public string OSArchitecture { get; }

		// No caller fills these: they stay unknown unless set.
		public string OSType { get; set; }

		public bool IsVirtual { get; set; }

		public string VirtualMachineType { get; set; }
	}
}
