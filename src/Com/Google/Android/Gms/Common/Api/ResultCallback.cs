/*
 * Callback contract that receives one result of a type constrained to Result.
 */
using GooglePlayGames.Native;
using GooglePlayGames.Native.PInvoke;

namespace Com.Google.Android.Gms.Common.Api
{
	public interface ResultCallback<R> where R : Result
	{
		void onResult(R result);
	}
}
