/// <summary>
/// Price of a product in one country, as parsed from a product's "rwpc" field.
/// </summary>
public class CountryPrice
{
	public string Price { get; set; }
	public string Country { get; set; }
	public string Currency { get; set; }
}
