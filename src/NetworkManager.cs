/*
 * Coordinates every client-side network step for the game: web API logins over HTTP, the socket
 * connection and zone login through RealServerManager, or an offline substitute through
 * FakeServerManager. Each public call checks the server mode and forwards to one of those two
 * managers. A login passes through a chain of MessageDispatcher events: the web login coroutine
 * posts Network.OnApiLogin, which starts Connect; the connected event then logs into a zone, and
 * the final OnLogin event resets the login state. The shared state lives on the singleton instance
 * and in static properties: the server mode, the login state, the auth tokens, the user name, the
 * disconnect reason and the selected ServerEnvironment. Init must run first, because it picks the
 * environment that every endpoint URL is built from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;
using UnityEngine;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Records why the socket connection dropped. ConnectionLostLogic reads it to choose between
/// resetting to the menu, showing an error popup and doing nothing.
/// </summary>
public enum DisconnectReason
{
	Manual = 0,
	Focus,
	Lost,
	Disciplined,
	RegisterAccount
}

/// <summary>
/// Chooses which server build the client targets. Only RC changes any request in this class: it
/// adds the rc_token parameter to the web login calls.
/// </summary>
public enum ServerDeployState
{
	/** Release candidates for QA. */
	RC,
	/** What eventually gets submitted to iTunes connect. */
	SUBMISSION,
	/** What you get on a fresh install. */
	RELEASE,
	/// <summary>
	/// An alias, so LIVE and RELEASE compare equal.
	/// </summary>
	LIVE = RELEASE
}

public class NetworkManager : SingletonManagerBase<NetworkManager>
{
	/// <summary>
	/// The result of an HTTP call as handed to callbacks. A status of -1 with null text means no
	/// response arrived, either because of a timeout or because there was no connection.
	/// </summary>
	public class WWWResponse
	{
		public int status;
		public string text;
	}

	public enum HTTPType
	{
		GET = 0,
		POST,
		PUT,
		DELETE
	}

	/// <summary>
	/// Tracks which login flow is in progress. Connect and event handlers branch on it, and
	/// OnLoginEvent or OnSfsLoginEvent put it back to None.
	/// </summary>
	public enum LoginState
	{
		None = 0,
		Game,
		CreateAccount,
		SwitchServer
	}

	/// <summary>
	/// Relative paths appended to the web API base URL. The login value also doubles as the JSON
	/// key of the game auth token and as the login command name in OnJsonMsgReceived.
	/// </summary>
	private const string ENDPOINT_LOGIN = "login";
	private const string ENDPOINT_GAME_AUTH_TOKEN = "game_auth_token";
	private const string ENDPOINT_GET_SERVER_FOR_CREATE_ACCOUNT = "available_game_servers";
	private const string ENDPOINT_PASSWORD_RESET = "password_reset";
	private const string ENDPOINT_DEV_LOGIN = "developer_login";
	/// <summary>
	/// These three are string.Format templates. For example, redeeming code ABC fills {0} to give
	/// the services base URL followed by code_service/codes/ABC/redeem.
	/// </summary>
	private const string ENDPOINT_RESEND_PARENT_EMAIL = "game_account/{0}/resend_activation_email/{1}";
	private const string ENDPOINT_UPDATE_PARENT_EMAIL = "game_account/{0}/user/{1}";
	private const string ENDPOINT_REDEEM_CODE = "code_service/codes/{0}/redeem";

	public static bool IsRealServerMode { get { return instance._serverMode == ServerMode.RealServer; } }
	public static bool IsFakeServerMode { get { return instance._serverMode == ServerMode.FakeServer; } }
	/// <summary>
	/// Asks whichever manager matches the current server mode, so the answer changes as soon as
	/// _serverMode changes.
	/// </summary>
	public static bool IsConnected { get { return IsRealServerMode ? RealServerManager.instance.IsConnected : FakeServerManager.instance.IsConnected; } }
    public static bool IsLoggedIn { get { return IsRealServerMode ? RealServerManager.instance.IsLoggedIn : FakeServerManager.instance.IsLoggedIn; } }
	/// <summary>
	/// True from the moment a login flow sets _state until OnLoginEvent or OnSfsLoginEvent resets
	/// it to None. It returns false rather than throwing when the singleton does not exist yet.
	/// </summary>
	public static bool IsLoggingIn { get { return (instance == null) ? false : (instance._state != LoginState.None); } }

    #region Endpoints
    /// <summary>
    /// These URLs are built from _webAPIURL, which stays empty until SetConfig runs in Init.
    /// Reading them earlier yields only the relative path.
    /// </summary>
    private static string EndpointLoginUrl { get { return instance._webAPIURL + ENDPOINT_LOGIN; } }
    private static string EndpointGameAuthTokenUrl { get { return instance._webAPIURL + ENDPOINT_GAME_AUTH_TOKEN; } }
    private static string EndpointAvailableGameServersUrl { get { return instance._webAPIURL + ENDPOINT_GET_SERVER_FOR_CREATE_ACCOUNT; } }
    private static string EndpointPasswordResetUrl { get { return instance._webAPIURL + ENDPOINT_PASSWORD_RESET; } }
    private static string EndpointDeveloperLogin { get { return instance._webAPIURL + ENDPOINT_DEV_LOGIN; } }

    private static string EndpointResendParentEmail { get { return instance._webAPIURL + ENDPOINT_RESEND_PARENT_EMAIL; } }
    private static string EndpointUpdateParentEmail { get { return instance._webAPIURL + ENDPOINT_UPDATE_PARENT_EMAIL; } }
    /// <summary>
    /// The only endpoint built on the web services base URL rather than the web API base URL.
    /// </summary>
    private static string EndpointRedeemCode { get { return instance._webServicesURL + ENDPOINT_REDEEM_CODE; } }
    #endregion

    #region Params
    public static string ServerIP { get {return RealServerManager.instance.ServerIP; } }
    public static string WebRegion { get { return "US"; } }
    /// <summary>
    /// Set just before a deliberate disconnect and set to Lost once a connection succeeds. Any drop
    /// without a deliberate reason therefore reaches the error popup branch of ConnectionLostLogic.
    /// </summary>
    public static DisconnectReason DisconnectReason { get; set; }

    //have to store it here so it's available in FakeServerManager also
	public static string HashKey { get { return IsRealServerMode ? RealServerManager.instance.HashKey : "abc123"; } }
	/// <summary>
	/// In fake server mode there is no real account, so the ID is reported as 0.
	/// </summary>
	public static int UserID { get { return IsRealServerMode ? RealServerManager.instance.UserID : 0; } }

	/// <summary>
	/// Set by the login coroutines and by SetAndSaveLoginInfo, and cleared for account creation. It
	/// is later used for the zone login and the parent email URLs.
	/// </summary>
	public static string UserName { get; private set; }
        
    public static int ServerChartVersion { get; set; }
    
    public static ServerEnvironment ServerEnvironment { get { return instance._serverEnvironment; } }
	public static ServerDeployState ServerDeployState { get { return instance._serverDeployState; } set { instance._serverDeployState = value; } }
    public static string ReleaseCandidateToken { get { return instance._releaseCandidateToken; } set { instance._releaseCandidateToken = value; } }

	public ServerTier serverTier { get; private set; }

	/// <summary>
	/// Negative values are logged and stored as 0; for example, setting -5 stores 0.
	/// </summary>
	public static int SessionID { get { return instance._sessionID; } set { if(value < 0) { Dbg.LogError("ERROR: Cannot set sessionID as negative!  attemptedValue=" + value); value = 0; } instance._sessionID = value; } }

	public string GameAuthToken { get { return _gameAuthToken; } }
	public string WebAuthToken { get { return _webAuthToken; } }

    #endregion
	
