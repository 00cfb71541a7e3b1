namespace BRARIVIA.Core.Extensions
{
	/// <summary>
	/// Operating system details gathered by <see cref="ComputerInformation"/>; the parameterless form is the
	/// empty record returned when they could not be read.
	/// </summary>
	public sealed class OSInformation
	{
		public OSInformation()
		{
		}

		public OSInformation( string caption, string name, string osArchitecture, string status, string version, string installDate,
			ulong freePhysicalMemory, ulong freeVirtualMemory, string osLanguage, int versionMajor, int versionMinor, string servicePack,
			int servicePackMajorVersion, int servicePackMinorVersion, int buildNumber, string versionString, bool hasProductKey, string productKey,
			bool isVcRedist2013Installed, bool isVcRedist2015Installed, bool isVcRedist2019BundleInstalled, string vcRedist2019BundleVersion,
			string osArchitectureText )
		{
			Caption = caption;
			Name = name;
			OSArchitecture = osArchitecture;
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
			VersionString = versionString;
			HasProductKey = hasProductKey;
			ProductKey = productKey;
			IsVcRedist2013Installed = isVcRedist2013Installed;
			IsVcRedist2015Installed = isVcRedist2015Installed;
			IsVcRedist2019BundleInstalled = isVcRedist2019BundleInstalled;
			VcRedist2019BundleVersion = vcRedist2019BundleVersion;
			OSArchitectureText = osArchitectureText;
		}

		public string Caption { get; }
		public string Name { get; }
		public string OSArchitecture { get; }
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
		public bool IsVcRedist2019BundleInstalled { get; }
		public string VcRedist2019BundleVersion { get; }
		public string OSArchitectureText { get; }

		/// <summary>
		/// The platform the process runs on.
		/// </summary>
		public PlatformID OSType { get; } = Environment.OSVersion.Platform;
	}
}
