namespace BRARIVIA.Core.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Linq;
	using System.Management;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using Utils.Common;
	using Utils.Common.Logging;
	using Utils.Common.SystemInformation;

	/// <summary>
	/// Provides information about the computer.
	/// </summary>
	public static partial class ComputerInformation
	{
		#region -- 字段 --

		/// <summary>
		/// 日志工具
		/// </summary>
		private static Logger _logger;

		#endregion

		#region -- 属性 --

		/// <summary>
		/// Operating system information.
		/// </summary>
		public static OSInformation OSInformation { get; private set; }

		/// <summary>
		/// CPU information.
		/// </summary>
		public static IEnumerable<CPUInformation> CPUInformation { get; private set; }

		/// <summary>
		/// Memory information.
		/// </summary>
		public static IEnumerable<MemoryInformation> MemoryInformation { get; private set; }

		/// <summary>
		/// Video card information.
		/// </summary>
		public static IEnumerable<VideoCardInformation> VideoCardInformation { get; private set; }

		/// <summary>
		/// Disks information.
		/// </summary>
		public static IEnumerable<DiskInformation> DiskInformation { get; private set; }

		/// <summary>
		/// Display information.
		/// </summary>
		public static DisplayInformation DisplayInformation { get; private set; }

		#endregion

		#region -- 方法 --

		#region LABEL: Initializing

		/// <summary>
		/// Initializes the computer information.
		/// </summary>
		/// <param name="logger">Logger to use.</param>
		/// <exception cref="ArgumentNullException"><paramref name="logger"/> is <c>null</c>.</exception>
		public static void Initialize( Logger logger )
		{
			// The logger is validated first because every failure path in the Get methods writes
			// through it.
			if ( logger is null )
			{
				throw new ArgumentNullException( nameof( logger ) );
			}

			_logger = logger;

			// The order matters only for logging. Every Get method can report failures through
			// _logger, which is already set at this point. Each property is filled once here, and
			// the Log methods read these cached values rather than querying again. LogSystemInfo
			// called before Initialize would find them null and end up in its catch block.
			OSInformation = GetOSInformation();
			CPUInformation = GetCPUInformation();
			MemoryInformation = GetMemoryInformation();
			VideoCardInformation = GetVideoCardInformation();
			DiskInformation = GetDiskInformation();
			DisplayInformation = GetDisplayInformation();
		}

		#endregion

		#region LABEL: Log

		/// <summary>
		/// Logs system information.
		/// </summary>
		/// <param name="logger">Logger.</param>
		public static void LogSystemInfo( this Logger logger )
		{
			try
			{
				LoggerHelper.LogInfo( logger, "Информация о системе:" );

				var entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
				var executingAssemblyName = entryAssembly?.GetName();
				// GetEntryAssembly can be null when hosted from unmanaged code. The
				// null-conditional operators then log an empty version instead of throwing.
				LoggerHelper.LogInfo( logger, $"Сборка: {executingAssemblyName?.Version}" );

				LogOSInfo( logger );

				LogCPUInfo( logger );

				LogMemoryInfo( logger );

				LogVideoCardsInfo( logger );

				LogDisksInfo( logger );

				LogDisplayInfo( logger );
			}
			catch ( Exception exc )
			{
				// Any failure in a sub-step is logged here, and the remaining sections are
				// skipped.
				LoggerHelper.LogError( logger, "Ошибка при получении информации о системе:", exc, true );
			}
			finally
			{
				// Runs on success and on error alike, marking the end of the system information
				// block in the log.
				LoggerHelper.LogInfo( logger, "Информация о системе:" );
			}
		}

		/// <summary>
		/// Logs operating system information.
		/// </summary>
		/// <param name="logger">Logger.</param>
		private static void LogOSInfo( Logger logger )
		{
			var osInfo = OSInformation;

			LoggerHelper.LogInfo( logger, "Операционная система:" );
			LoggerHelper.LogInfo( logger, "Заголовок: " + osInfo.Caption );
			LoggerHelper.LogInfo( logger, "Имя: " + osInfo.Name );
			LoggerHelper.LogInfo( logger, "Версия: " + osInfo.VersionString );
			LoggerHelper.LogInfo( logger, "Тип ОС: " + osInfo.OSType );
			LoggerHelper.LogInfo( logger, "Архитектура: " + osInfo.OSArchitectureText );
			LoggerHelper.LogInfo( logger, "Язык: " + osInfo.OSLanguage );
			LoggerHelper.LogInfo( logger, $"Service Pack (основная версия): {osInfo.ServicePackMajorVersion}" );
			LoggerHelper.LogInfo( logger, $"Service Pack (дополнительная версия): {osInfo.ServicePackMinorVersion}" );
			LoggerHelper.LogInfo( logger, "Статус: " + osInfo.Status );
			LoggerHelper.LogInfo( logger, $"Свободная физическая память: {osInfo.FreePhysicalMemory}" );
			LoggerHelper.LogInfo( logger, $"Свободное виртуальное пространство памяти: {osInfo.FreeVirtualMemory}" );
			LoggerHelper.LogInfo( logger, $"IsVcRedist2013Installed:           {osInfo.IsVcRedist2013Installed}" );
			LoggerHelper.LogInfo( logger, $"IsVcRedist2015Installed:           {osInfo.IsVcRedist2015Installed}" );
			LoggerHelper.LogInfo( logger, $"VcRedist2019BundleVersion:         {osInfo.VcRedist2019BundleVersion}" );
			LoggerHelper.LogInfo( logger, "Местное время: {0}", TimeZoneInfo.Local.DisplayName );
		}

		/// <summary>
		/// Logs CPU information.
		/// </summary>
		/// <param name="logger">Logger.</param>
		private static void LogCPUInfo( Logger logger )
		{
			foreach ( var cpuInfo in CPUInformation )
			{
				LoggerHelper.LogInfo( logger, $"ЦП:" );
				LoggerHelper.LogInfo( logger, $"Имя: {cpuInfo.Name}" );
				LoggerHelper.LogInfo( logger, $"Число ядер: {cpuInfo.NumberOfCores}" );
				// The processorId field holds MaxClockSpeed, as filled in by GetCPUInformation, so
				// this line logs the clock value under the frequency label.
				LoggerHelper.LogInfo( logger, $"Тактовая частота (Гц): {cpuInfo.ProcessorId}" );
			}
		}

		/// <summary>
		/// Logs memory information.
		/// </summary>
		/// <param name="logger">Logger.</param>
		private static void LogMemoryInfo( Logger logger )
		{
			LoggerHelper.LogInfo( logger, "Память:" );

			foreach ( var memoryInfo in MemoryInformation )
			{
				// Capacity is in bytes and is divided by 1024³ to give gigabytes with one decimal.
				// For example, 17179869184 bytes logs as "16.0 GB".
				LoggerHelper.LogInfo( logger, "{0}: {1:N1} GB, {2} Mhz", memoryInfo.BankLabel, memoryInfo.Capacity / ( 1024d * 1024 * 1024 ), memoryInfo.Speed );
			}
		}

		/// <summary>
		/// Logs video cards information.
		/// </summary>
		/// <param name="logger">Logger.</param>
		private static void LogVideoCardsInfo( Logger logger )
		{
			foreach ( var cardInfo in VideoCardInformation )
			{
				LoggerHelper.LogInfo( logger, $"Видеокарта:" );
				LoggerHelper.LogInfo( logger, $"Объем памяти: {cardInfo.AdapterRAM}" );
				LoggerHelper.LogInfo( logger, $"Имя: {cardInfo.Caption}" );
				LoggerHelper.LogInfo( logger, $"Описание: {cardInfo.Description}" );
				LoggerHelper.LogInfo( logger, $"Видеопроцессор: {cardInfo.VideoProcessor}" );
			}
		}

		/// <summary>
		/// Logs disks information.
		/// </summary>
		/// <param name="logger">Logger.</param>
		private static void LogDisksInfo( Logger logger )
		{
			LoggerHelper.LogInfo( logger, "Дисковое пространство:" );

			foreach ( var diskInfo in DiskInformation )
			{
				// Size is also divided by 1024³. For example, a size of 500107862016 bytes logs as
				// about 465.8 GB. The doubled braces produce literal braces in the formatted text.
				LoggerHelper.LogInfo( logger, "Диск - {{ Id: {0}, Интерфейс: {1}, Производитель: {2}, Модель: {3}, Серийный номер: {4}, Объем памяти: {5:N1} GB }}", diskInfo.DeviceID, diskInfo.InterfaceType, diskInfo.Manufacturer, diskInfo.Model, diskInfo.SerialNumber, diskInfo.Size / ( 1024d * 1024 * 1024 ) );
			}
		}

		/// <summary>
		/// Logs display information.
		/// </summary>
		/// <param name="logger">Logger.</param>
		private static void LogDisplayInfo( Logger logger )
		{
			const int FORMATTING_COL_PAD = 24;

			LoggerHelper.LogInfo( logger, "Параметры отображения:" );
			var displayInfo = DisplayInformation;
			LoggerHelper.LogInfo( logger, LabelFormat( "Пиксели на дюйм (X):", FORMATTING_COL_PAD ), displayInfo.DpiX );
			LoggerHelper.LogInfo( logger, LabelFormat( "Пиксели на дюйм (Y):", FORMATTING_COL_PAD ), displayInfo.DpiY );
			LoggerHelper.LogInfo( logger, LabelFormat( "Границы отсечения:", FORMATTING_COL_PAD ), displayInfo.VisibleClipBounds );

			var index = 0;
			foreach ( ScreenInformation screenInfo in displayInfo.Screens )
			{
				// The pre-increment numbers the screens from 1.
				LoggerHelper.LogInfo( logger, $"Экран {++index}:" );
				LoggerHelper.LogInfo( logger, LabelFormat( "Первичный:", FORMATTING_COL_PAD ), screenInfo.Primary );
				LoggerHelper.LogInfo( logger, LabelFormat( "Имя:", FORMATTING_COL_PAD ), screenInfo.DeviceName );
				LoggerHelper.LogInfo( logger, LabelFormat( "Рабочая область:", FORMATTING_COL_PAD ), screenInfo.WorkingArea );
				LoggerHelper.LogInfo( logger, LabelFormat( "Информация о границах:", FORMATTING_COL_PAD ), screenInfo.Bounds );
			}
		}

		/// <summary>
		/// Formats the label.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="padCount">Pad count.</param>
		/// <returns><paramref name="label"/> proper formatted for log.</returns>
		public static string LabelFormat( this string label, int padCount = 24 ) => label.PadLeft( padCount ) + " ";

		#endregion

		#region LABEL: Private

		/// <summary>
		/// 获取一个 <see cref="ManagementObjectCollection"/> 并解析每个对象以将其转换为 <typeparamref name="TResult"/> 的专用方法.
		/// </summary>
		/// <typeparam name="TResult">解析后的类型。</typeparam>
		/// <param name="scope">指定对象的范围或命名空间的可选参数.</param>
		/// <param name="query">传递给 <see cref="ManagementObjectSearcher"/> 的查询.</param>
		/// <param name="transformation">为给定的 <see cref="ManagementBaseObject"/> 返回 TResult 的可选解析函数.</param>
		private static IEnumerable<TResult> ExecuteManagementBaseQuery<TResult>( string scope, string query, Func<ManagementBaseObject, TResult> transformation )
		{
			try
			{
				using var searcher = new ManagementObjectSearcher( scope, query );
				using var queryResults = searcher.Get();
				var index = 0;
				// The array is sized from Count before enumerating, so each transformed object
				// fills one slot in query order. An empty result gives an empty array, not null.
				// Any exception, including one thrown by the transformation for a single object,
				// discards every result and yields an empty sequence.
				var results = new TResult[queryResults.Count];
				foreach ( ManagementBaseObject queryResult in queryResults )
				{
					results[index] = transformation( queryResult );
					index++;
				}

				return results;
			}
			catch ( Exception exc )
			{
				// This uses the logger stored by Initialize, so every query helper must run only
				// after _logger has been assigned. That is why Initialize stores the logger before
				// it calls any Get method.
				LoggerHelper.LogError( _logger, "Ошибка получения информации об оборудовании:", exc, true );
				return Enumerable.Empty<TResult>();
			}
		}

		#endregion

		#region GET INFO

		/// <summary>
		/// Gets information about operating system.
		/// </summary>
		/// <returns>The <see cref="OSInformation"/>.</returns>
		private static OSInformation GetOSInformation()
		{
			try
			{
				using var searcher = new ManagementObjectSearcher( null, "SELECT * FROM Win32_OperatingSystem" );
				using var queryResults = searcher.Get();
				using var mboOs = queryResults
						.OfType<ManagementBaseObject>()
						.FirstOrDefault();

				// With no Win32_OperatingSystem instance, a default OSInformation is returned so
				// callers never receive null.
				if ( mboOs is null )
				{
					return new OSInformation();
				}

				var language = $"{mboOs[ "OSLanguage" ]}";
				var status = $"{mboOs[ "Status" ]}";
				var osInformation = Environment.OSVersion;
				var vcRedist2019BundleVersion = GetVcRedist2019BundleVersion();
				var architecture = GetOSArchitecture();
				var caption = $"{mboOs[ "Caption" ]}";
				var servicePack = osInformation.ServicePack;
				var productKey = GetProductKey();

				// The service pack part is included only when it is non-blank. This avoids a
				// double space in strings like "caption x64 - language".
				var versionString = !servicePack.IsNullOrWhiteSpace()
					? $"{caption} {architecture} {servicePack} - {language}"
					: $"{caption} {architecture} - {language}";

				var osInfo = new OSInformation(
					caption,
					$"{mboOs[ "Name" ]}",
					$"{mboOs[ "OSArchitecture" ]}",
					status,
					$"{mboOs[ "Version" ]}",
					$"{mboOs[ "InstallDate" ]}",
					$"{mboOs[ "FreePhysicalMemory" ]}".ToUInt64() ?? 0,
					$"{mboOs[ "FreeVirtualMemory" ]}".ToUInt64() ?? 0,
					language,
					osInformation.Version.Major,
					osInformation.Version.Minor,
					servicePack,
					$"{mboOs[ "ServicePackMajorVersion" ]}".ToInt32() ?? 0,
					$"{mboOs[ "ServicePackMinorVersion" ]}".ToInt32() ?? 0,
					osInformation.Version.Build,
					versionString,
					productKey != null,
					productKey ?? "N/A",
					IsVcRedist2013Installed(),
					IsVcRedist2015Installed(),
					vcRedist2019BundleVersion != null,
					vcRedist2019BundleVersion,
					architecture
				);

				return osInfo;
			}
			catch ( Exception exc )
			{
				LoggerHelper.LogError( _logger, "Ошибка получения информации об ОС:", exc, true );
				// Any failure while building the record, including registry reads, also falls back
				// to a default object, so the logging code can read the properties without
				// checking for null.
				return new OSInformation();
			}
		}

		/// <summary>
		/// 确定 Visual C++ 2015 Redist x64 是否已安装.
		/// </summary>
		/// <returns><see langword="true"/> if Visual C++ 2015 Redist 64-bit is installed; <see langword="false"/> otherwise.</returns>
		private static bool IsVcRedist2015Installed()
		{
			// The runtime flavour checked follows the OS bitness, not the bitness of this process.
			return Environment.Is64BitOperatingSystem
				? DoesInstallRegistryKeyExist( @"14.0\VC\Runtimes\x64" )
				: DoesInstallRegistryKeyExist( @"14.0\VC\Runtimes\x86" );
		}

		/// <summary>
		/// 确定是否安装了 Visual C++ 2013 Redist x64。
		/// </summary>
		/// <returns><see langword="true"/> if Visual C++ 2013 Redist 64-bit is installed; <see langword="false"/> otherwise.</returns>
		private static bool IsVcRedist2013Installed()
		{
			return Environment.Is64BitOperatingSystem
				? DoesInstallRegistryKeyExist( @"12.0\VC\Runtimes\x64" )
				: DoesInstallRegistryKeyExist( @"12.0\VC\Runtimes\x86" );
		}

		/// <summary>
		/// Get the version of the Visual C++ 2019 Redist installed.
		/// </summary>
		/// <returns>The version of the Visual C++ 2019 Redist installed in the following format: Major.Minor.Build.Revision.</returns>
		public static string GetVcRedist2019BundleVersion()
		{
			var rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"Installer\Dependencies", false );
			if ( rk is null )
			{
				return null;
			}

			var packageNameToFind = Environment.Is64BitOperatingSystem
				? "Microsoft.VS.VC_RuntimeAdditionalVSU_amd64,v14"
				: "Microsoft.VS.VC_RuntimeAdditionalVSU_x86,v14";

			foreach ( string dependency in rk.GetSubKeyNames() )
			{
				// Only the prefix for the OS bitness is searched, so on a 64-bit OS only the amd64
				// package counts and the x86 one is ignored.
				if ( !dependency.StartsWithInvariant( packageNameToFind ) )
				{
					continue;
				}

				// A matching key name is expected to hold five comma-separated fields, and the
				// fourth field (index 3) is returned as the version. Names with any other field
				// count are skipped. When no key matches, the result is null, which
				// GetOSInformation turns into a false "installed" flag.
				var versionPublishToken = dependency.Split( ',' );
				if ( versionPublishToken.Length != 5 )
				{
					continue;
				}

				return versionPublishToken[3];
			}

			return null;
		}

		/// <summary>
		/// 确定是否存在指定架构的一组已知注册表键
		/// </summary>
		/// <param name="registryKeyArchitecture">architecture to check</param>
		/// <returns>bool - <see langword="true"/> if key exists, <see langword="false"/> if it does not</returns>
		private static bool DoesInstallRegistryKeyExist( string registryKeyArchitecture )
		{
			// Installation is judged only by whether the key exists; its values are not read. The
			// key is opened read-only.
			return Microsoft.Win32.Registry.LocalMachine.OpenSubKey( $@"SOFTWARE\Microsoft\VisualStudio\{registryKeyArchitecture}", false ) is not null;
		}

		/// <summary>
		/// 确定操作系统的架构
		/// </summary>
		/// <returns>string - "x64" if the operating system is 64-bit, "x32" otherwise</returns>
		private static string GetOSArchitecture()
		{
			return Environment.Is64BitOperatingSystem ? "x64" : "x32";
		}

		/// <summary>
		/// Determines if any of the strings in the array return true after using the Contains() method.
		/// </summary>
		/// <param name="target">WMI object Class type to query</param>
		/// <param name="query">Array of non-user configurable properties to query</param>
		/// <param name="manufacturer">Array of Manufacturer names to search for</param>
		/// <returns>-1 if none of the Manufacturer states match, or the index of the matching entry in the Manufacturer array (use the index to return the name from that array)</returns>
		private static int GetIndexFromManufacturerStringsInVideoCardArray( string target, string[] query, string[] manufacturer )
		{
			using var objSearcher = new ManagementObjectSearcher( "Select * from " + target );
			using var objCollection = objSearcher.Get();

			foreach ( ManagementBaseObject o in objCollection )
			{
				foreach ( var str in query )
				{
					// Values are lower-cased before matching, so the manufacturer entries must be
					// given in lower case to ever match. The first matching object, property and
					// manufacturer wins, in that order.
					var value = o[ str ]?.ToString()?.ToLower();
					if ( value is null )
					{
						continue;
					}

					for ( var index = 0; index < manufacturer.Length; index++ )
					{
						if ( value.Contains( manufacturer[ index ] ) )
						{
							return index;
						}
					}
				}
			}

			// -1 means no property of any returned object contained any of the names.
			return -1;
		}

		#endregion

		/// <summary>
		/// Gets information about CPUs.
		/// </summary>
		/// <returns>The <see cref="CPUInformation"/>.</returns>
		private static IEnumerable<CPUInformation> GetCPUInformation() => ExecuteManagementBaseQuery( null, "SELECT * FROM Win32_Processor", mbo => new CPUInformation( name: $"{mbo[ "Name" ]}",
			numberOfCores: $"{mbo[ "NumberOfCores" ]}".ToInt32() ?? 0, processorId: $"{mbo[ "MaxClockSpeed" ]}" ) );

		/// <summary>
		/// Gets information about memory particles.
		/// </summary>
		/// <returns>The <see cref="MemoryInformation"/>.</returns>
		private static IEnumerable<MemoryInformation> GetMemoryInformation() => ExecuteManagementBaseQuery( null, "SELECT * FROM Win32_PhysicalMemory", mbo => new MemoryInformation( bankLabel: $"{mbo[ "BankLabel" ]}",
			capacity: $"{mbo[ "Capacity" ]}".ToUInt64() ?? 0, speed: $"{mbo[ "Speed" ]}".ToUInt64() ?? 0 ) );

		/// <summary>
		/// Gets information about video cards.
		/// </summary>
		/// <returns>The <see cref="VideoCardInformation"/>.</returns>
		private static IEnumerable<VideoCardInformation> GetVideoCardInformation() => ExecuteManagementBaseQuery( null, "SELECT * FROM Win32_VideoController", mbo =>
										   {
											   var adapterRam = $"{mbo[ "AdapterRAM" ]}".ToUInt64() ?? 0;
											   var caption = $"{mbo[ "Caption" ]}";
											   var description = $"{mbo[ "Description" ]}";
											   var videoProcessor = $"{mbo[ "VideoProcessor" ]}";

											   return new VideoCardInformation( adapterRAM: adapterRam, caption: caption, description: description,
												   videoProcessor: videoProcessor );
										   } );

		/// <summary>
		/// Gets information about disks.
		/// </summary>
		/// <returns>The <see cref="DiskInformation"/>.</returns>
		private static IEnumerable<DiskInformation> GetDiskInformation() => ExecuteManagementBaseQuery( null, @"SELECT * FROM Win32_DiskDrive", mbo =>
								{
									var deviceID = $"{mbo[ "DeviceID" ]}";
									var interfaceType = $"{mbo[ "InterfaceType" ]}";
									var manufacturer = $"{mbo[ "Manufacturer" ]}";
									var model = $"{mbo[ "Model" ]}";
									var serialNumber = $"{mbo[ "SerialNumber" ]}";
									var size = $"{mbo[ "Size" ]}".ToUInt64() ?? 0;

									return new DiskInformation( deviceID: deviceID, interfaceType: interfaceType,
										manufacturer: manufacturer, model: model, serialNumber: serialNumber,
										size: size );
								} );

		/// <summary>
		/// Gets display information.
		/// </summary>
		/// <returns>The <see cref="DisplayInformation"/>.</returns>
		private static DisplayInformation GetDisplayInformation()
		{
			DisplayInformation displayInformation;
			// A Graphics for a zero window handle gives the desktop's DPI and clip bounds. It is
			// disposed once the values are copied out.
			using ( var gfxInfo = Graphics.FromHwnd( IntPtr.Zero ) )
			{
				var dpiX = gfxInfo.DpiX;
				var dpiY = gfxInfo.DpiY;
				var visibleClipBounds = gfxInfo.VisibleClipBounds;
				// The screens are copied into an array, so later changes to the monitor setup do
				// not affect the stored snapshot.
				displayInformation = new DisplayInformation( dpiX: dpiX, dpiY: dpiY, visibleClipBounds: visibleClipBounds, screens: Screen.AllScreens.Select( s => new ScreenInformation( s.Primary, s.DeviceName, s.WorkingArea, s.Bounds ) ).ToArray() );
			}

			return displayInformation;
		}

		/// <summary>
		/// <para>Updates the process icon (not the window icon).</para>
		/// </summary>
		/// <param name="process">Process.</param>
		/// <param name="path">Path to icon.</param>
		public static void SetProcessIcon( this Process process, string path )
		{
			if ( process is null )
			{
				throw new ArgumentNullException( nameof( process ) );
			}

			if ( path is null )
			{
				throw new ArgumentNullException( nameof( path ) );
			}

			_ = new Icon( path );
			// Message 0x0080 is sent twice: wParam 0 sets the small icon and wParam 1 the large
			// one, each from a fresh Icon built from the same path. A missing or unreadable file
			// throws from the Icon constructor before any message is sent. The process must have a
			// main window, since MainWindowHandle is the target of both calls.
			_ = SendMessage( process.MainWindowHandle, 0x0080, 0, new Icon( path ).Handle );
			_ = GetLastError();
			_ = SendMessage( process.MainWindowHandle, 0x0080, 1, new Icon( path ).Handle );
		}

		/// <summary>
		/// Sends the message.
		/// </summary>
		/// <param name="hwnd">hwnd.</param>
		/// <param name="message">Message.</param>
		/// <param name="wParam">W parameter.</param>
		/// <param name="lParam">L parameter.</param>
		/// <returns>System.Int32.</returns>
		[DllImport( "user32.dll" )]
		public static extern int SendMessage( IntPtr hwnd, int message, int wParam, IntPtr lParam );

		/// <summary>
		/// Gets the last error.
		/// </summary>
		/// <returns>System.UInt32.</returns>
		[DllImport( "kernel32.dll" )]
		public static extern uint GetLastError();

		#endregion
	}
}
