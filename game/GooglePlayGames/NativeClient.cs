/*
 * Delegate type for reporting progress on an ID, with a bool callback.
 */
using System;

namespace GooglePlayGames
{
	internal delegate void ReportProgress (string id, double progress, Action<bool> callback);
}
