/*
 * Declares a progress-reporting delegate that takes a completion callback, and a token client
 * offering email, access token, id token and rationale calls.
 */
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
	internal delegate void ReportProgress(string id, double progress, System.Action<bool> callback);

	internal interface TokenClient {

		string GetEmail();

		void GetEmail(System.Action<CommonStatusCodes, string> callback);

		string GetAccessToken();

		void GetIdToken(string serverClientId, System.Action<string> idTokenCallback);

		void SetRationale(string rationale);
	}
}
