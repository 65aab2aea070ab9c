// Stand-in for the Facebook SDK's result types (Facebook.Unity.IResult and the login, graph, share, app-request and pay results): the raw JSON answer, or an error, or a cancel.
namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IPayResult : IResult { }

	internal class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IPayResult
	{
		public Result(string rawResult, string error)
		{
			RawResult = rawResult;
			Error = error;
		}

		public string Error { get; private set; }
		public bool Cancelled { get { return false; } }
		public string RawResult { get; private set; }
	}
}