	#region ServerEnvironment
	/// <summary>
	/// Each environment holds the web API URL, the web services URL, a socket host, two ports and
	/// the hardcoded-URL flag that the login callbacks check. SetConfig picks exactly one of them
	/// as _serverEnvironment.
	/// </summary>
	private ServerEnvironment _envProd = new ServerEnvironment(
        "https://api.game.example/",
        "http://services.game.example/",
        string.Empty,
        443, 80, false
    );
    private ServerEnvironment _envStage = new ServerEnvironment(
        "https://stage-api.game.example/",
        "http://stage-services.game.example/",
        string.Empty,
        443, 80, true
    );
    private ServerEnvironment _envDev = new ServerEnvironment(
        "http://dev-api.game.example/",
        "http://dev-services.game.example/",
        string.Empty,
        443, 80, true
    );
    private ServerEnvironment _envEric = new ServerEnvironment(
        "http://dev-api.game.example/",
        "http://dev-services.game.example/",
        "10.0.1.191",
        9339, 80, true
    );
    private ServerEnvironment _envColter = new ServerEnvironment(
        "http://dev-api.game.example/",
        "http://dev-services.game.example/",
        "10.0.1.28",
        9339, 80, true
    );
    private ServerEnvironment _envShep = new ServerEnvironment(
        "http://dev2-api.game.example:8000/",
        "http://dev-services.game.example/",
        string.Empty,
        9339, 80, true
    );
    private ServerEnvironment _envBruce = new ServerEnvironment(
        "http://dev-api.game.example/",
        "http://dev-services.game.example/",
        "10.0.1.245",
        9339, 80, true
    );
    private ServerEnvironment _envJerry = new ServerEnvironment(
        "http://dev-api.game.example/",
        "http://dev-services.game.example/",
        "10.0.1.24",
        9339, 80, true
    );
    private ServerEnvironment _envMike = new ServerEnvironment(
        "http://dev-api.game.example/",
        "http://dev-services.game.example/",
        "10.0.1.162",
        9339, 80, true
    );
    private ServerEnvironment _envJared = new ServerEnvironment(
        "http://dev-api.game.example/",
        "http://dev-services.game.example/",
        "10.0.1.163",
        9339, 80, true
    );
    private ServerEnvironment _envDevNode1 = new ServerEnvironment(
        "http://dev-api.game.example/",
        "http://dev-services.game.example/",
        "203.0.113.131",
        443, 80, true
    );
    private ServerEnvironment _envDevNode2 = new ServerEnvironment(
        "http://dev-api.game.example/",
        "http://dev-services.game.example/",
        "203.0.113.132",
        443, 80, true
    );
    
    
    /// <summary>
    /// Serialized so the deploy state can be set on the component; also writable through the static
    /// ServerDeployState property.
    /// </summary>
    [SerializeField]
	private ServerDeployState _serverDeployState;
	/// <summary>
	/// Base URLs copied out of the chosen environment by SetConfig. Every endpoint property
	/// concatenates onto them.
	/// </summary>
	private string _webAPIURL = string.Empty;
	private string _webServicesURL = string.Empty;
    private ServerEnvironment _serverEnvironment;

    #endregion

    #region Private Params
    /// <summary>
    /// Written by Login, LoginWithGameAuthToken, LoginToCreateAccount and SetServerMode. Every
    /// real-or-fake branch in this class reads it.
    /// </summary>
    private ServerMode _serverMode;

	/// <summary>
	/// Taken from the web login response and passed to the socket zone login. It is set to empty
	/// for account creation.
	/// </summary>
	private string _gameAuthToken = null;
	/// <summary>
	/// Comes either from the password login response or directly from the token given to
	/// LoginWithGameAuthToken. It is saved by SaveLoginInfo and sent when updating the parent
	/// email.
	/// </summary>
	private string _webAuthToken = null;

    [SerializeField]
    private string _releaseCandidateToken;

    /** If true, allows non-QA users, i.e. to use the developer_login endpoint. */
    public bool isDeveloperMode = false;

    /// <summary>
    /// Holds at most one handler per type, as enforced in Init. Every string message received is
    /// passed to each of them in list order.
    /// </summary>
    private List<XtHandlerBase> _xtHandlers = new List<XtHandlerBase>();
	
	private int _sessionID = 0;

	/// <summary>
	/// Starts as None. Each login entry point sets it, and the event handlers decide their next
	/// step from it.
	/// </summary>
	private LoginState _state = LoginState.None;
    #endregion

    #region Monobehavior Methods
	/// <summary>
	/// Sets up the singleton in order: it gathers the message handlers, picks the server
	/// environment, subscribes to the network events and applies the offline-only override to the
	/// server mode.
	/// </summary>
	public override IEnumerator Init()
	{
        // Fix SSL bug on mono 3.5 vesion. Set to 0 to diable session caching.
        // Cache API calls to the same domain for 0 seconds.
        System.Environment.SetEnvironmentVariable("MONO_TLS_SESSION_CACHE_TIMEOUT", "0");

		// A component is added only if no handler already in the list is of the same type or of a
		// base type of it. Duplicate components of one type are therefore ignored after the first.
		XtHandlerBase[] xtHandlers = GetComponents<XtHandlerBase>();
		for(int i=0; i<xtHandlers.Length; i++){
			if(GetXtHandler(xtHandlers[i].GetType()) == null){
				_xtHandlers.Add(xtHandlers[i]);
			}
		}
        // This must come before any endpoint URL is read, because it fills the base URLs.
        SetConfig(GlobalSettingsManager.instance.serverTier);

        MessageDispatcher.AddListener("Network.OnSfsConnected", OnSfsConnectedEvent);
        MessageDispatcher.AddListener("Network.OnSfsLogin", OnSfsLoginEvent);
        MessageDispatcher.AddListener("Network.OnSfsConnectionLost", OnSfsConnectionLostEvent);
        MessageDispatcher.AddListener("Network.OnApiLogin", OnApiLoginEvent);
        MessageDispatcher.AddListener("Network.cu", OnCurrencyUpdateEvent);
        MessageDispatcher.AddListener("OnLogin", OnLoginEvent);

        // Re-applies the stored mode so that the offline-only setting can force fake server mode
        // from the start.
        SetServerMode(_serverMode);

        // Starts the maintenance timestamp 30 days in the past, so it reads as long ago until a
        // login finds no game server.
        LastMaintenanceMode = DateTime.Now - new TimeSpan(30, 0, 0, 0);
		yield break;
	}

	/// <summary>
	/// Removes exactly the listeners added in Init, so that a destroyed instance receives no
	/// further network events.
	/// </summary>
	public override void MOnDestroy()
	{
        MessageDispatcher.RemoveListener("Network.OnSfsConnected", OnSfsConnectedEvent);
        MessageDispatcher.RemoveListener("Network.OnSfsLogin", OnSfsLoginEvent);
        MessageDispatcher.RemoveListener("Network.OnSfsConnectionLost", OnSfsConnectionLostEvent);
        MessageDispatcher.RemoveListener("Network.OnApiLogin", OnApiLoginEvent);
        MessageDispatcher.RemoveListener("Network.cu", OnCurrencyUpdateEvent);
        MessageDispatcher.RemoveListener("OnLogin", OnLoginEvent);
	}

    /// <summary>
    /// Because OnApplicationPause might get called before SFS.update every frame, we have to call our own focus change method from SFS.update.
    /// If for some reason a device doesn't call SFS.update for some time it won't happen, so just do the disconnect and assume that wouldn't happen often.
    /// </summary>
    public void External_OnApplicationPause(bool inPaused)
    {
        // Runs the focus handling and then, whatever the paused flag, the connection-lost flow. On
        // pause the reason becomes Focus, so the client is reset to the menu; on resume the
        // current reason decides.
        Dbg.Log("External_OnApplicationPause: " + inPaused);
        FocusChange(inPaused);
        OnSfsConnectionLostEvent(null);
    }

    /// <summary>
    /// Unity calls this on pause and resume. Unlike the external variant, it does not start the
    /// connection-lost flow itself.
    /// </summary>
    public void OnApplicationPause(bool inPaused)
    {
        Dbg.Log("OnApplicationPause: " + inPaused);
        FocusChange(inPaused);
    }

    /// <summary>
    /// On pause it only records Focus as the disconnect reason. On resume it probes the internet
    /// and disconnects with Focus if the probe callback reports no connection.
    /// </summary>
    private void FocusChange(bool inPaused)
    {
        Dbg.Log("Focus Change: " + inPaused);
        if(inPaused)
        {
            DisconnectReason = DisconnectReason.Focus;
        }
        /** Disconnecting from server no longer required since the server can detect this (here in SFS) */
        else
        {
            // The callback gets false only when the device reports it is unreachable or in
            // airplane mode. A failed HTTP probe instead resets the core inside CheckForInternet
            // without calling back.
            GCR.instance.StartCoroutine(CheckForInternet((connected) =>
            {
                if (!connected)
                {
                    Disconnect(DisconnectReason.Focus);
                }
            }));
        }
    }

    #endregion

    #region Login Methods
    /* ---=[ Login Methods ]=---
        To login via the NetworkManager, there are multiple methods you can use
    
        NetworkManager.Login( username, password ) // Performs a web login, then connects to the game server; in fake server mode it only connects
        NetworkManager.LoginWithGameAuthToken( username, token ) // Same as Login, taking a token instead of password login credentials
        NetworkManager.DeveloperLogin( username, password ) // Performs a developer web login to obtain a release candidate token
        
        Typically Login( username, password ) or LoginWithGameAuthToken( username, token ) is the desired command to login. 
    */


