/// <summary>
/// Exposes one nullable string property for grid control settings, which callers can read and
/// write.
/// </summary>
internal interface GridControlStoreHost
{
	string? GridControlSettings { get; set; }
}
