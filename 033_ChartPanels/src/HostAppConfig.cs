/*
 * Supplies product identity (names, links and version text) to the docking host through
 * IDockingHostAppConfig and to the rest of the program through IProductInfo. The named properties
 * are protobuf members and start with built-in defaults. The constructor fixes a version string
 * and a random id for each instance. GetBuildDate returns whatever SetVersionSuffix stored, so
 * VersionName is complete only after that call.
 */
using System.Reflection;

using BRARIVIA.Docking;
using BRARIVIA.Localization;

using ProtoBuf;

#region [.class: HostAppConfig.]

[ProtoContract]
sealed class HostAppConfig : IProductInfo, IDockingHostAppConfig {

  readonly string appVersion;
  readonly string startupId;

  public HostAppConfig() {
    // Setup application properties.
    Version? version = (Assembly.GetEntryAssembly() ?? GetType().Assembly).GetName().Version;
    // Four dotted parts, for example 1.2.3.4.
    this.appVersion = $"{version!.Major}.{version.Minor}.{version.Build}.{version.Revision}";
    // Format "N" gives 32 hex digits without hyphens; GetAuthor returns it.
    this.startupId = Guid.NewGuid().ToString(@"N");
  }

  private string? programName;

  public string GetDescription() {
    return this.appVersion;
  }

  public string GetBuildDate() {
    return this.programName!;
  }

  public void SetVersionSuffix(string programName) {
    this.programName = programName;
  }

  public string VersionName => GetDescription() + " (x64 Bit) " + GetBuildDate();

  public string GetAuthor() {
    return this.startupId;
  }

  /// <summary>
  /// Protobuf tag numbers identify fields in serialized data. Changing or reusing one breaks
  /// reading what was saved with the old numbering.
  /// </summary>
  [ProtoMember(1)]
  public string? Id { get; set; } = "00000000-0000-0000-0000-000000000000";

  [ProtoMember(2)]
  public string? ProgramName { get; set; } = "Corvax-TAS";

  [ProtoMember(3)]
  public string? ShortName { get; set; } = "Corvax-TAS";

  [ProtoMember(4)]
  public string? CompanyName { get; set; } = "Corvax";

  [ProtoMember(5)]
  public string? Logo { get; set; } = "https://corvax.example/corvax";

  [ProtoMember(6)]
  public string? Url { get; set; } = "https://corvax.example";

  [ProtoMember(7)]
  public string? Copyright { get; set; }

  [ProtoMember(8)]
  public string? Description { get; set; } = "Corvax";

  [ProtoMember(9)]
  public byte[]? IconBytes { get; set; }

  /// <summary>
  /// Returns the localized platform news URL text.
  /// </summary>
  public string GetLicense() {
    return Strings.PlatformNewsUrl;
  }

  // The support link the main menu opens: the product's site.
  public string GetSupportLink() => this.Url!;

  string IDockingHostAppConfig.ApplicationName => this.ProgramName!;
  string IDockingHostAppConfig.ApplicationShortName => this.ShortName!;

  // What the program's dialogs and paths read through IProductInfo: captions take the program
  // name, the path variable and the connectors' descriptions the short name.
  public string GetProductName() => this.ProgramName!;
  public string GetApplicationName() => this.ProgramName!;
  string IProductInfo.__n1508e6bc9c6c7a4237392f83() => this.ShortName!;
}

#endregion
