/// <summary>
/// Holds one flag telling whether more than one item may be selected.
/// </summary>
sealed class SelectionOptions
{
	public bool MultiSelect { get; set; }
}
