namespace BetterImageProcessor
{
	/// <summary>
	/// Defines the quality used when resizing images
	/// </summary>
	public enum ResizeQuality:int
	{
		HighSpeed=1,
		Medium=2,
		HighQuality=3
	}
}
