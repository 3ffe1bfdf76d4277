/*
 * Declares a result type whose status is read through getStatus.
 */
using GooglePlayGames.Native;
using GooglePlayGames.Native.PInvoke;

namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}
}
