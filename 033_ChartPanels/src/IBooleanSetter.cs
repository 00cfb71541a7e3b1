/// <summary>
/// One-method contract that passes a single bool to SetEnabled.
/// </summary>
internal interface IBooleanSetter
{
	void SetEnabled(bool p0);
}