	public static void Login(string inUserName, string inPassword, ServerMode inServerMode = ServerMode.RealServer)
	{
        // The state and mode are set before anything else, because IsRealServerMode below and the
        // later connected and login events read them.
        instance._state = LoginState.Game;
        instance._serverMode = inServerMode;

		if(IsRealServerMode)
		{
			// The web login posts Network.OnApiLogin, and OnApiLoginEvent then calls Connect. The
			// socket connection is not opened here directly.
			GCR.instance.StartCoroutine(DoWebAPILogin(inUserName, inPassword));
		}
		else
		{
			// Fake mode skips the web API entirely and connects straight away.
			Connect();
		}
	}

	public static void LoginWithGameAuthToken(string inUserName, string inToken, ServerMode inServerMode = ServerMode.RealServer)
	{
        instance._state = LoginState.Game;
        instance._serverMode = inServerMode;
		
		if(IsRealServerMode)
		{
			// Same flow as Login, but the credentials go through the game auth token endpoint
			// instead of the password form.
			GCR.instance.StartCoroutine(DoWebAPIGameAuthToken(inUserName, inToken));
		}
		else
		{
			Connect();
		}
    }

    public static void LoginToFakeServer()
    {
        // Passes empty credentials and fake mode, so Login goes straight to Connect.
        Login(string.Empty, string.Empty, ServerMode.FakeServer);
    }

    /// <summary>
    /// Does not touch _state or the server mode. On success it only refreshes the release candidate
    /// token used by later RC logins.
    /// </summary>
    public static void DeveloperLogin(string inUserName, string inPassword)
    {
        GCR.instance.StartCoroutine(DoWebAPIDeveloperLogin(inUserName, inPassword));
    }

	//Web API
	private static IEnumerator HttpRequest(string inUri, byte[] postData = null, Dictionary<string, string> inHeaders = null, Action<WWWResponse> inCallback = null)
	{
        // Sends raw bytes with optional headers. A null body makes the request a GET and any body
        // makes it a POST; the shared overload then performs the send.
        HTTP.Request request = new HTTP.Request(inUri, postData);

		if(inHeaders != null)
			foreach(var kvp in inHeaders) { Dbg.Log("Adding header  " + kvp.Key); request.AddHeader(kvp.Key, kvp.Value); }
        
        HTTPType type = (postData == null) ? NetworkManager.HTTPType.GET : NetworkManager.HTTPType.POST;
        yield return GCR.instance.StartCoroutine(HttpRequest(request, type, inCallback));
	}

    /// <summary>
    /// A null form builds a request without a body, but it is still sent with the verb given, which
    /// is how some POST and PUT calls below are sent bodiless.
    /// </summary>
    private static IEnumerator HttpRequest(string inUri, HTTPType inMethod, WWWForm inForm, Action<WWWResponse> inCallback = null)
    {
        HTTP.Request request;
        if (inForm != null) request = new HTTP.Request(inUri, inForm);
        else request = new HTTP.Request(inUri);

        yield return GCR.instance.StartCoroutine(HttpRequest(request, inMethod, inCallback));
    }

    /// <summary>
    /// Infers the verb from the form: with a form it is a POST, without one a GET.
    /// </summary>
    private static IEnumerator HttpRequest(string inUri, WWWForm inForm = null, Action<WWWResponse> inCallback = null)
    {
        yield return GCR.instance.StartCoroutine(HttpRequest(inUri, (inForm != null) ? HTTPType.POST : HTTPType.GET, inForm, inCallback));
    }

    /// <summary>
    /// The single place where requests are actually sent. Every other overload ends here.
    /// </summary>
    private static IEnumerator HttpRequest(HTTP.Request inRequest, HTTPType inType, Action<WWWResponse> inCallback = null)
    {
        Dbg.Log("HTTPRequest:: url=" + inRequest.uri);
        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();

        // The enum name is used as the HTTP verb, so GET, POST, PUT and DELETE are sent as those
        // words.
        inRequest.Send(inType.ToString());

        // Without a callback the coroutine ends right after sending and does not wait for the
        // response.
        if(inCallback != null)
        {
            //Loop for 10 seconds or until request is done
            while (!inRequest.isDone)
            {
                //Timer
                float elapsedTime = (float)stopWatch.Elapsed.TotalSeconds;
                // The wait polls once per frame for up to 10 seconds of wall time. After that the
                // loop gives up and any missing response becomes status -1.
                if (elapsedTime < 10.0f)
                {
                    yield return null;
                }
                else
                {
                    //Timeout!
                    if (instance.debugVerbose) { Dbg.LogWarning("HTTP REQUEST TIMED OUT"); }
                    break;
                }

            }

            // A response object is always built and passed to the callback, even after a timeout,
            // so callers need to handle only the -1 case, not a missing call.
            WWWResponse response = new WWWResponse();

            if (inRequest.response != null)
            {
                response.status = inRequest.response.status;
                response.text = inRequest.response.Text;
            }
            else
            {
                response.status = -1;
                response.text = null;
            }

            Dbg.Log("HTTP Response:" + "\n - statusCode=" + response.status + "\n - body:\n" + response.text);

            inCallback(response);
        }
    }

    private static IEnumerator DoWebAPILogin(string inUserName, string inPassword)
    {
		// The name is stored before the request, so it is kept even if the login later fails.
		UserName = inUserName;

        if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPILogin--- url=" + EndpointLoginUrl + "  userName=" + inUserName); }

        WWWForm form = new WWWForm();
        form.AddField("screen_name", inUserName);
		form.AddField("password", inPassword);
        form.AddField("ip", GetIPAddress());
        form.AddField("client_version", GlobalSettingsManager.instance.version);
        form.AddField("domain", "mobile");

        // Only release-candidate deployments send the QA token stored by DeveloperLogin or the
        // serialized field.
        if(ServerDeployState == ServerDeployState.RC)
        {
            form.AddField("rc_token", ReleaseCandidateToken);
            if (instance.debugVerbose) { Dbg.Log("deployState=" + ServerDeployState + "  token=" + ReleaseCandidateToken); }
        }

        // Becomes true only when a successful response contains a domains key. It is passed along
        // in Network.OnApiLogin.
        bool loginIsFastPass = false;

        // Every result is turned into a LoginStatus inside this callback. Errors post OnLogin with
        // that status, and every outcome posts Network.OnApiLogin, which starts the socket connect
        // only on Success.
        yield return GCR.instance.StartCoroutine(HttpRequest(EndpointLoginUrl, form, (www) =>
        {
            int statusCode = www.status;
            LoginStatus loginStatus = LoginStatus.Error_Unknown;

            bool isRegistered = false;

            if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPILogin--- statusCode=" + statusCode); }

            if (statusCode == 200)
            {
                if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPILogin--- body=" + www.text); }

                loginStatus = LoginStatus.Success;

				JsonData response = JsonMapper.ToObject(www.text);
                JsonData gameServer = response["game_server"];
                // A missing game server or one with an err key is treated as maintenance. It
                // rewrites the code to 412, so the error switch below maps it to
                // Error_ServerMaintenance and the maintenance timestamp is updated.
                if (gameServer == null || gameServer.Contains("err"))
                {
                    statusCode = 412; // No game servers found???
                    instance.LastMaintenanceMode = DateTime.Now;
                }
                else
				{
					// Get server config
					instance._gameAuthToken = (string)response[ENDPOINT_GAME_AUTH_TOKEN];
                    instance._webAuthToken = (string)response["web_auth_token"];

                    // The socket URLs from the response replace the environment's values only when
                    // the environment is not hardcoded or the tier is production. Otherwise the
                    // configured hosts are kept.
                    if (
                        ServerEnvironment.isUrlHardcoded == false || // URL not hardcoded
                        GlobalSettingsManager.instance.serverTier == ServerTier.PROD // URL is prod
                    )
                    {
                        if (gameServer.Contains("smartfoxServer"))
                        {
                            ServerEnvironment.sfsURL = (string)gameServer["smartfoxServer"];
                            ServerEnvironment.blueboxURL = (string)gameServer["blueboxServer"];
                        }
                    }
					
					// The environment, including any replaced socket URLs, is pushed to the real
					// server manager before Connect can run.
					RealServerManager.instance.SetServerConfig(ServerEnvironment);
				}

                if (response.Contains("domains"))
                {
                    loginIsFastPass = true;
                }

				JsonData userProfile = (response.Contains("user")) ? response["user"] : null;
                if (userProfile != null && userProfile["email"] != null)
                {
                    UserInfo.Me.ParentEmail = (string)userProfile["email"];
                }

			    // A missing expiry_in_days counts as 0 days left. A negative value marks the
			    // account as expired.
			    UserInfo.Me.AccountExpirationDaysLeft = response.Contains("expiry_in_days") ? (int)response["expiry_in_days"] : 0;
                if(UserInfo.Me.AccountExpirationDaysLeft < 0)
                {
                    loginStatus = LoginStatus.Error_AccountExpired;
                    // The expired status's numeric value is fed into the code, so the error
                    // handling below posts OnLogin with Error_AccountExpired.
                    statusCode = (int)loginStatus;
                }
			}

            // Codes not listed in the switch keep whatever status is already set: Error_Unknown
            // for a failed request, or the expired status.
            if (statusCode != 200) // ERROR
            {
                switch(statusCode)
                {
                    case 401://Unauthorized: Account is Suspended
                        loginStatus = LoginStatus.Error_Suspended;
                        break;
                    case 403://Forbidden: Invalid password. Token must be passed in.
                        loginStatus = LoginStatus.Error_PasswordInvalid;
                        break;
                    case 404://Not Found: Could not find game server, invalid screen name
                        loginStatus = LoginStatus.Error_UserNameInvalid;
                        break;
                    case 406://Not Acceptable: this user is already logged in
                        loginStatus = LoginStatus.Error_InUse;
                        break;
                    case 409://Conflict: Account is disabled
                        loginStatus = LoginStatus.Error_AccountDisabled;
                        break;
                    case 412://Preconditions Failed: No game servers could be found
                        loginStatus = LoginStatus.Error_ServerMaintenance;
                        break;
                    case 418://Account is expired
                        loginStatus = LoginStatus.Error_AccountExpired;
                        break;
                    case -1://No connection
                        loginStatus = LoginStatus.Error_Connection;
                        break;
                }

                if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPILogin--- error=" + loginStatus); }

                MessageDispatcher.SendDictionaryMessage("OnLogin", "status", loginStatus);
            }

            // Posted for success and failure alike. OnApiLoginEvent ignores anything but Success,
            // and also skips Connect when the account has expired.
            MessageDispatcher.SendDictionaryMessage("Network.OnApiLogin", "status", loginStatus, "loginIsFastPass", loginIsFastPass, "isRegistered", isRegistered);
        }));
    }

