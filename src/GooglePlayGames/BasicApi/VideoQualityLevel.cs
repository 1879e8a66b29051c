namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// The quality of the captured video.
	/// </summary>
	public enum VideoQualityLevel
	{
		/// <summary>
		/// Unknown capture mode.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// Capture the video at standard definition (SD), targeting a resolution of around 480p.
		/// </summary>
		SD = 0,

		/// <summary>
		/// Capture the video at high definition (HD), targeting a resolution of around 720p.
		/// </summary>
		HD = 1,

		/// <summary>
		/// Capture the video at extra high definition (XHD), targeting a resolution of around 1080p.
		/// </summary>
		XHD = 2,

		/// <summary>
		/// Capture the video at full high definition (FULLHD), targeting a resolution of around 1440p.
		/// </summary>
		FullHD = 3
	}
}
