namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// The type of video captured.
	/// </summary>
	public enum VideoCaptureMode
	{
		/// <summary>
		/// Unknown capture mode.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// A game recorded the video and saved it to a path specified by the user.
		/// </summary>
		File = 0,

		/// <summary>
		/// A game streamed the video directly to YouTube or a similar service.
		/// </summary>
		Stream = 1
	}
}