    /// <summary>
    /// Logs in with a saved web token. The token and user name travel in the URL path and the
    /// request is a GET, because the body is null.
    /// </summary>
    private static IEnumerator DoWebAPIGameAuthToken(string inUserName, string inToken)
    {
		UserName = inUserName;

        // The given token becomes the web auth token straight away, so SaveLoginInfo can store it
        // again after this login.
        instance._webAuthToken = inToken;

        if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPIGameAuthToken--- url=" + EndpointGameAuthTokenUrl + "  userName=" + inUserName); }

        // For example, user u with token t gives /u/t?ip=…&client_version=…&domain=mobile after
        // the endpoint URL.
        string args = "/" + inUserName + "/" + inToken + "?ip=" + GetIPAddress() + "&client_version=" + GlobalSettingsManager.instance.version + "&domain=mobile";
        if (ServerDeployState == ServerDeployState.RC) args += "&rc_token=" + ReleaseCandidateToken;

        yield return GCR.instance.StartCoroutine(HttpRequest(EndpointGameAuthTokenUrl + args, null, delegate(WWWResponse www)
        {
            int statusCode = www.status;
			LoginStatus loginStatus = LoginStatus.Error_Unknown;

            if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPIGameAuthToken--- statusCode=" + statusCode + " body=" + www.text); }

            if (statusCode == 200)
            {
                loginStatus = LoginStatus.Success;

				JsonData response = JsonMapper.ToObject(www.text);
                JsonData gameServer = response["game_server"];
                if (gameServer == null || gameServer.Contains("err"))
                {
                    statusCode = 412; // No game servers found???
                    instance.LastMaintenanceMode = DateTime.Now;
                }
                else
				{
					// Get server config
					instance._gameAuthToken = (string)response[ENDPOINT_GAME_AUTH_TOKEN];
					
                    if (
                        ServerEnvironment.isUrlHardcoded == false || // URL not hardcoded
                        GlobalSettingsManager.instance.serverTier == ServerTier.PROD // URL is prod
                    )
                    {
                        if (gameServer.Contains("smartfoxServer"))
                        {
                            ServerEnvironment.sfsURL = (string)gameServer["smartfoxServer"];
                            ServerEnvironment.blueboxURL = (string)gameServer["blueboxServer"];
                        }
                    }
					
					RealServerManager.instance.SetServerConfig(ServerEnvironment);
					
					JsonData userProfile = (response.Contains("user")) ? response["user"] : null;
                    // Like the password path, this checks that email is present before casting
                    // it.
                    if (userProfile != null && userProfile["email"] != null)
                    {
                        UserInfo.Me.ParentEmail = (string)userProfile["email"];
                    }

                    UserInfo.Me.AccountExpirationDaysLeft = response.Contains("expiry_in_days") ? (int)response["expiry_in_days"] : 0;
                    if (UserInfo.Me.AccountExpirationDaysLeft < 0)
                    {
                        loginStatus = LoginStatus.Error_AccountExpired;
                        statusCode = (int)loginStatus;
                    }
                }
            }

            // This path has its own code mapping: here 404 means the token has expired, not that
            // the name is invalid.
            if (statusCode != 200) // ERROR
            {
                switch(statusCode)
                {
                    case 404://Not Found: Token Expired
                        loginStatus = LoginStatus.Error_TokenExpired;
                        break;
                    case 412://Preconditions Failed: No game servers could be found
                        loginStatus = LoginStatus.Error_ServerMaintenance;
                        break;
                    case -1://No connection
                        loginStatus = LoginStatus.Error_Connection;
                        break;
                }

				MessageDispatcher.SendDictionaryMessage("OnLogin", "status", loginStatus);
            }

			// Unlike the password login, this message carries only the status, without the
			// fast-pass or registration flags.
			MessageDispatcher.SendDictionaryMessage("Network.OnApiLogin", "status", loginStatus);
        }));
    }

    // Used when creating a new account
    private static IEnumerator DoWebAPIGetServerForCreateAccount()
    {
        // Account creation has no user yet, so the name is cleared. The zone login in
        // OnSfsConnectedEvent sends empty credentials instead.
        UserName = string.Empty;

        if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPIGetServerForCreateAccount--- url=" + EndpointAvailableGameServersUrl); }

        // The region segment and the client details select a game server for the new account. The
        // probe in CheckForInternet calls the same endpoint.
        string args = "/" + WebRegion + "?ip=" + GetIPAddress() + "&client_version=" + GlobalSettingsManager.instance.version + "&domain=mobile";
        if (ServerDeployState == ServerDeployState.RC) args += "&rc_token=" + ReleaseCandidateToken;

        yield return GCR.instance.StartCoroutine(HttpRequest(EndpointAvailableGameServersUrl + args, null, delegate(WWWResponse www)
        {
            int statusCode = www.status;
			LoginStatus loginStatus = LoginStatus.Error_Unknown;

            if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPIGetServerForCreateAccount--- statusCode=" + statusCode + " body=" + www.text); }

			if (statusCode == 200)
			{
                loginStatus = LoginStatus.Success;

                JsonData response = JsonMapper.ToObject(www.text);
                JsonData gameServer = response["game_server"];
                if (gameServer == null || gameServer.Contains("err"))
                {
                    statusCode = 412; // No game servers found???
                    instance.LastMaintenanceMode = DateTime.Now;
                }
                else
				{
                    if (
                        ServerEnvironment.isUrlHardcoded == false || // URL not hardcoded
                        GlobalSettingsManager.instance.serverTier == ServerTier.PROD // URL is prod
                    )
                    {
                        if (gameServer.Contains("smartfoxServer"))
                        {
                            ServerEnvironment.sfsURL = (string)gameServer["smartfoxServer"];
                            ServerEnvironment.blueboxURL = (string)gameServer["blueboxServer"];
                        }
                    }

                    // This must be set before SetServerConfig is called
                    instance._gameAuthToken = string.Empty;

					RealServerManager.instance.SetServerConfig(ServerEnvironment);
				}

			}

            if (statusCode != 200) // ERROR
            {
                switch(statusCode)
                {
                    case 412://Preconditions Failed: No game servers could be found
                        loginStatus = LoginStatus.Error_ServerMaintenance;
                        break;
                    case -1://No connection
                        loginStatus = LoginStatus.Error_Connection;
                        break;
                }

				MessageDispatcher.SendDictionaryMessage("OnLogin", "status", loginStatus);
            }

			MessageDispatcher.SendDictionaryMessage("Network.OnApiLogin", "status", loginStatus);
        }));
    }

