/*
 * Delegate for reporting progress on an id, with a callback that receives a bool result.
 */
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
			internal delegate void ReportProgress (string id,
		                                       double progress,
		                                       System.Action<bool> callback);
}
