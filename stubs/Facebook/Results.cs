// Stand-in for the Facebook SDK's result interfaces (Facebook.Unity.IResult and the kinds the game receives).
namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IAppLinkResult : IResult
	{
	}

	public interface IAppInviteResult : IResult
	{
	}
}