    // used to login dev accounts for qa to access release candidate only features
    private static IEnumerator DoWebAPIDeveloperLogin(string inDeveloperUserName, string inDeveloperPassword)
    {
        // The developer password is sent as a SHA-1 hex digest, never in plain text.
        var adjustedPassword = HashDeveloperPassword(inDeveloperPassword, true);
        if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPIDeveloperLogin--- url=" + EndpointDeveloperLogin + "  userName=" + inDeveloperUserName); }

        WWWForm form = new WWWForm();
        form.AddField("username", inDeveloperUserName);
        form.AddField("password", adjustedPassword);

        yield return GCR.instance.StartCoroutine(HttpRequest(EndpointDeveloperLogin, form, delegate (WWWResponse www)
        {
            int statusCode = www.status;

            if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoWebAPIDeveloperLogin--- statusCode=" + statusCode + " body=" + www.text); }

            if (statusCode == 200)
            {
                // The whole response body is stored as the release candidate token, which later RC
                // logins send as rc_token.
                instance._releaseCandidateToken = www.text;
            }
            
            // Listeners learn only whether the status was 200; the token itself stays inside this
            // class.
            MessageDispatcher.SendDictionaryMessage("Network.OnDeveloperLogin", "success", (statusCode == 200));

        }));
    }
    #endregion

    #region SmartFoxServer Methods
    /// <summary>
    /// Waits the given number of seconds and then runs the normal Connect, so the current server
    /// mode is read after the delay, not before it.
    /// </summary>
    private IEnumerator DelayConnect(float inSeconds)
    {
        if (instance.debugVerbose) { Dbg.Log("Delay Connect for " + inSeconds + " seconds"); }
        yield return new WaitForSeconds(inSeconds);
        if (instance.debugVerbose) { Dbg.Log("Attempt connect after delay"); }
        Connect();
    }

	public static void Connect()
	{
        if (instance.debugVerbose) { Dbg.Log("NetworkManager.Connect---  isOnlineMode=" + IsRealServerMode); }

        if (IsRealServerMode)
		{
			RealServerManager.instance.Connect();
		}
		else
		{
		    FakeServerManager.instance.Connect();
		}
	}

	/// <summary>
	/// The reason is recorded in both modes, but only the real server is actually disconnected.
	/// ConnectionLostLogic later reads the reason.
	/// </summary>
	public static void Disconnect(DisconnectReason reason)
	{
        if (instance.debugVerbose) { Dbg.Log("NetworkManager.Disconnect---  isOnlineMode=" + IsRealServerMode); }

		DisconnectReason = reason;
		if(IsRealServerMode)
		{
		    RealServerManager.instance.Disconnect();

        }
    }

	// When on World
	public static void LoginToWorld(string inUserName, string inPassword)
	{
        if (instance.debugVerbose) { Dbg.Log("NetworkManager.LoginToWorld---  isOnlineMode=" + IsRealServerMode + "  userName=" + inUserName); }

		if(IsRealServerMode)
		{
            // The real server ignores the password argument and authenticates with the game auth
            // token taken from the web login.
            RealServerManager.instance.Login("fensanorLogin", inUserName, instance._gameAuthToken);
        }
		else
		{
			FakeServerManager.instance.Login(inUserName, inPassword);
		}
    }

    // Log in with no user data for a new account
    public static void LoginToCreateAccount()
    {
        // Creating an account always uses the real server, whatever mode was set before. The state
        // makes the connected event log into the account zone.
        instance._state = LoginState.CreateAccount;
        instance._serverMode = ServerMode.RealServer;

        GCR.instance.StartCoroutine(DoWebAPIGetServerForCreateAccount());
    }

    /// <summary>
    /// Does nothing when not logged in. Otherwise it marks the drop as Manual, so
    /// ConnectionLostLogic shows no error, then optionally clears the saved token and disconnects.
    /// </summary>
    public static void Logout(bool inClearToken = false)
    {
        if (IsLoggedIn == false)
        {
            // It should be logged out already!
        }
        else
        {
            DisconnectReason = DisconnectReason.Manual;

            if (inClearToken == true)
            {
                ClearSavedToken();
            }

            if(RealServerManager.instance != null)
            {
                RealServerManager.instance.Disconnect();
            }
        }
    }

    #endregion

    #region Alt Server Queries

    /// <summary>
    /// Moving to another node is a disconnect followed by a reconnect. The SwitchServer state makes
    /// ConnectionLostLogic reconnect instead of resetting, and OnLoginEvent then posts
    /// Network.OnSwitchServer.
    /// </summary>
    public static void SwitchServer(string inNewServerIP)
    {
        if (instance.debugVerbose) { Dbg.Log("NetworkManager.SwitchServer: " + inNewServerIP); }

        instance._state = LoginState.SwitchServer;

        // The new host is written into the shared environment so the next connect uses it.
        ServerEnvironment.sfsURL = inNewServerIP; 
        RealServerManager.instance.SwitchServerNode(inNewServerIP);

        // A Manual reason, so no error popup appears if the reconnect path is not taken.
        Disconnect(DisconnectReason.Manual);
    
    }
    
    #endregion


    #region Send Requests
    public static void SendZendeskTicket(string inName, string inEmail, string inSubject, string inMessage)
    {
        GCR.instance.StartCoroutine(DoSendZendeskTicket(inName, inEmail, inSubject, inMessage));
    }

    /// <summary>
    /// Builds the ticket JSON by hand and posts it with basic authorization. The result is only
    /// logged.
    /// </summary>
    private static IEnumerator DoSendZendeskTicket(string inName, string inEmail, string inSubject, string inMessage)
    {
        // Each user value is escaped first, so quotes or line breaks in the message cannot break
        // the JSON string.
        var jsonDataString = "{\"ticket\": {\"requester\": {\"name\": \"" + EscapeJson(inName) + "\", \"email\": \"" + EscapeJson(inEmail) + "\"}, \"subject\": \"" + EscapeJson(inSubject) + "\", \"comment\": { \"body\": \"" + EscapeJson(inMessage) + "\" }}}";
        // ASCII encoding turns any character outside ASCII into a question mark before sending.
        var postData = Encoding.ASCII.GetBytes(jsonDataString.ToCharArray());

        Dictionary<string, string> headers = new Dictionary<string, string>()
        {
            {"Authorization", "Basic <SUPPORT_API_CREDENTIALS>"},
            {"Content-Type", "application/json"}
        };

        yield return GCR.instance.StartCoroutine(HttpRequest("https://mobile-support.example/api/v2/tickets.json", postData, headers, delegate (WWWResponse wwwResponse)
        {
            Dbg.Log("DoSendZendeskTicket result:  code=" + wwwResponse.status + "  text=" + wwwResponse.text);
        }));
    }

    /// <summary>
    /// A null value becomes an empty string. Backslashes are doubled first so the backslashes added
    /// for quotes and control characters are not doubled again; for example, a"b becomes a\"b.
    /// </summary>
    private static string EscapeJson(string inValue)
    {
        if (inValue == null) return string.Empty;
        return inValue.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
    }

    public static void SendPasswordReset(string inUserName, string inParentEmail)
    {
        GCR.instance.StartCoroutine(DoSendPasswordReset(inUserName, inParentEmail));
    }

    /// <summary>
    /// Posts the screen name and parent email. The callback shows one of three popups: success on
    /// 200, a not-found message for that exact 404 body, or a general error.
    /// </summary>
    private static IEnumerator DoSendPasswordReset(string inUserName, string inParentEmail)
    {
        Dbg.Log("DoSendPasswordReset Start");

        WWWForm form = new WWWForm();
        form.AddField("screen_name", inUserName);
        form.AddField("email", inParentEmail);

        yield return GCR.instance.StartCoroutine(HttpRequest(EndpointPasswordResetUrl, form, delegate(WWWResponse wwwResponse)
        {
            Dbg.Log("PasswordReset result:  code=" + wwwResponse.status + "  text=" + wwwResponse.text);

            /* Popup notification */
            if (wwwResponse.status == 200) // success case
            {
                PopupWindow windowContent = WindowManager.QueuePopupOK(LocalizationChartData.GetString("21556"), string.Empty);
            }
            else if(wwwResponse.status == 404 && wwwResponse.text == "Game account not found")
            {
                PopupWindow windowContent = WindowManager.QueuePopupOK(LocalizationChartData.GetString("28095"), string.Empty);
            }
            else // error case
            {
                PopupWindow windowContent = WindowManager.QueuePopupOK(LocalizationChartData.GetString("21557"), string.Empty);
            }
        }));

        Dbg.Log("DoSendPasswordReset End");
    }

