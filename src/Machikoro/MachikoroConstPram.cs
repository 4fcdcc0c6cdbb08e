namespace Machikoro
{
	/// <summary>
	/// Fixed parameters of the client.
	/// </summary>
	public static class MachikoroConstPram
	{
		/// <summary>
		/// Seconds a banner image download may take: the connection time-out of the build
		/// (BuildConfig.TimeOutTime).
		/// </summary>
		public static float BANNER_IMAGE_TIMEOUT
		{
			get { return BuildConfig.TimeOutTime; }
		}
	}
}
