namespace Ixtezo.Sycle
{
	/// <summary>
	/// Power and heart-rate zones; the value is the index into the zone arrays.
	/// </summary>
	public enum Zone
	{
		Zone1 = 0,
		Zone2 = 1,
		Zone3 = 2,
		Zone4 = 3,
		Zone5 = 4,
		Zone6 = 5
	}
}