    public static void ResendParentEmail()
    {
        GCR.instance.StartCoroutine(DoResendParentEmail());
    }

    private static IEnumerator DoResendParentEmail()
    {
        if (instance.debugVerbose) { Dbg.Log("Resend Parent Email Start"); }

        // Fills the template with the current UserName and the mobile domain. The request is a
        // POST with no body, and its result is only logged.
        string url = string.Format(EndpointResendParentEmail, UserName, "mobile");
        yield return GCR.instance.StartCoroutine(HttpRequest(url, HTTPType.POST, null, delegate (WWWResponse wwwResponse)
        {
            if (instance.debugVerbose) { Dbg.Log("Resend Parent Email result: code=" + wwwResponse.status + "  text=" + wwwResponse.text); }
        }));

        if (instance.debugVerbose) { Dbg.Log("Resend Parent Email End"); }
    }

    public static void UpdateParentEmail(string inParentEmail, Action<int, string> inCallback = null)
    {
        GCR.instance.StartCoroutine(DoUpdateParentEmail(inParentEmail, inCallback));
    }

    private static IEnumerator DoUpdateParentEmail(string inNewEmail, Action<int, string> inCallback)
    {
        // The new email address goes into the URL path. The form carries the web auth token from
        // the last login, so a login must come first.
        string requestUrl = string.Format(EndpointUpdateParentEmail, UserName, inNewEmail);

        WWWForm form = new WWWForm();
        // The request is sent with PUT, using the form as its body.
        form.AddField("token", instance._webAuthToken);
        form.AddField("domain", "mobile");

        if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoUpdateParentEmail--- url=" + requestUrl); }

        yield return GCR.instance.StartCoroutine(HttpRequest(requestUrl, HTTPType.PUT, form, delegate(WWWResponse wwwResponse)
        {
            if (instance.debugVerbose) { Dbg.Log("Update Parent Email result: code=" + wwwResponse.status + "  text=" + wwwResponse.text); }
            if (inCallback != null) inCallback(wwwResponse.status, wwwResponse.text);
        }));
    }

    public static void RedeemCode(string inCode, Action<int, string> inCallback = null)
    {
        GCR.instance.StartCoroutine(DoRedeemCode(inCode, inCallback));
    }

    private static IEnumerator DoRedeemCode(string inCode, Action<int, string> inCallback)
    {
        // The code becomes a path segment of the services URL. The callback gets the raw status
        // and text, with -1 and null on timeout.
        string requestUrl = string.Format(EndpointRedeemCode, inCode);

        WWWForm form = new WWWForm();
        // The redeeming user is identified by the database ID from UserInfo, not by the screen
        // name.
        form.AddField("user_id", UserInfo.Me.DbUserId);
        form.AddField("domain", "mobile");

        if (instance.debugVerbose) { Dbg.Log("NetworkManager.DoRedeemCode--- url=" + requestUrl); }

        yield return GCR.instance.StartCoroutine(HttpRequest(requestUrl, HTTPType.POST, form, delegate(WWWResponse wwwResponse)
        {
            if (instance.debugVerbose) { Dbg.Log("Redeem Code result: response code=" + wwwResponse.status + "  text=" + wwwResponse.text); }
            if (inCallback != null) inCallback(wwwResponse.status, wwwResponse.text);
        }));
    }

	#endregion

    #region SendMessage
    // Wrapper around SetXtObject / RawSend
	/// <param name="inRestartKeepAlive">If true, will restart the (server sided) KeepAliveRequest after the request is sent.</param>
	public static void MakeRequest(string inCmd, string[] inParams, bool inIsWorld = true, bool inUseSubRoom = false, bool inRestartKeepAlive = true)
	{
        if (instance.debugVerbose) { Dbg.Log("NetworkManager.MakeRequest---  isOnlineMode=" + IsRealServerMode + " cmd=" + inCmd + "  params=" + (inParams == null ? "null" : string.Join(",", inParams))); }

        if (IsRealServerMode)
		{
            RealServerManager.instance.SetXtObject_Str(inCmd, inParams, inIsWorld, inUseSubRoom, inRestartKeepAlive);
        }
        else
        {
            FakeServerManager.instance.MakeRequest(inCmd, inParams, inIsWorld, inUseSubRoom, inRestartKeepAlive);
        }
    }

    // Wrapper around RawSend
    public static void SendString(params string[] inData)
    {
        // Uses the default room ID -2 and recipient -1 for every call through this public entry.
        NetworkManager.SendString(inData, -2, -1);
    }

    private static void SendString(string[] inData, int inRoomId = -2, int inToUserId = -1)
    {
        // Parts are joined with percent signs; for example, ("a", "b") becomes a%b.
        string msg = string.Join("%", inData);
        NetworkManager.SendString(msg, inRoomId, inToUserId);
    }

    // Wrapper around RawSend
    private static void SendString(string inMsg, int inRoomId, int inToUserId)
    {
        if (instance.debugVerbose) { Dbg.Log("NetworkManager.SendString---  isOnlineMode=" + IsRealServerMode + " msg=" + inMsg + " roomId=" + inRoomId + ", toUserId=" + inToUserId); }

        if (IsRealServerMode)
        {
            RealServerManager.instance.SendMessage(inMsg, inRoomId, inToUserId);
        }
        else
        {
            FakeServerManager.instance.SendMessage(inMsg, inRoomId, inToUserId);
        }
    }
    #endregion

    #region ReceiveMessage

    /// <summary>
    /// Expects at least one element, because the first one is read without a check. The same array
    /// is then passed unchanged to every registered handler.
    /// </summary>
    public void OnStrMessageReceived(string[] inData)
    {
        int inDataIndex = 0;
        string msg = inData[inDataIndex++];

        for (; inDataIndex < inData.Length; inDataIndex++)
        {
            msg = msg + ", " + inData[inDataIndex];
        }

        for(int i = 0; i < _xtHandlers.Count; i++){
            _xtHandlers[i].OnXtResponse(inData);
        }
    }

    public void OnJsonMsgReceived(JsonData inJsonData)
    {
        string cmd = (string)inJsonData["_cmd"];
        // Only messages whose _cmd equals the login command are routed, to the real server
        // manager. Anything else is logged as an error and dropped.
        if (cmd == ENDPOINT_LOGIN)
        {
            RealServerManager.instance.ProcessLoginEvent(inJsonData);
        }
        else // Unknown message type
        {
            Dbg.LogError("ERROR: Received invalid JSON message" + inJsonData.ToString());
        }
    }

    /// <summary>
    /// Sets the server time offset before loading the user. It then posts a successful OnLogin,
    /// which ends the login flow in OnLoginEvent.
    /// </summary>
    public void OnLoginParamsReceived(JsonData inLoginParams)
    {
        //login time
        CalculateJamaaTimeOffset(long.Parse(inLoginParams["jamaaTime"].ToString()));

        UserInfo.Me.Load(inLoginParams);
        LoginObj loginObj = new LoginObj(inLoginParams);

        MessageDispatcher.SendDictionaryMessage("OnLogin", "status", LoginStatus.Success, "loginObj", loginObj);
    }

    #endregion


    #region BEGIN NetworkManager.MessageEvents

	/// <summary>
	/// Handles the socket connect result. On success it joins the initial room, arms the Lost
	/// reason and logs into a zone chosen by the login state; on failure it posts OnLogin with
	/// Error_Unknown, which resets the state.
	/// </summary>
	private void OnSfsConnectedEvent(IMessage inMsg)
	{
		DictionaryMessage msg = inMsg as DictionaryMessage;
		bool success = (bool)msg["success"];

        if (debugVerbose) { Dbg.Log("NetworkManager.OnConnected: " + success); }

        if(success)
		{
		    if (IsRealServerMode)
			{
				// Make connection to an initial room
				RealServerManager.instance.SetInitRoom();
			}

		    // From here on, any drop without a deliberate reason counts as lost, and
		    // ConnectionLostLogic shows the error popup.
		    DisconnectReason = DisconnectReason.Lost;

			switch(_state)
			{
				case LoginState.CreateAccount: // OnConnect --> Register as new user @ fensanorAccountZone
                    if(IsRealServerMode)
                    {
                        // A new account logs into the account zone with empty name and token.
                        // OnSfsLoginEvent then handles the result.
                        RealServerManager.instance.Login("fensanorAccountZone", string.Empty, string.Empty);
                    }
					break;

				default: // OnConnect --> Login as existing user
                    if (IsRealServerMode)
					{
						// Login via Webserver
                        RealServerManager.instance.Login("fensanorLogin", UserName, instance._gameAuthToken);
					}
					else
					{
						// Login via Fakeserver
						FakeServerManager.instance.Login(UserName, instance._gameAuthToken);
					}
					break;
			}
		}
		else
		{
			MessageDispatcher.SendDictionaryMessage("OnLogin", "status", LoginStatus.Error_Unknown);
        }
    }

