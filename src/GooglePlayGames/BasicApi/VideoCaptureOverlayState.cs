namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// The state of the capture overlay.
	/// </summary>
	public enum VideoCaptureOverlayState
	{
		/// <summary>
		/// Information about the overlay (resulting from
		/// <see cref="IVideoClient.GetCaptureOverlayStateChangedEvent"/>) could not be determined
		/// </summary>
		Unknown = -1,
		/// <summary>
		/// The capture overlay UI buttons are visible.
		/// </summary>
		Shown = 1,
		/// <summary>
		/// Capture recording is active.
		/// </summary>
		Started = 2,
		/// <summary>
		/// Capture is stopped.
		/// </summary>
		Stopped = 3,
		/// <summary>
		/// The capture overlay is no longer shown.
		/// </summary>
		Dismissed = 4
	}
}
