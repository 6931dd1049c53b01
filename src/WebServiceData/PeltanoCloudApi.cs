/*
 * Signs a user in to a cloud meeting service and reads and creates meeting locations through its
 * web API. Sign-in first retries saved cookies. Otherwise a cluster node, found through a
 * cluster-description request, says whether the email uses browser single sign-on or a password.
 * The SSO path opens the browser and waits on a loopback HTTP listener for a token, then swaps
 * that token for a session cookie. All requests share one static cookie container and one
 * logged-in flag; the public calls run Login before fetching. Failures are shown in message boxes,
 * and the caller gets null or an empty result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Peltano.Cloud.Outlook.AddIn.LocalStorage;
using Peltano.Cloud.Outlook.AddIn.Utility;
using Peltano.Cloud.Outlook.AddIn.ValueTypes;
using NHttp;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltano.Cloud.Outlook.AddIn.WebServiceData
{
    /// <summary>
    /// Static holder of one session per process: the cookie container, the logged-in flag and both
    /// caches are shared by every caller, so signing in as one account affects all later requests.
    /// </summary>
    public static class PeltanoCloudApi
    {
        //////////////////////////////
        // Private data 
        ////

        private static readonly object LoginLock = new object();
        /// <summary>
        /// Taken only around the second null check in GetMeetingLocations; the fetch itself runs
        /// outside the lock, since an await cannot sit inside a lock block.
        /// </summary>
        private static readonly object MeetingsListLock = new object();
        /// <summary>
        /// Handed to every HttpWebRequest, so cookies the server sets at sign-in are sent with each
        /// later API call; Login replaces it with an empty one and StillLoggedIn fills it from
        /// saved settings.
        /// </summary>
        private static CookieContainer _cookieContainer;
        /// <summary>
        /// Written by a password sign-in that returns an OK result, by StillLoggedIn and by the SSO
        /// email check; cleared by Logout and by Login with forceRefresh. GetWebResponse shows
        /// service errors only while it is false.
        /// </summary>
        private static bool _loggedIn;
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PeltanoCloudApi).Name);
        /// <summary>
        /// Null means not fetched yet; otherwise the combined meeting rooms, non-personal users and
        /// shared devices that GetMeetingLocations returns and CreateMeeting extends.
        /// </summary>
        private static IEnumerable<IMeetingLocation> _meetingLocationsCache;
        /// <summary>
        /// Every account from the last account-list call, personal ones included.
        /// </summary>
        private static IEnumerable<User> _userCache;
        /// <summary>
        /// Loopback listener for the SSO redirect; replaced on each SSO attempt and stopped once a
        /// success request arrives.
        /// </summary>
        private static HttpServer _httpServer;
        /// <summary>
        /// Completed by GetCookieFromToken; LoginWithSso returns its task, so Login waits until the
        /// browser sign-in comes back.
        /// </summary>
        private static TaskCompletionSource<bool> _ssoLoginComplete;
        /// <summary>
        /// Used only for the loopback redirect address handed to the sign-in page.
        /// </summary>
        private const string InsecureApiScheme = "http";
        private const string SecureApiScheme = "https";
        private const string ApiSubdomain = "manage";
        private const string ApiPath = "api/";
        private const string UrlAuthoritySeparator = ".";
        /// <summary>
        /// Splits each line of the cluster answers at its first occurrence only.
        /// </summary>
        private const char NameValueSeparator = '=';
        private const string NameValueDelimiter = ":";
        private const string StringDelimiter = "\"";
        private const string WordDelimiter = " ";

        /// <summary>
        /// Its answer is name=value lines; keys containing node_ip give the cluster nodes that the
        /// email check tries in turn.
        /// </summary>
        private const string ClusterDescriptorRequest =
            "https://webapp.videoservice.example/SeldetixCarrierServer/useragentapi?api=describeCluster";

        /// <summary>
        /// Written to the browser once the token arrives; {0} is the next value from the callback
        /// query, so the page refreshes to it at once.
        /// </summary>
        private const string SuccessRedirect = "<html><head><META http-equiv='refresh' content='0;URL={0}'></head>";
        /// <summary>
        /// First port tried for the loopback listener; GetFreePort counts up from here.
        /// </summary>
        private const int StartingPort = 7777;

        private const string SeldetixCarrierServerName = "SeldetixCarrierServer";
        private const string NodeIpKey = "node_ip";
        private const string UserAgentApiName = "useragentapi";
        private const string EmailCheckApiParameterName = "api";
        private const string EmailCheckApiParameterValue = @"emailCheck";
        private const string EmailAddressParameterName = "email";
        /// <summary>
        /// Query key inside the decoded cookie whose value is the hex cipher text.
        /// </summary>
        private const string EncryptedDataParameterName = "enc_data";

        /// <summary>
        /// Both the path suffix of the loopback redirect and the expected body of the getcookie
        /// answer, which is compared ignoring case.
        /// </summary>
        private const string SuccessFlag = "success";
        private const string LoginServicePath = @"ls";
        private const string GetCookieMethod = @"getcookie";
        private const string TokenParameterName = "token";
        private const string SourceParameterName = "source";
        private const string NextParameterName = "next";
        /// <summary>
        /// Sent as the source value on both the browser sign-in URL and the getcookie call.
        /// </summary>
        private const string ThickClientSourceName = "peltano.sky.thickclient";
        private const string ClientCookieName = @"CLIENT";
        /// <summary>
        /// Integer flag in the email-check answer: nonzero means SSO.
        /// </summary>
        private const string LoginResultTypeName = @"loginSupportType";
        private const string LoginServiceUrlName = @"loginServiceURL";

        private const string Command_Login = "login";
        private const string Command_Logout = "logout";
        private const string Command_CreateMeeting = "createMeetingAccount";
        private const string Command_GetMeetingRooms = "getMeetingAccountList";
        private const string Command_GetUserAccountList = "getUserAccountList";
        private const string Command_GetDeviceList = "getDeviceList";
        /// <summary>
        /// {0} is filled with the user's own connections ID from GetMyPhoneExtension.
        /// </summary>
        private const string Command_GetUserAccountCallMeDetails = "getUserAccountCallMeDetails?connectionsID={0}";
        private const string Command_GetLoggedInUserAccount = "getLoggedInUserAccount";

        /// <summary>
        /// Filled in order with the server URI, the login command, then the URL-encoded user ID and
        /// password.
        /// </summary>
        private const string LoginParameterizedRequest = @"{0}{1}?login={2}&password={3}";

        private const string Field_MeetingList = "meetingList";
        private const string Field_UserList = "userList";
        private const string Field_DeviceList = "deviceList";
        private const string Field_UUID = "uuid";
        private const string ResultNodeName = "RES";
        private const string ResultCodeNodeName = "COD";
        private const string ResultOk = "OK";
        private const string ConnectionsID = @"connectionsID";
        /// <summary>
        /// Every JSON answer is searched for this exact text, with no spaces around the colon; an
        /// answer without it is treated as an error.
        /// </summary>
        private const string ResultOkToken = "\"" + ResultNodeName + "\":\"" + ResultOk + "\"";

        /// <summary>
        /// User accounts of this usage type are left out of the meeting locations; devices are kept
        /// only when their type is SHARED.
        /// </summary>
        private const string UsageTypePersonal  = "PERSONAL";
        private const string UsageTypeShared = "SHARED";

        /// <summary>
        /// Read from the name=value answers when RES is not OK, to build the message that is shown
        /// and logged.
        /// </summary>
        private const string ErrorCodeKey = "errorCode";
        private const string ErrorDescriptionKey = "errorDescription";

        ///////////////////////////////
        // EncryptionKeyConstats
        ///
        private const string Key = "YOUR_AES_KEY_16B";
        private const string IV = "abcdefghijklmnop";

        ///////////////////////////////
        //Class Structure
        private class LoginDetails
        {
            /// <summary>
            /// True once a cluster node answered the email check with RES=OK.
            /// </summary>
            public bool ResultOk { get; set; }
            /// <summary>
            /// Taken from the loginSupportType flag; it decides between SSO and password sign-in.
            /// </summary>
            public bool UserIsSso { get; set; }
            /// <summary>
            /// Address of the browser sign-in page; its scheme and authority also build the
            /// getcookie URL.
            /// </summary>
            public string LoginServiceUrl { get; set; }
        }

        //////////////////////////////
        // Public data 
        ////
        public static async Task<bool> Login(string domain, string userId, string password, bool forceRefresh = false)
        {
            // Only drops the flag; the old session is not logged out on the server, and its
            // cookies are replaced below.
            if (forceRefresh)
            {
                _loggedIn = false;
            }

            // Fast path: most calls in this class run Login first and return here once signed in.
            if (_loggedIn)
            {
                return true;
            }

            // Rechecks the flag under the lock; the lock is released before any await, so the
            // sign-in steps below are not held under it.
            lock (LoginLock)
            {
                if (_loggedIn)
                {
                    return true;
                }
            }
            
            _loggedIn = false;
            // Starts from an empty container; StillLoggedIn adds the saved cookies to it and swaps
            // in another empty one if they are rejected.
            _cookieContainer = new CookieContainer();
            // A new sign-in may be another account's: its lists are fetched anew
            _meetingLocationsCache = null;
            _userCache = null;

            // See if the last cookies we have stored will still work
            if (await StillLoggedIn())
            {
                // StillLoggedIn set the flag before returning true, so this returns true.
                return _loggedIn;
            }

            // This setting skips the email check and always uses the password.
            if (SettingsManager.Current.ForceNonSso)
            {
                await LoginWithPassword(domain, userId, password);
            }
            else
            {
                // Analyze user name to see if we need SSO
                LoginDetails loginDetails = await GetLoginDetailsFromEmailAddress(userId);

                // Null only when the cluster data could not be read, and then Login returns false
                // without trying. A result with ResultOk false (no node answered) has UserIsSso
                // false, so it takes the password path.
                if (loginDetails != null)
                {
                    if (loginDetails.UserIsSso)
                    {
                        // Waits until the browser sign-in ends; the task's own value is not used,
                        // and Login returns the flag set by GetCookieFromToken.
                        await LoginWithSso(loginDetails.LoginServiceUrl, userId);
                    }
                    else
                    {
                        await LoginWithPassword(domain, userId, password);
                    }
                }
            }

            // The outcome is the shared flag, not any of the awaited calls' return values.
            return _loggedIn;
        }

        // Used by the UI to determine if some logic is appropriate (require manual login for new user, etc.)
        public static async Task<bool> IsLoginTypeSso(string userId)
        {
            LoginDetails loginDetails = await GetLoginDetailsFromEmailAddress(userId);

            // Null (no cluster data) and ResultOk false (no node answered, or a node rejected the
            // address) both reach the UI as an ArgumentException, unlike Login which falls back to
            // a password.
            if (loginDetails == null || !loginDetails.ResultOk)
            {
                throw new ArgumentException(@"Invalid email ID");
            }

            return loginDetails.UserIsSso;
        }

        public static async Task<MeetingRoom> CreateMeeting(string name, string description, string passcode)
        {
            // Without stored credentials nothing is sent and the caller gets null.
            if (!SettingsManager.CredentialsPresent)
            {
                return null;
            }

            // The forced refresh also signs in through GetMeetingLocations and refills the cache
            // before the new room is added to it.
            await GetMeetingLocations(true);

            // If sign-in failed the cache stayed null, so returning here also keeps the Concat
            // below from running on null.
            if (!_loggedIn)
            {
                return null;
            }

            // The new room's owner is the signed-in account, read from getLoggedInUserAccount.
            string currentUserConnectionId = await GetLoggedUserConnectionID();

            if (currentUserConnectionId == null)
            {
                return null;
            }

            // Null when the server refused or could not be reached; GetPostWebResponse has already
            // shown why.
            var meetingRoom = await CreateMeetingRoom(name, description, passcode, currentUserConnectionId);

            if (meetingRoom != null)
            {
                // Appends the server's copy of the room; MeetingLocationComparer decides whether
                // it matches one already listed.
                _meetingLocationsCache = _meetingLocationsCache.Concat(new [] { meetingRoom }).Distinct(new MeetingLocationComparer());
            }
            
            return meetingRoom;
        }

        public static async Task<IEnumerable<IMeetingLocation>> GetMeetingLocations(bool forceRefresh = false)
        {
            // Dropping the cache makes the code below fetch all three lists again.
            if (forceRefresh)
            {
                _meetingLocationsCache = null;
            }

            if (_meetingLocationsCache == null)
            {
                // Second check: another caller may have filled the cache since the first one.
                lock (MeetingsListLock)
                {
                    if (_meetingLocationsCache != null)
                    {
                        return _meetingLocationsCache;
                    }
                }

                // With no credentials, or if sign-in fails, the cache stays null and null is
                // returned.
                if (SettingsManager.CredentialsPresent)
                {
                    await Login(SettingsManager.Current.Domain, SettingsManager.Current.UserId, SettingsManager.Current.Password);
                    if (_loggedIn)
                    {
                        // The three fetches run at once; each repeats Login, which returns at once
                        // because the flag is already set.
                        var getMeetingRoomsTask= GetMeetingRooms();
                        var getNonPersonalUsersTask = GetNonPersonalUsers();
                        var getSharedDevicesTask = GetSharedDevices();

                        // Each fetch catches its own JSON errors and yields an empty list, so one
                        // bad list leaves the others in the result.
                        await Task.WhenAll(getMeetingRoomsTask, getNonPersonalUsersTask, getSharedDevicesTask);

                        var meetingRooms = getMeetingRoomsTask.Result;
                        var nonPersonalUsers = getNonPersonalUsersTask.Result;
                        var sharedDevices = getSharedDevicesTask.Result;

                        _meetingLocationsCache = meetingRooms;
                        // The cache is a deferred Concat and Distinct over the three lists,
                        // evaluated again on each enumeration. Example: 3 rooms, 2 users and 1
                        // device give up to 6 locations, fewer if the comparer finds duplicates.
                        _meetingLocationsCache = _meetingLocationsCache.Concat(nonPersonalUsers).Concat(sharedDevices).Distinct(new MeetingLocationComparer());
                    }
                }
            }

            return _meetingLocationsCache;
        }
    
        public static async Task<bool> MeetingRoomHasPin(string phoneExtension)
        {
            if (phoneExtension == null)
            {
                return false;
            }
            // Only entries of type MeetingRoom are searched, so users and devices never match; a
            // room that is not found or has a blank pin gives false.
            var meetingLocation = await GetMeetingRoom(phoneExtension);
            return !string.IsNullOrWhiteSpace(meetingLocation?.pin);
        }

        public static async Task<bool> MeetingRoomIsOwnedByCurrentUser(string phoneExtension)
        {
            if (phoneExtension == null)
            {
                return false;
            }
            var meetingRoom = await GetMeetingRoom(phoneExtension);

            // Exact, case-sensitive match of the owner email against the stored user ID.
            return meetingRoom != null && meetingRoom.ownerEmail == SettingsManager.Current.UserId;
        }

        public static async Task<string> GetMeetingRoomPin(string phoneExtension)
        {
            if (phoneExtension == null)
            {
                return string.Empty;
            }
            var meetingRoom = await GetMeetingRoom(phoneExtension);

            // A missing room gives an empty string; a found room's pin is returned as it is.
            return meetingRoom != null ? meetingRoom.pin : string.Empty;
        }

        public static async Task<string> GetMyPhoneExtension()
        {
            if (SettingsManager.CredentialsPresent)
            {
                // GetNonPersonalUsers fills _userCache as a side effect; its return value drops
                // personal accounts, so the cache is read instead.
                if (_userCache == null)
                {
                    await GetNonPersonalUsers();
                }

                if (_userCache != null)
                {
                    // Exact match of account email to the stored user ID; no match gives an empty
                    // string.
                    User CurrentUser =
                        _userCache.FirstOrDefault(user => user.email == SettingsManager.Current.UserId);

                    if (CurrentUser != null)
                    {
                        return CurrentUser.connectionsId;
                    }
                }
            }
            return string.Empty;
        }

        public static async Task<string> GetMyName()
        {
            if (SettingsManager.CredentialsPresent)
            {
                // Same lookup as GetMyPhoneExtension, returning the account's user name.
                if (_userCache == null)
                {
                    await GetNonPersonalUsers();
                }

                if (_userCache != null)
                {
                    User CurrentUser =
                        _userCache.FirstOrDefault(user => user.email == SettingsManager.Current.UserId);

                    if (CurrentUser != null)
                    {
                        return CurrentUser.userName;
                    }
                }
            }
            return string.Empty;
        }

        public static async Task<string> GetPhoneExtension(string selectedMeetingRoom)
        {
            if (SettingsManager.CredentialsPresent)
            {
                var meetingLocations = await GetMeetingLocations();
                if (meetingLocations != null)
                {
                    try
                    {
                        // Matches the title exactly; with duplicate titles the first location in
                        // cache order wins.
                        var selectedMeeting = meetingLocations.FirstOrDefault(room => room.title == selectedMeetingRoom);
                        if (selectedMeeting != null)
                        {
                            return selectedMeeting.connectionsId;
                        }
                    }
                    catch (Exception e)
                    {
                        // The resource text is the message and the exception text the window
                        // title.
                        MessageBox.Show(Properties.Resources.MeetingRoomExtensionNotFound, e.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            return string.Empty;
        }

        public static async Task<List<InboundPreferredNumber>> InboundPreferredNumbers()
        {
            if (SettingsManager.CredentialsPresent)
            {
                await Login(SettingsManager.Current.Domain, SettingsManager.Current.UserId, SettingsManager.Current.Password);
                if (_loggedIn)
                {
                    // An empty extension still sends the request, with an empty connectionsID
                    // value.
                    string mePhoneExtension = await GetMyPhoneExtension();
                    string queryParameter = string.Format(Command_GetUserAccountCallMeDetails, mePhoneExtension);
                    string queryWithLogin = GetServerUri(SettingsManager.Current.Domain) + queryParameter;
                    // The answer must carry the OK result; otherwise GetWebResponse returns null
                    // and the empty list below is returned.
                    string userCallMeDetails = await GetWebResponse(queryWithLogin, false, 12000);
                    if (userCallMeDetails != null)
                    {
                        try
                        {
                            // Any parse failure is logged with the raw answer and gives the empty
                            // list below.
                            var callMeObj = JsonConvert.DeserializeObject<UserAccountCallMeDetails>(userCallMeDetails);
                            return callMeObj.pstnInboundPreferredNumbers;
                        }
                        catch
                        {
                            Logger.Warn("Invalid JSON returned from GetUserAccountCallMeDetails: " + userCallMeDetails);
                        }
                    }
                }
            }
            return new List<InboundPreferredNumber>();
        }

        public static void Logout()
        {
            // Runs synchronously on the calling thread; a failed request throws out of Logout
            // before the flag and saved cookies are cleared.
            HttpWebRequest myWebRequest =
                (HttpWebRequest) WebRequest.Create(GetServerUri(SettingsManager.Current.Domain) + Command_Logout);
            if (_cookieContainer == null)
            {
                // Right after a start: the saved session, as StillLoggedIn loads it
                _cookieContainer = new CookieContainer();
                SettingsManager.Current.Cookies?.ForEach(c => _cookieContainer.Add(c));
            }
            myWebRequest.CookieContainer = _cookieContainer;
            HttpWebResponse myWebResponse = (HttpWebResponse) myWebRequest.GetResponse();
            myWebResponse.Close();
            _loggedIn = false;
            // Drops the saved session, so the next Login cannot reuse it.
            SettingsManager.Current.Cookies = null;
            SettingsManager.Save();
        }

        //////////////////////////////
        // Private functions
        ////
        private static Task<bool> LoginWithSso(string loginServiceUrl, string userId)
        {
            // A fresh completion source per attempt; Login awaits its task until
            // GetCookieFromToken sets it.
            _ssoLoginComplete = new TaskCompletionSource<bool>();

            // Loopback only, on the first free port at or above 7777.
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Loopback, GetFreePort(StartingPort));

            InitializeHttpServer(endPoint, loginServiceUrl, userId);

            // Opens the sign-in page in the default browser; its next value points back to the
            // listener, which is already running.
            System.Diagnostics.Process.Start(BuildLoginUri(loginServiceUrl, endPoint));

            // The task stays pending until a request ending in success reaches the listener.
            return _ssoLoginComplete.Task;
        }

        private static async Task LoginWithPassword(string domain, string userId, string password)
        {
            // Cookies set by the server land in _cookieContainer through GetWebResponse; the
            // answer is non-null only with the OK result, and ignoreSSL defaults to true here.
            string result =
                await GetWebResponse(string.Format(LoginParameterizedRequest, GetServerUri(domain), Command_Login,
                                                    HttpUtility.UrlEncode(userId), HttpUtility.UrlEncode(password)));
            // Any OK answer counts as signed in; a refused login gives null, shows the mapped
            // error and leaves the flag false.
            if (result != null)
            {
                _loggedIn = true;
            }
        }

        private static void InitializeHttpServer(IPEndPoint endPoint, string loginServiceUrl, string userId)
        {
            // A sign-in left in the browser: its server gives up its port
            _httpServer?.Dispose();
            _httpServer = new HttpServer();

            // Runs for every request on the listener; only a path ending in success is acted on,
            // and other requests are ignored.
            _httpServer.RequestReceived +=
                async (s, e) =>
                {
                    if (e.Request.Path.EndsWith(SuccessFlag))
                    {
                        // The sign-in page calls back with token and next as query values.
                        var query = HttpUtility.ParseQueryString(e.Request.Url.Query);
                        string token = query[TokenParameterName]?.Trim();
                        string next = query[NextParameterName]?.Trim();

                        // The redirect page is written and its writer disposed before the token
                        // exchange starts.
                        using (StreamWriter output = new StreamWriter(e.Response.OutputStream))
                        {
                            output.Write(SuccessRedirect, next);
                        }

                        // Exchange the token we get back for a cookie
                        await GetCookieFromToken(loginServiceUrl, token, userId);
                        try
                        {
                            // The listener stops itself after the first success; if it is already
                            // disposed, the error is only logged.
                            _httpServer.Stop();
                            _httpServer.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Logger.Warn(@"Attempt to stop/dispose HttpServer when it is already disposed", ex);
                        }
                    }
                };

            _httpServer.EndPoint = endPoint;
            // Listening starts on the chosen port before LoginWithSso opens the browser.
            _httpServer.Start();
        }

        private static async Task GetCookieFromToken(string loginServiceUrl, string token, string userId)
        {
            // Uses the sign-in page's scheme and authority with the ls/getcookie path, plus token
            // and source values.
            string cookieUrl = BuildGetCookieUri(loginServiceUrl, token).ToString();

            // A plain-text answer compared with success; the session cookie from this answer goes
            // into _cookieContainer.
            string response = await GetWebResponse(cookieUrl, true, 12000, false);

            if (string.Equals(response, SuccessFlag, StringComparison.InvariantCultureIgnoreCase))
            {
                // The flag depends on the email check, while the saved cookies and the completed
                // task below do not.
                _loggedIn = await ValidateEmailMatchesSso(userId);

                SettingsManager.Current.Cookies = CookieContainerHelper.List(_cookieContainer);
                SettingsManager.Save();

                // Completes the task Login awaits; Login then returns the flag set above.
                _ssoLoginComplete.SetResult(true);
            }
            else
            {
                // The token was not taken: the sign-in ends, not signed in
                _ssoLoginComplete.SetResult(false);
            }
        }

        private static async Task<bool> ValidateEmailMatchesSso(string userId)
        {
            // First we need to get the account list
            await GetUserAccountList();

            // Next - verify the account list contains the given email address

            if (_userCache != null && _userCache.All(user => user.email != userId))
            {
                // Reached only when a list was read and no account has exactly this email; a null
                // cache, as after a failed list read, lets the check pass.
                ShowEmailMismatchError();
                return false;
            }

            return true;
        }

        private static string BuildLoginUri(string loginServiceUrl, IPEndPoint endPoint)
        {
            // Keeps the sign-in page's own path and query and adds source and next to them.
            Uri originalUri = new Uri(loginServiceUrl);

            UriBuilder uriBuilder = GetSchemeAndAuthorityFromUrl(loginServiceUrl);

            uriBuilder.Path = originalUri.AbsolutePath;

            NameValueCollection parameters = HttpUtility.ParseQueryString(originalUri.Query);
            // A collection from ParseQueryString URL-encodes all values when turned back into a
            // string at the end.
            parameters.Add(SourceParameterName, ThickClientSourceName);

            UriBuilder localEndPoint =
                new UriBuilder(InsecureApiScheme, endPoint.ToString())
                {
                    Path = SuccessFlag
                };

            // UriBuilder can bracket a host that contains a colon; removing the brackets leaves a
            // plain host:port address for the page to redirect to.
            string modifiedUri = localEndPoint.ToString().Replace("[", "")
                                              .Replace("]", "");

            parameters.Add(NextParameterName, modifiedUri);
            uriBuilder.Query = parameters.ToString();

            return uriBuilder.ToString();
        }

        private static UriBuilder BuildGetCookieUri(string loginServiceUrl, string token)
        {
            UriBuilder uriBuilder = GetSchemeAndAuthorityFromUrl(loginServiceUrl);

            // Only scheme and authority of the sign-in page are kept; the path becomes
            // ls/getcookie.
            uriBuilder.Path = string.Join("/",
                                          new[]
                                          {
                                              LoginServicePath,
                                              GetCookieMethod
                                          }
                    );

            // An empty parsed collection is used because its ToString URL-encodes values, so the
            // token is escaped in the query.
            NameValueCollection parameters = HttpUtility.ParseQueryString(string.Empty);

            parameters.Add(TokenParameterName, token);
            parameters.Add(SourceParameterName, ThickClientSourceName);

            uriBuilder.Query = parameters.ToString();
            return uriBuilder;
        }

        private static string BuildCreateMeetingJson(string name, string description, string passcode, string currentUserConnectionId)
        {
            // Null description and passcode become empty strings; lecturer and moderator are sent
            // empty and the owner is the signed-in account.
            return JsonConvert.SerializeObject(new Meeting()
            {
                title = name,
                description = description ?? string.Empty,
                lecturerConnectionsId = string.Empty,
                moderatorConnectionsId = string.Empty,
                ownerConnectionsId = currentUserConnectionId,
                pin = passcode ?? string.Empty
            });
        }


        private static async Task<MeetingRoom> CreateMeetingRoom(string name, string description, string passcode, string currentUserConnectionId)
        {

            var meetingJson = BuildCreateMeetingJson(name, description, passcode, currentUserConnectionId);

            // POST with the JSON body; without the OK result the code is shown as a create-meeting
            // error and null comes back.
            var response = await GetPostWebResponse(GetServerUri(SettingsManager.Current.Domain) + Command_CreateMeeting, meetingJson);
            if (response == null)
            {
                return null;
            }

            // The whole OK answer is read as the new room.
            return JsonConvert.DeserializeObject<MeetingRoom>(response);
        }

        private static UriBuilder GetSchemeAndAuthorityFromUrl(string url)
        {
            // Parses the URL twice and keeps only scheme and authority; an invalid URL throws
            // UriFormatException.
            return new UriBuilder(new Uri(url).Scheme, new Uri(url).Authority);
        }

        private static async Task<IEnumerable<IPAddress>> GetClusterAddresses()
        {
            // Plain text, not JSON; a null answer yields an empty collection and so a service
            // error below.
            string clusterAddressPage = await GetWebResponse(ClusterDescriptorRequest, true, 12000, false);

            NameValueCollection namedValues = GetNameValuePairsFromNewlineDelimitedResponse(clusterAddressPage);

            // An answer without RES=OK is shown to the user and gives null, which stops the
            // sign-in.
            if (ServiceResultError(namedValues))
            {
                Logger.Fatal(@"Failed to retrieve cluster data");
                return null;
            }

            List<IPAddress> result = new List<IPAddress>(namedValues.Count);

            // Every key containing node_ip counts, in the order the answer listed them; values
            // that are not IP addresses are skipped.
            namedValues.AllKeys.Where(k => k.Contains(NodeIpKey)).ToList()
                                .ForEach(key =>
                                         {
                                             IPAddress address;
                                             if (IPAddress.TryParse(namedValues[key], out address))
                                             {
                                                 result.Add(address);
                                             }
                                         });

            return result;
        }

        private static NameValueCollection GetNameValuePairsFromNewlineDelimitedResponse(string delimitedResponse)
        {
            NameValueCollection namedValues = new NameValueCollection();

            if (!string.IsNullOrWhiteSpace(delimitedResponse))
            {
                // Splits on line feeds only; with CRLF endings each value keeps its trailing
                // carriage return.
                delimitedResponse.Split(new[]
                                        {
                                            '\n'
                                        }
                        ).ToList()
                                 .ForEach(line =>
                                          {
                                              // Only the first = separates, so a=b=c gives key a
                                              // and value b=c; lines without = are skipped.
                                              int pos = line.IndexOf(NameValueSeparator);
                                              if (pos < 0)
                                              {
                                                  return;
                                              }

                                              // A repeated key is added again, and reading it back
                                              // gives the values joined by commas.
                                              namedValues.Add(line.Substring(0, pos),
                                                              line.Substring(pos + 1));
                                          }
                    );
            }
            return namedValues;
        }

        private static async Task<LoginDetails> GetLoginDetailsFromEmailAddress(string emailAddress)
        {
            // Returned as is when the node list is empty: ResultOk false, which Login treats as a
            // password user.
            var result = new LoginDetails();

            var clusterAddresses = await GetClusterAddresses();

            if (clusterAddresses == null)
            {
                Logger.Fatal("Can't get login details due to missing cluster data");
                return null;
            }

            var clusterAddressList = clusterAddresses.ToList();

            // Nodes are tried in list order; an unreachable node yields ResultOk false and the
            // next one is tried.
            for (var i = 0; i < clusterAddressList.Count; i++)
            {
                try
                {
                    // Throws when the node answers without RES=OK or with a flag that is not an
                    // integer; the catch below then ends the loop.
                    result = await GetLoginDetailsFromClusterIp(emailAddress, clusterAddressList[i]);

                    // Success - we're done
                    if (result.ResultOk)
                    {
                        break;
                    }
                }
                catch
                {
                    // We received bad user data - some invalid characters, etc. No use retrying with another node, it won't help
                    break;
                }
            }
            return result;
        }

        private static async Task<LoginDetails> GetLoginDetailsFromClusterIp(string emailAddress, IPAddress ipAddress)
        {
            var result = new  LoginDetails();

            // Queried by IP with the certificate check that allows a name mismatch on IP hosts;
            // the answer is plain text.
            string loginDetailPage = await GetWebResponse(BuildCheckEmailQuery(emailAddress, ipAddress), true, 12000, false);
            if (loginDetailPage == null)
            {
                // The node can't be reached or failed: the next node is tried
                return result;
            }

            NameValueCollection namedValues = GetNameValuePairsFromNewlineDelimitedResponse(loginDetailPage);

            // A node that answers with an error has already shown it; the exception ends the
            // search over nodes.
            if (ServiceResultError(namedValues))
            {
                throw new ArgumentException(@"Bad argument");
            }

            result.ResultOk = true;
            // Example: 1 gives SSO and 0 gives password; a missing or non-numeric value throws.
            result.UserIsSso = Convert.ToBoolean(int.Parse(namedValues[LoginResultTypeName]));
            result.LoginServiceUrl = namedValues[LoginServiceUrlName];

            return result;
        }

        // We need to go direct to the node to avoid redirect, which will discard our query in the cloud service
        private static string BuildCheckEmailQuery(string emailAddress, IPAddress ipAddress)
        {
            // Addresses the node by its IP over https, with the server and user-agent API names as
            // path and api and email as encoded query values.
            var uriBuilder = new UriBuilder(SecureApiScheme, ipAddress.ToString())
                                {
                                    Path = string.Join("/",
                                                        new[]
                                                        {
                                                            SeldetixCarrierServerName,
                                                            UserAgentApiName
                                                        }
                                        )
                                };

            NameValueCollection parameters = HttpUtility.ParseQueryString(string.Empty);
            parameters.Add(EmailCheckApiParameterName, EmailCheckApiParameterValue);
            parameters.Add(EmailAddressParameterName, emailAddress);

            uriBuilder.Query = parameters.ToString();

            return uriBuilder.Uri.AbsoluteUri;
        }

        private static async Task<IEnumerable<MeetingRoom>> GetMeetingRooms()
        {
            if (SettingsManager.CredentialsPresent)
            {
                await Login(SettingsManager.Current.Domain, SettingsManager.Current.UserId, SettingsManager.Current.Password);
                if (_loggedIn)
                {
                    // ignoreSSL is false, so the managed host gets the default certificate
                    // validation.
                    string response = await GetWebResponse(GetServerUri(SettingsManager.Current.Domain) + Command_GetMeetingRooms, false, 12000);
                    if (response != null)
                    {
                        try
                        {
                            JObject res = JObject.Parse(response);
                            // Only the meetingList array is read; a missing field throws inside
                            // the try and gives an empty list.
                            return JsonConvert.DeserializeObject<IEnumerable<MeetingRoom>>(res[Field_MeetingList].ToString());
                        }
                        catch
                        {
                            Logger.Warn("Invalid JSON returned from GetMeetingRooms: " + response);
                        }
                    }
                }
            }
            return new List<MeetingRoom>();
        }

        private static async Task<IEnumerable<User>> GetNonPersonalUsers()
        {
            if (SettingsManager.CredentialsPresent)
            {
                await Login(SettingsManager.Current.Domain, SettingsManager.Current.UserId, SettingsManager.Current.Password);
                if (_loggedIn)
                {
                    return await GetUserAccountList();
                }
            }
            return new List<User>();
        }

        private static async Task<IEnumerable<User>> GetUserAccountList()
        {
            // Does not sign in itself; callers run Login first, and ValidateEmailMatchesSso calls
            // it right after the cookie exchange.
            string response = await GetWebResponse(GetServerUri(SettingsManager.Current.Domain) + Command_GetUserAccountList, true, 12000);
            if (response != null)
            {
                try
                {
                    // _userCache gets every account; only the returned copy drops PERSONAL ones,
                    // so the own-account lookups can still find a personal account.
                    return (_userCache = JsonConvert.DeserializeObject<IEnumerable<User>>(JObject.Parse(response)[Field_UserList].ToString()))
                                        .Where(user => user.usageType != UsageTypePersonal).ToList();
                }
                catch
                {
                    Logger.Warn("Invalid JSON returned from GetUserAccountList: " + response);
                }
            }
            return new List<User>();
        }

        private static async Task<IEnumerable<Device>> GetSharedDevices()
        {
            if (SettingsManager.CredentialsPresent)
            {
                await Login(SettingsManager.Current.Domain, SettingsManager.Current.UserId, SettingsManager.Current.Password);
                if (_loggedIn)
                {
                    string response = await GetWebResponse(GetServerUri(SettingsManager.Current.Domain) + Command_GetDeviceList, false, 12000);
                    if (response != null)
                    {
                        try
                        {
                            // Unlike users, devices are kept only when their usage type is exactly
                            // SHARED.
                            return JsonConvert.DeserializeObject<IEnumerable<Device>>(JObject.Parse(response)[Field_DeviceList].ToString())
                                        .Where(device => device.usageType == UsageTypeShared).ToList();
                        }
                        catch
                        {
                            Logger.Warn("Invalid JSON returned from GetDeviceList: " + response);
                        }
                    }
                }
            }
            return new List<Device>();
        }

        private static async Task<MeetingRoom> GetMeetingRoom(string phoneExtension)
        {
            // Get the meeting room which matches the extension, if any
            var meetingLocations = await GetMeetingLocations();
            if (meetingLocations == null)
            {
                return null;
            }
            // Returns the first MeetingRoom whose connections ID equals the extension, or null.
            return meetingLocations.OfType<MeetingRoom>()
                                   .FirstOrDefault(room => room.connectionsId == phoneExtension);
    }

        private static async Task<string> GetWebResponse(string url, bool ignoreSSL = true, int timeout = 12000, bool jsonResponse = true)
        {
            try
            {
                HttpWebRequest myWebRequest = (HttpWebRequest) WebRequest.Create(url);
                if (ignoreSSL)
                {
                    // Cluster nodes are addressed directly by IP, so their certificates cannot match the host name
                    myWebRequest.ServerCertificateValidationCallback = ValidateServerCertificate;
                }

                // Every request shares _cookieContainer, so it sends the session cookies and
                // stores any new ones.
                myWebRequest.CookieContainer = _cookieContainer;

                myWebRequest.Timeout = timeout;
                string result = await GetWebResponseData(myWebRequest);

                // Example: a body containing "RES":"OK" is returned whole; any other JSON body
                // goes on to have its COD value read.
                if (result == null || !jsonResponse || result.Contains(ResultOkToken))
                {
                    // No response (null to the caller), response just a string, or is an expected JSON blob
                    return result;
                }

                // A body that is not JSON or has no COD field throws here; that exception is none
                // of those caught below and reaches the caller.
                var responseResult = ((JValue) JObject.Parse(result)[ResultCodeNodeName]).ToString();
                // Errors are shown only while signed out, that is during sign-in; once signed in
                // the caller just gets null.
                if (!_loggedIn)
                {
                    ShowServiceError(responseResult);
                }
                // Fatal error - just return null to the caller
                return null;
            }
            catch (UriFormatException e)
            {
                // The three caught kinds are shown in a message box and give null; WebException
                // covers timeouts, refused connections and HTTP error statuses.
                ShowUriFormatException(e);
            }
            catch (IOException e)
            {
                ShowIOException(e);
            }
            catch (WebException e)
            {
                ShowCloudLoginFailure(e);
            }
            return null;
        }

        private static async Task<string>  GetPostWebResponse(string url, string json, bool ignoreSSL = true, int timeout = 12000, bool jsonResponse = true)
        {
            try
            {
                HttpWebRequest myWebRequest = (HttpWebRequest) WebRequest.Create(url);
                myWebRequest.Method = @"POST";
                myWebRequest.Accept = @"application/json, text/plain, */*";
                myWebRequest.ContentType = "application/json; charset=UTF-8";
                myWebRequest.Timeout = timeout;

                myWebRequest.CookieContainer = _cookieContainer;

                if (ignoreSSL)
                {
                    // Cluster nodes are addressed directly by IP, so their certificates cannot match the host name
                    myWebRequest.ServerCertificateValidationCallback = ValidateServerCertificate;
                }

                // The body is the UTF-8 bytes of the JSON, and ContentLength is set before the
                // request stream is opened.
                byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(json);
                myWebRequest.ContentLength = requestBytes.Length;
                // GetRequestStream blocks the caller until the connection is open; the body is
                // written and closed before the answer is awaited.
                using (Stream requestData = myWebRequest.GetRequestStream())
                {
                    requestData.Write(requestBytes, 0, requestBytes.Length);
                }

                string result = await GetWebResponseData(myWebRequest);

                if (result == null || !jsonResponse || result.Contains(ResultOkToken))
                {
                    // No response (null to the caller), response just a string, or is an expected JSON blob
                    return result;
                }

                var responseResult = ((JValue)JObject.Parse(result)[ResultCodeNodeName]).ToString();
                // CreateMeetingRoom is the one caller of this POST, so a refusal while signed in
                // is shown with the create-meeting messages.
                if (!_loggedIn)
                {
                    ShowServiceError(responseResult);
                }
                else
                {
                    ShowCreateMeetingError(responseResult);
                }
                // Fatal error - just return null to the caller
                return null;
            }
            catch (UriFormatException e)
            {
                ShowUriFormatException(e);
            }
            catch (IOException e)
            {
                ShowIOException(e);
            }
            catch (WebException e)
            {
                ShowCloudLoginFailure(e);
            }
            return null;
        }

        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }

            var request = sender as HttpWebRequest;
            // Accepts only when the sole error is a name mismatch and the request went to a bare
            // IPv4 or IPv6 address; a mismatch plus an untrusted chain, or a mismatch on a host
            // name, is rejected.
            return errors == SslPolicyErrors.RemoteCertificateNameMismatch
                   && request != null
                   && (request.RequestUri.HostNameType == UriHostNameType.IPv4
                       || request.RequestUri.HostNameType == UriHostNameType.IPv6);
        }

        private static async Task<string> RetryLogin(HttpWebRequest myWebRequest)
        {
            // Try once to logn with our credentials
            bool loginSuccessful  = await Login(SettingsManager.Current.Domain, SettingsManager.Current.UserId, SettingsManager.Current.Password ,true);
            if (loginSuccessful)
            {
                string result = await GetWebResponseData(myWebRequest);

                if (result != null)
                {
                    // Verify that our command call was successful - If not, just return the error to the caller
                    if (result.Contains(ResultOkToken))
                    {
                        return result;
                    }
                    string responseResult = ((JValue) JObject.Parse(result)[ResultCodeNodeName]).ToString();
                    ShowServiceError(responseResult);
                }
            }
            // Fatal error - just return null to the caller
            return null;
        }
        
        private static async Task<string> GetWebResponseData(WebRequest myWebRequest)
        {
            // HTTP error statuses throw WebException here, which the callers catch.
            var response = await myWebRequest.GetResponseAsync();
            Stream receiveStream = response?.GetResponseStream();

            if (receiveStream == null)
            {
                return null;
            }
            string result = null;
            try
            {
                // Read errors are swallowed and give null, as does a missing stream.
                using (StreamReader readStream = new StreamReader(receiveStream))
                {
                    result = readStream.ReadToEnd();
                }
            }
            catch
            {
            }
            // Surrounding white space is trimmed, which lets getcookie's plain success text
            // compare equal.
            return result?.Trim();
        }

        private static string GetServerUri(string domain)
        {
            UriBuilder uriBuilder =
                new UriBuilder(SecureApiScheme, ApiSubdomain + UrlAuthoritySeparator + domain)
                {
                    Path = ApiPath
                };

            return uriBuilder.Uri.AbsoluteUri;
        }

        private static int GetFreePort(int startingPort)
        {
            // Search the port numbers from the starting port up to 65,535 for an available one
            int port;
            // Each step asks the system for all active connections and listeners; the first port
            // used by neither is taken.
            for (port = startingPort; port <= IPEndPoint.MaxPort; port++)
            {
                if (PortIsAvailable(port))
                {
                    break;
                }
            }
            return port;
        }

        private static bool PortIsAvailable(int port)
        {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

            // A port counts as used if any open connection has it as its local port or any
            // listener holds it, on any address.
            bool result =
                ipGlobalProperties.GetActiveTcpConnections()
                                    .All(connectionInfo => connectionInfo.LocalEndPoint.Port != port);

            if (ipGlobalProperties.GetActiveTcpListeners().Any(connectionInfo => connectionInfo.Port == port))
            {
                result = false;
            }
            return result;
        }

        private static string GetUuidFromEncryptedCookie(Cookie cookie)
        {
            string result = null;
            try
            {
                // The first and last characters of the cookie value are dropped before Base64
                // decoding; the decoded bytes are read as a UTF-8 query string.
                byte[] cipherText = Convert.FromBase64String(
                    cookie.Value.Substring(1, cookie.Value.Length - 2)
                    );

                // Crack the cookie data and extract the UUID from the JSON
                byte[] EncData =
                    HexStringToByteArray(
                        HttpUtility.ParseQueryString(System.Text.Encoding.UTF8.GetString(cipherText))[
                                                        EncryptedDataParameterName]);

                byte[] KeyBytes = System.Text.Encoding.UTF8.GetBytes(Key);
                byte[] IVBytes = System.Text.Encoding.UTF8.GetBytes(IV);
                var jsonString = DecryptStringFromBytes(EncData, KeyBytes, IVBytes);
                // PaddingMode.None leaves any trailing bytes in the text, and one character is cut
                // before JSON parsing.
                jsonString = jsonString.Substring(0, jsonString.Length - 1);
                // Any failure along the way, including a missing uuid field, is logged and gives
                // null.
                result = ((JValue) JObject.Parse(jsonString)[Field_UUID]).ToString();
            }
            catch (Exception e)
            {
                Logger.Warn(@"Couldn't retrieve UID from encrypted cookie", e);
            }
            return result;
        }

        private static byte[] HexStringToByteArray(String s)
        {
            int numChars = s.Length;

            // Two hex digits per byte, in either case: 0aFF gives 0x0A and 0xFF. An odd length
            // makes s[i + 1] run past the end and throw, and a non-hex digit throws
            // FormatException.
            byte[] result = new byte[numChars / 2];

            for (var i = 0; i < numChars; i += 2)
            {
                result[i/2] = (byte) ((Convert.ToInt32(s[i].ToString(), 16) << 4)
                                      + Convert.ToInt32(s[i + 1].ToString(), 16));
            }

            return result;
        }

        private static string DecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            // Check arguments. 
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException(@"cipherText");
            if (key == null || key.Length <= 0)
                throw new ArgumentNullException(@"key");
            if (iv == null || iv.Length <= 0)
                throw new ArgumentNullException(@"iv");

            string plaintext;

            // Create an Aes object 
            // with the specified key and IV. 
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;
                // With no padding the cipher text must be a whole number of 16-byte blocks, and
                // nothing is removed from the end of the plain text.
                aesAlg.Padding = PaddingMode.None;
                aesAlg.Mode = CipherMode.CBC;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption. 
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // Read the decrypted bytes from the decrypting stream 
                        // and place them in a string.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // StreamReader decodes the bytes as UTF-8 by default.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

        private static async Task<bool> StillLoggedIn()
        {
            if (SettingsManager.Current.Cookies != null)
            {
                // Adds the saved cookies to the empty container Login just made; with no saved
                // cookies the method returns false at once.
                SettingsManager.Current.Cookies.ForEach(c => _cookieContainer.Add(c));

                // Still logged in? Issue a getLoggedInUserAccount command. Null means it failed - no change in login state
                if ( await GetWebResponse(GetServerUri(SettingsManager.Current.Domain) + Command_GetLoggedInUserAccount, false, 12000) != null)
                {
                    _loggedIn = true;
                    return true;
                }

                // Clear the settings
                SettingsManager.Current.Cookies = null;
                // A fresh container, so the rejected cookies are not sent with the sign-in that
                // follows.
                _cookieContainer = new CookieContainer();
            }
            return false;
        }

        private static async Task<string> GetLoggedUserConnectionID()
        {
            string response = await GetWebResponse(GetServerUri(SettingsManager.Current.Domain) + Command_GetLoggedInUserAccount, false, 12000);
            if (response != null)
            {
                // Reads connectionsID from the account answer; a missing field makes the cast
                // yield null, and ToString then throws.
                return ((JValue)JObject.Parse(response)[ConnectionsID]).ToString();
            }
            return null;
        }

        private static bool ServiceResultError(NameValueCollection namedValues)
        {
            // A missing RES, as in an empty answer, counts as an error too.
            if (namedValues[ResultNodeName] != ResultOk)
            {
                // Example: errorCode X and errorDescription Y give X: Y, shown after the failure
                // text and a space, and logged.
                string message = namedValues[ErrorCodeKey] + @": " + namedValues[ErrorDescriptionKey];
                MessageBox.Show(Properties.Resources.CloudLoginFailureText + WordDelimiter + message,
                                Properties.Resources.ProductName,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                Logger.Error(message);
                return true;
            }
            return false;
        }

        private static void ShowServiceError(string resultCodeName)
        {
            string errMessage = string.Empty;
            // Codes with a resource text are shown with it; any other code is shown as it is.
            switch (resultCodeName)
            {
                case "E0401":
                    errMessage = Properties.Resources.CloudLoginFailureE0401;
                    break;
                case "E0131":
                    errMessage = Properties.Resources.CloudLoginFailureE0131;
                    break;
                case "E0115":
                    errMessage = Properties.Resources.CloudLoginFailureE0115;
                    break;
                case "E0127":
                    errMessage = Properties.Resources.CloudLoginFailureE0127;
                    break;
                case "ET003":
                    errMessage = Properties.Resources.CloudLoginFailureET003;
                    break;
                default:
                    errMessage = resultCodeName;
                    break;
            }
            // No separator is added between the failure text and the message here.
            MessageBox.Show(Properties.Resources.CloudLoginFailureText + errMessage,
                        Properties.Resources.ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private static void ShowCreateMeetingError(string resultCodeName)
        {
            string errMessage = string.Empty;
            switch (resultCodeName)
            {
                case "E0204":
                    errMessage = Properties.Resources.MeetintgTitleAlreadyUsedE0204;
                    break;
                case "E0801":
                    errMessage = Properties.Resources.CannotCreateMoreMeetingAccountE0801;
                    break;

                default:
                    errMessage = resultCodeName;
                    break;
            }
            // Only the code's text is shown, without the sign-in failure prefix.
            MessageBox.Show(errMessage,
                        Properties.Resources.ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private static void ShowCloudLoginFailure(WebException e)
        {
            // The exception message goes on its own line under the failure text.
            MessageBox.Show(Properties.Resources.CloudLoginFailureText + Environment.NewLine + e.Message,
                        Properties.Resources.ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private static void ShowIOException(IOException e)
        {
            // The resource text is the message and the exception message is the window title.
            MessageBox.Show(Properties.Resources.IOException, e.Message,
                MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private static void ShowUriFormatException(UriFormatException e)
        {
            MessageBox.Show(Properties.Resources.InvalidURLFormatException, e.Message,
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
        private static void ShowEmailMismatchError()
        {
            MessageBox.Show(Properties.Resources.EmailDoesNotMatchSSOCredentials, Properties.Resources.ProductName,
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