    /// <summary>
    /// SFS can lose the connection in many cases, but since the Disconnected delegate isn't called (and the app isn't aware of it) we need to act on it ourselves by sending a message.
    /// Remember that WE intentionally call Disconnect to make SFS lose connection, but since we never signal manually for an error and ErrorController
    /// filters when no error reason is attached, it gets swallowed - unless the disconnect reason is disciplined.
    /// </summary>
    private void OnSfsConnectionLostEvent(IMessage inMsg)
    {
        // Runs the handling as a coroutine, so the half-second delay inside does not block this
        // handler.
        Dbg.Log("OnSfsConnectionLostEvent");
        GCR.instance.StartCoroutine(ConnectionLostLogic());
    }

	/// <summary>
	/// Waits half a second, then either reconnects for a server switch or acts on the disconnect
	/// reason. In the non-switch case it also clears the chart version, the user data and the
	/// level's world flag.
	/// </summary>
	private IEnumerator ConnectionLostLogic()
	{
        Dbg.Log("OnSFSDisconnected: " + DisconnectReason + ", isLoggedIn=" + IsLoggedIn);

        yield return new WaitForSeconds(0.5f);
      
        // Switching skips the reset below, so user data survives the reconnect to the new node.
        if(_state == LoginState.SwitchServer)
        {
            Dbg.Log("Reconnect to switch");
            Connect();
        }
        else
        {
            // Focus resets to the menu, with a popup when a level manager exists. The deliberate
            // reasons do nothing visible. Lost, and any other value, show the lost-connection
            // popup and reset.
            switch (DisconnectReason)
            {
                /**
                    e.g. switched app during scene changes etc .....
                    in this case we want to bounce the user to the menu and avoid the server
                */
            	case DisconnectReason.Focus:
            		Dbg.Log("Go straight to menu");

                    // InGame
                    if(LevelManager.instance)
                    {
                        SharedUtils.PopupErrorAndResetCore(LocalizationChartData.GetString("2659"), LocalizationChartData.GetString("17637"));
                    }
                    else
                    {
                        SharedUtils.CoreReset(SplashError.NO_INTERNET);
                    }
            		break;
            	case DisconnectReason.Manual:
            	case DisconnectReason.Disciplined:
            	case DisconnectReason.RegisterAccount:
            		Dbg.Log("Do nothing");
            		break;
            	default:
                    SharedUtils.PopupErrorAndResetCore(LocalizationChartData.GetString("17093"), LocalizationChartData.GetString("17637"));
            		break;
            }

			// The chart version is set to -1, a value that cannot match a real version, so charts
			// are treated as stale on the next session.
			ServerChartVersion = -1;
            UserInfo.Clear();
            LevelManager.instance.firstLevelBaseWorldInited = false;
        }
    }

	/// <summary>
	/// Starts the socket connection after a successful web login, but only during the game or
	/// account-creation flows. An expired account, with negative days left, is not connected.
	/// </summary>
	private void OnApiLoginEvent(IMessage inMsg)
	{
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		LoginStatus status = (LoginStatus)(int)msg["status"];

		if(status == LoginStatus.Success)
		{
			switch(_state)
			{
				case LoginState.Game:
                case LoginState.CreateAccount:
                    if (UserInfo.Me.AccountExpirationDaysLeft >= 0)
					    Connect();
				    break;
			}
        }
    }

	/// <summary>
	/// Requests the avatar list and refreshes the HUD name after a game login, or announces a
	/// finished server switch. The state returns to None whether the login succeeded or not.
	/// </summary>
	private void OnLoginEvent(IMessage inMsg)
	{
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		LoginStatus status = (LoginStatus)(int)msg["status"];

        if (debugVerbose) { Dbg.Log("NetworkManager.OnLoginEvent: " + status); }

        if(status == LoginStatus.Success)
        {
            switch(_state)
            {
                case LoginState.Game:
                    {
                        AvatarXtHandler.RequestAvatarList(UserInfo.Me.User);
                        UI_HUD.instance.UpdateUsernameLabel();
                        break;
                    }
                case LoginState.SwitchServer:// after we switch servers we send this message indicating it is complete.
                    {
                        MessageDispatcher.SendMessage("Network.OnSwitchServer");
                        break;
                    }
            }
        }

        _state = LoginState.None;
    }

    /// <summary>
    /// Acts only during account creation. It marks the real server as logged in on success and ends
    /// the flow either way.
    /// </summary>
    private void OnSfsLoginEvent(IMessage inMsg)
	{
        if (_state == LoginState.CreateAccount)
        {
            DictionaryMessage msg = (DictionaryMessage)inMsg;
            bool success = (bool)msg["success"];
            string error = (string)msg["error"];

            if (debugVerbose) { Dbg.Log("NetworkManager.OnLoginSFEvent: success=" + success + ", error=" + error); }

            if (success)
            {
                RealServerManager.instance.IsLoggedIn = true;
            }

            _state = LoginState.None;
        }
    }

    /// <summary>
    /// Stores the new balance from the cu message and then broadcasts OnCurrencyUpdate so the UI
    /// can refresh.
    /// </summary>
    private void OnCurrencyUpdateEvent(IMessage inMsg)
    {
        DictionaryMessage msg = (DictionaryMessage)inMsg;
        CurrencyType type = (CurrencyType)(int)msg["currencyType"];
        int balance = (int)msg["currencyBalance"];
        
        UserInfo.Me.UpdateCurrency(balance, type);
        //update UI
        MessageDispatcher.SendMessage("OnCurrencyUpdate");
    }

    #endregion


    #region OutH


    /// <summary>
    /// The offline-only setting wins over the requested mode and forces fake server mode.
    /// </summary>
    public static void SetServerMode(ServerMode inMode)
    {
        if (GlobalSettingsManager.instance.offlineOnly)
        {
            instance._serverMode = ServerMode.FakeServer;
        }
        else
        {
            instance._serverMode = inMode;
        }

        if (instance.debugVerbose) { Dbg.Log("NetworkManager.SetServerMode---  after, ServerMode=" + IsRealServerMode); }
    }

    #endregion

    #region InternetReachability

    // note: call from GCR
    public static IEnumerator CheckForInternet(Action<bool> inCallback)
    {
        // The cheap local checks come first: an unreachable network or airplane mode reports false
        // and resets the core without any request.
        if (Application.internetReachability == NetworkReachability.NotReachable || GlobalSettingsManager.instance.airplaneMode)
        {
            Dbg.LogError("NetworkReachability.NotReachable");
            inCallback(false);
            SharedUtils.CoreReset(SplashError.NO_INTERNET);
            yield break;
        }

        // Probes the available-servers endpoint. Any response other than a 200 with a body, or a
        // network that became unreachable meanwhile, resets the core, and the callback is not
        // called.
        yield return GCR.instance.StartCoroutine(HttpRequest(EndpointAvailableGameServersUrl + "/" + WebRegion + "?ip=" + GetIPAddress(), null, delegate (WWWResponse www)
        {
            bool connected = ((www.text != null) && (www.status == 200));

            if (connected == false
                || Application.internetReachability == NetworkReachability.NotReachable)
            {
                SharedUtils.CoreReset(SplashError.NO_INTERNET);
            }
            else
            {
                inCallback(connected);
            }
        }));
    }
    #endregion

    /************ HELPER METHODS **************/
    #region Password

    public static string EncryptPassword(string inPassword, bool encrypt)
    {
        // With encrypt false the input comes back unchanged. Otherwise it is encrypted with the
        // real server's hash key.
        if (!encrypt)
        {
            return inPassword;
        }
        else
        {
            return SBCrypto.EncryptPassword(inPassword, RealServerManager.instance.HashKey);
        }
    }

