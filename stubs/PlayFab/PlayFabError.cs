// Stand-in for the PlayFab SDK's error answer (PlayFabError, PlayFabErrorCode, PlayFabResultCommon).
namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		Success = 0,
		InvalidParams = 1000,
		AccountNotFound = 1001,
		AccountAlreadyLinked = 1011,
		LinkedAccountAlreadyClaimed = 1012,
		InvalidFacebookToken = 1013,
		AccountNotLinked = 1014,
		FacebookAPIError = 1143,
		NotAuthenticated = 1074,
		ServiceUnavailable = 1123
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public object CustomData;

		public override string ToString()
		{
			return Error + ": " + ErrorMessage;
		}
	}

	public class PlayFabResultCommon
	{
		/// The customData the request was given.
		public object CustomData;
	}
}
