/// <summary>
/// Sets a price scale's minimum, its maximum and its current value.
/// </summary>
internal interface IPriceScale
{
	void SetMinPrice(double price);

	void SetMaxPrice(double price);

	void SetValue(object value);
}