    //used to hash release candidate developer login credentials
    public static string HashDeveloperPassword(string inPassword, bool hash)
    {
        if (!hash)
            return inPassword;

        // Hashes the UTF-8 bytes with SHA-1 and writes each of the 20 bytes as two lowercase hex
        // digits, giving 40 characters; for example, byte 10 becomes 0a.
        StringBuilder Sb = new StringBuilder();

        byte[] hashValue;
        HashAlgorithm oSha1 = new SHA1CryptoServiceProvider();
        hashValue = oSha1.ComputeHash(Encoding.UTF8.GetBytes(inPassword));

        for (int i = 0; i < hashValue.Length; i++)
        {
            Sb.Append(hashValue[i].ToString("x2"));
        }

        if (instance.debugVerbose) { Dbg.LogError("AdjustPassword done"); }

        return Sb.ToString();
    }
    #endregion

    /// <summary>
    /// Maps the tier to one of the environment fields and copies its two base URLs. The endpoint
    /// properties and the login callbacks depend on both.
    /// </summary>
    private void SetConfig(ServerTier inServer)
    {
        serverTier = inServer;
        switch (inServer){
            case ServerTier.DEV:
                _serverEnvironment = _envDev;
                break;
            case ServerTier.STAGE:
                _serverEnvironment = _envStage;
                break;
			case ServerTier.PROD:
				_serverEnvironment = _envProd;
				break;
            case ServerTier.ERIC:
                _serverEnvironment = _envEric;
                break;
            case ServerTier.COLTER:
                _serverEnvironment = _envColter;
                break;
            case ServerTier.SHEP:
                _serverEnvironment = _envShep;
                break;
            case ServerTier.BRUCE:
                _serverEnvironment = _envBruce;
                break;
            case ServerTier.JERRY:
                _serverEnvironment = _envJerry;
                break;
            case ServerTier.MIKE:
                _serverEnvironment = _envMike;
                break;
            case ServerTier.JARED:
                _serverEnvironment = _envJared;
                break;
            case ServerTier.DEV_NODE1:
                _serverEnvironment = _envDevNode1;
                break;
            case ServerTier.DEV_NODE2:
                _serverEnvironment = _envDevNode2;
                break;
            // Any tier not listed falls back to the development environment.
            default:
				_serverEnvironment = _envDev;
                break;
        }
        _webAPIURL = _serverEnvironment.webAPIURL;
        _webServicesURL = _serverEnvironment.webServicesURL;
    }

    /// <summary>
    /// Returns the first stored handler whose type is the given type or one of its base types, or
    /// null if none matches.
    /// </summary>
    private XtHandlerBase GetXtHandler(Type type){
        for(int i = 0; i < _xtHandlers.Count; i++){
            if(_xtHandlers[i].GetType().IsAssignableFrom(type)){
                return _xtHandlers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first local address that matches the pattern below. If none matches, or the DNS
    /// lookup throws, the loopback address is returned.
    /// </summary>
    public static string GetIPAddress()
    {
        // This causes skipped frames on Android device
        IPAddress ipadd = null;
        ipadd = IPAddress.Loopback;
        try
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (Regex.IsMatch(ip.ToString(), "^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9\u200C\u200B]{2}|2[0-4][0-9]|25[0-5])$"))
                {
                    ipadd = ip;
                    break;
                }
            }
        }
        catch (System.Exception)
        {
            //If this fails, defaulting to loopback, don't handle exception as it is time consuming
        }

        return ipadd.ToString();
    }

	#region login caching

	/// <summary>
	/// Updated whenever a web login finds no game server. Init starts it 30 days in the past.
	/// </summary>
	public DateTime LastMaintenanceMode { get; private set; }

    /// <summary>
    /// Keys for the legacy local save of name and token. The non-legacy path stores accounts in the
    /// account list instead.
    /// </summary>
    private static string _savedUserNameKey { get { return "savedUserName"; } }
    private static string _savedTokenKey { get { return "savedToken"; } }

    public static string GetSavedUserName()
    {
        return LocalSaveManager.GetString(_savedUserNameKey);
    }

    public static string GetSavedToken()
    {
        return LocalSaveManager.GetString(_savedTokenKey);
    }

    /// <summary>
    /// By default the current name and web token are added to the account list, with an empty
    /// string for a null token. The legacy path writes the name and, when present, the token to
    /// local storage.
    /// </summary>
    public static void SaveLoginInfo(bool useLegacy = false)
    {
        //New method saves to account list
        if(useLegacy == false)
        {
            var webAuthToken = string.Empty;
            if (instance._webAuthToken != null) webAuthToken = instance._webAuthToken;

            AccountListManager.instance.AddAccountToList(UserName, string.Empty, webAuthToken);
        }
        //Legacy saving
        else 
        {
            if (instance._webAuthToken != null)
            {
                var webToken = instance._webAuthToken;
                LocalSaveManager.SetString(_savedTokenKey, webToken);
            }

            LocalSaveManager.SetString(_savedUserNameKey, UserName);
        }
    }

    /// <summary>
    /// The token is always removed. The saved name is removed only for guest users.
    /// </summary>
    public static void ClearSavedToken()
    {
        LocalSaveManager.DeleteKey(_savedTokenKey);
        if (UserInfo.Me.IsGuest)// Note:  For real user accounts we don't want to clear user name
        {
            LocalSaveManager.DeleteKey(_savedUserNameKey);
        }
    }

    public static void ClearSavedLoginInfo()
    {
        LocalSaveManager.DeleteKey(_savedUserNameKey);
        ClearSavedToken();
    }

    /// <summary>
    /// Sets the name and web token and then saves them to the account list.
    /// </summary>
    public static void SetAndSaveLoginInfo(string userName, string token)
    {
        UserName = userName;
        instance._webAuthToken = token;
        SaveLoginInfo(false);
    }

	/// <summary>
	/// The single source of local time for the offset math, so every calculation below reads the
	/// clock the same way.
	/// </summary>
	private DateTime _now
	{
		get
		{
			return DateTime.Now;
		}
	}

	/// <summary>
	/// Stores the gap in seconds between server time and the local clock. For example, if server
	/// time is 100 seconds later than local now, the offset is 100.
	/// </summary>
	private void CalculateJamaaTimeOffset(long inJamaaTime)
	{
		// OK so we want to get the offset time that we can do addseconds with on a DateTime, calling AddSeconds on DateTime object now will give us the current JamaaTime
		DateTime serverTime = GetJamaaTime(inJamaaTime);
		// The epoch-based server time is compared with local DateTime.Now. Subtraction ignores
		// DateTimeKind, so the offset also absorbs the local time-zone difference.
		TimeSpan serverTimeSpan = serverTime - _now;

		_jamaaTimeOffsetSeconds = serverTimeSpan.TotalSeconds;
    }

    /// <summary>
    /// Stays 0 until login parameters arrive, so server time equals local time before then.
    /// </summary>
    private double _jamaaTimeOffsetSeconds = 0f;

    public double JamaaTimeInOffsetSeconds { get { return _jamaaTimeOffsetSeconds; } }

	/// <summary>
	/// Local now shifted by the offset. With an offset of 100, ten seconds after the offset was
	/// calculated this gives the server time then plus 10 seconds.
	/// </summary>
	public DateTime GetCurrentJamaaTime()
	{
		DateTime now = _now.AddSeconds(_jamaaTimeOffsetSeconds);
		return now;
	}

	/// <summary>
	/// Counts whole days since the epoch in server time. For example, 172800 seconds gives 2, and
	/// any fraction of a day is dropped by the int cast.
	/// </summary>
	public int GetCurrentJamaaTimeDay()
	{
		var jamaaSeconds = (GetCurrentJamaaTime() - _epoch).TotalSeconds;
		var secondsToMinutes = 60;
		var minutesToHours = 60;
		var hoursToDays = 24;
		var days = (int)(jamaaSeconds / secondsToMinutes / minutesToHours / hoursToDays);

		return days;
	}
	/// <summary>
	/// The server sends times as seconds counted from this epoch, and GetJamaaTime converts them
	/// back.
	/// </summary>
	private DateTime _epoch = new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Turns a server seconds value into a DateTime by adding it to the epoch; for example, 86400
	/// gives the day after the epoch.
	/// </summary>
	public DateTime GetJamaaTime(long inFromServer)
	{
		var incremental = _epoch.AddSeconds(inFromServer);
		return incremental;
	}

	/// <summary>
	/// Compares only the date part of the current server time and the given time, ignoring the time
	/// of day.
	/// </summary>
	public bool IsJamaaTimeToday(DateTime inJamaaTime)
	{
		return GetCurrentJamaaTime().Date == inJamaaTime.Date;
	}

	#endregion
}
