// Stand-in for the social sign-in library's FB, Constants, IResult and delegates: written from the
// game's calls, not from the library's source. There is no sign-in on this machine: Init completes,
// nobody is ever logged in, and there is no app link.
namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	/// <summary>The outcome of a call: an error, a cancel, or the raw answer.</summary>
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	/// <summary>The entry point: initialisation, the login state and the app link.</summary>
	public static class FB
	{
		/// <summary>An empty answer: no error, not cancelled, nothing in it.</summary>
		sealed class EmptyResult : IResult
		{
			public string Error { get { return null; } }
			public bool Cancelled { get { return false; } }
			public string RawResult { get { return ""; } }
		}

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }

		/// <summary>Completes at once and calls onInitComplete.</summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		/// <summary>The game was not opened from a link: answers an empty result.</summary>
		public static void GetAppLink(FacebookDelegate<IResult> callback) { callback?.Invoke(new EmptyResult()); }

		/// <summary>The calls for mobile platforms only.</summary>
		public static class Mobile
		{
			/// <summary>No deferred link: answers an empty result.</summary>
			public static void FetchDeferredAppLinkData(FacebookDelegate<IResult> callback) { callback?.Invoke(new EmptyResult()); }
		}
	}

	public static class Constants
	{
		/// <summary>False: this machine is not a phone.</summary>
		public static bool IsMobile { get { return false; } }
	}
}
