/*
 * Turns asynchronous OCI server traffic into blocking calls through one shared instance that owns
 * the connection, session, login state and last error. Most request methods take m_SyncObject,
 * build an OCIMessage with the session id and one command, send it serialized, then call DoWait,
 * which releases the lock until a handler subscribed in AddDelegates stores the response in shared
 * fields and pulses. Initialize must run before Login, and Login before the conference and bridge
 * requests; Login also records the server's major version, which picks between request variants.
 */
using System;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using BWNet;
using BWOci;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;

namespace LorraLin
{
    /// <summary>
    /// OCI Command Handler - 
    ///    This is a singleton class. All of the OCI requests of this plugin must go through this class only.
    ///    This class implements the Broadworks/OCI objects, Serializes/Deserializes XML, Authenticates the user, 
    ///    Sends and Recieves data from Broadworks and provides response mechanism. 
    /// </summary>
    public class OCICommandHandler
    {
        #region Private Variables
        // This is a singleton class
        private static OCICommandHandler m_This = null;

        // Used to avoid different threads using this class at the same time
        // Primarily used since OnErrorResponse might be called on a different thread and is expected to alter the value of m_ErrorResponseMessage
        private readonly object m_SyncObject = new object();

        // Handles UI messages
        private UserEventHandler m_UserEventHandler;
        
        // Track the broadworks server address and port
        private string m_ServerAddress = "";

        // Port number where the client connects to	
        private int m_ServerPort = -1;

        /// <summary>
        /// Created anew by each Initialize call and set to null by Uninitialize. Login checks it
        /// for null and throws, while the conference, bridge and heartbeat requests call
        /// SendMessage on it directly, so they need Initialize to have run first. IsConnected reads
        /// its Connected flag to decide whether a login is still live.
        /// </summary>
        private BWNet.OCSConnection m_Connection;
        /// <summary>
        /// Turns each outgoing OCIMessage into the string handed to SendMessage. Initialize drops
        /// the old serializer and makes a new one together with each new connection; Uninitialize
        /// leaves it in place.
        /// </summary>
        private  BWOci.OCISerializer m_Serializer;


        // Session id sent with every OCI message
        private string m_SessionId = "MeetMe";

        // Message related to a OCC error response. This is used to display to the user when there is an error response when an error response is received
        public string m_ErrorResponseMessage = "";

        //  English version of error response message  which will be displayed to the user.
        private string m_ErrorResponseMsgSummaryEnglish = "";

        // Error response code
        public string m_ErrorResponseCode = "";

        // Will be set when a SuccessResponse is received for certain chosen commands
        private bool m_GotSuccessResponse;

        // Will be set when an ErrorResponse is received
        public bool m_GotErrorResponse;

        private static string m_msg = "";
        /// <summary>
        /// Bridge and conference id of the last delete the server confirmed. DeleteConference
        /// compares each new pair against them and answers a repeat with true without sending
        /// anything. Being static, they survive Initialize and Uninitialize, so a repeat is still
        /// skipped after a reconnect.
        /// </summary>
        private static string m_LastDeletedBridgeId = "";
        private static string m_LastDeletedConfId = "";
        /// <summary>
        /// Set to true by DeleteConference each time it skips a repeated delete; nothing in this
        /// class sets it back to false, so a reader sees whether any skip has happened on this
        /// instance so far.
        /// </summary>
        public bool confAlreadyDeleted = false;
        // Will be set to true after the client has successfully loggedin. This is
        // used to identify if the stream is alive once the user has logged in
        private bool m_LoggedIn = false;
        /// <summary>
        /// Shared between a waiting request and the response handlers. Each request clears it right
        /// before sending, and each typed response handler sets it when the received command's
        /// ToString is non-empty; the generic success, error and connection handlers never touch
        /// it. Most requests test it before DoWait so that a response already handled does not
        /// leave them waiting for a Pulse that has already passed.
        /// </summary>
        public static bool responseReceived = false;
        /// <summary>
        /// True from the start of Initialize until its connect attempt finishes, whether Connect
        /// succeeded, failed or threw, since the finally block clears it. Public and static, so
        /// code outside this class can see that a connect is in progress.
        /// </summary>
        public static bool m_ConnectInProgress = false;

        // The following are the user details that are retrieved after login
        private UserDetails m_UserDetails = new UserDetails();

        /// <summary>
        /// Leading digits of the server software version, e.g. "21", filled by
        /// OnSystemSoftwareVersionGetResponse during Login and empty before that.
        /// GetOCIMajorVersionInt turns it into the number that picks between request variants for
        /// conference details, bridge details, adds and modifies.
        /// </summary>
        private string m_OCIMajorVersion = "";
        #region CommonConference Properties
        // Contains the nonce value returned from AuthenticationRequest response
        private string m_Nonce = "";

        // Contains the logged in user id
        private string m_UserId = "";

        // This contains the system domain retrieved from system domain response
        private string m_SystemDomain = "";

        // Use this to store the reservationless conference
        private MeetMeAppointment m_ReservationlessConferenceResponse;

        // Contains list of conferences
        private ReservationlessConferences m_ReservationlessConferenceList;

        // Delegate to be set for the UserMeetMeConferencingGetConferenceListRequest
        private OciMessageDelegateTable m_DelegateTable;

        // Contains list of bridges
        private List<BridgeDetails> m_BridgeList = new List<BridgeDetails>();

        //Used to do async operation to support for slow networks
        private Thread m_GetConfThread;

        // Used when te client adds a conference; stores the server assigned moderator pin
        private MeetMeAppointment m_OneTimeConfHolder;

        //ErrTrace Singleton instance
        MeetMeLogger m_Logger = MeetMeLogger.GetInstance();
        #endregion //common conf properties
        #endregion //private variables

        #region Public Functions
        /// <summary>
        /// Values of the last "does not exist" message shown by ModifyConference, stored as
        /// strings. Together they suppress a second identical message box: the same conference
        /// failing again with the same start time, duration and title shows nothing, while a change
        /// to any of them shows the box again. Static, so they persist for the whole process.
        /// </summary>
        private static string confDateTimeLast = null;
        private static string confIdLast = null;
        private static string confHrsDurationLast = null;
        private static string confMinDurationLast = null;
        private static string confTitleLast = null;

        /// <summary>
        /// Returns the appointment that the most recent get-conference or get-bridge request was
        /// filling, which is the very object that request's caller passed in, or null before any
        /// such request.
        /// </summary>
        public MeetMeAppointment getMeetMeAppt()
        {
            return m_ReservationlessConferenceResponse;
        }

        /// <summary>
        /// Private so that GetInstance is the only way to obtain the object; it does no work, and
        /// all connection set-up is left to Initialize.
        /// </summary>
        private OCICommandHandler()
        {
        }

        /// <summary>
        /// Retrieve OCI Command Handler instance
        /// </summary>
        /// <returns>Instance of OCICommandHandler</returns>
        public static OCICommandHandler GetInstance()
        {
            // Created lazily on the first call; every later call returns the same object, so all
            // callers share one connection, one session id, one login state and one set of error
            // fields.
            if (m_This == null)
            {
                m_This = new OCICommandHandler();
            }
            return m_This;
        }

        public String GetOCIMajorVersion()
        {
            return m_OCIMajorVersion;
        }
        public int GetOCIMajorVersionInt()
        {
            int nVer = 0;
            try
            {
                // m_OCIMajorVersion holds only leading digits, so "20" parses to 20. Before Login
                // has read the version the string is empty, Parse throws FormatException and 0 is
                // returned; every version check in this class then takes its pre-19 branch, so the
                // base requests are used and ModifyConference leaves the security pin flag out.
                nVer = Int32.Parse(m_OCIMajorVersion);
            }
            catch (FormatException )
            {
                
            }
            return nVer;
        }    
        /// <summary>
        /// Determine if there os a TCP connection to the server
        /// </summary>
        /// <returns>Returns true if the client is connected to the server. Else false.</returns>
        public bool IsConnected()
        {
            bool ret;
            // The null check and the read happen under the lock so Initialize or Uninitialize
            // cannot swap the connection between them. A null connection, before Initialize or
            // after Uninitialize, counts as not connected; otherwise the connection's own
            // Connected flag is the answer.
            lock (m_SyncObject)
            {
                if (null == m_Connection)
                {
                    return false;
                }
                ret = m_Connection.Connected;
             }   
            return ret;
        }

        /// <summary>
        /// Determine if the user is already logged in and there is TCP connection to the server 
        /// </summary>
        /// <returns>Returns true if the user is already logged in. Else false.</returns>
        public bool IsLoggedIn()
        {
            bool ret;
            lock (m_SyncObject)
            {
                // The lock is re-entrant, so calling IsConnected while already holding it is
                // allowed. A closed socket also clears m_LoggedIn here, so the stored flag follows
                // the socket; the result is true only when the socket reports connected and Login
                // has completed.
                if (!IsConnected())
                {
                    // If the connection is closed then we can set the login status to false
                    m_LoggedIn = false;
                }
                ret =  m_LoggedIn;
          
            }
            return ret;
        }

        /// <summary>
        /// Gets the logged in status without querying the connection. Used to get the status for logging purposes only.
        /// </summary>
        /// <returns>Returns true if the user is already logged in. Else false.</returns>
        public bool GetCurrentLoggedInStatus()
        {
            // Reads the flag without the lock and without asking the socket, so it can still say
            // true after the connection has dropped. The flag is cleared by IsLoggedIn,
            // Initialize, Uninitialize, the start of Login, OnConnectionError and a login-related
            // error response.
            return m_LoggedIn;
        }

        /// <summary>
        /// Returns the last error response sent from the server.
        /// </summary>
        /// <returns>Error message</returns>
        public string GetLastError()
        {
            // Holds the server's error summary, a fixed English text for timeouts and connect
            // failures, the reset text from OnConnectionError, or an empty string after
            // ResetErrorMessage or after an error response that had no echo.
            return m_ErrorResponseMessage;
        }
        /// <summary>
        /// Returns the last error code sent from the server. 
        /// </summary>
        /// <returns>Error code</returns>
        public string GetLastErrorCode()
        {
            // Codes set in this class are all "Application.ERROR_..." keys, for timeouts, connect
            // failures and connection resets. OnErrorResponse clears the code and never fills it
            // from the server, so after a server error this returns an empty string.
            return m_ErrorResponseCode;
        }

        /// <summary>
        /// Connects to the broadworks server and initializes all lower level protocol handlers
        /// At this point no data is exchanged for login process yet. 
        /// </summary>
        /// <param name="ServerAddress">IP address of the OCS. Can be an IP or hostname</param>
        /// <param name="Port">Port where the BW Client connects. This must be >= 0</param>
        /// <param name="EventHandler">Handles all UI messages</param>
        /// <remarks>
        /// Throws :
        ///     ArgumentNullException : If there is an error in the arguments passed in
        /// </remarks>
        public bool Initialize(string ServerAddress, int Port, UserEventHandler EventHandler, bool useSPort)
        {
            bool isInit;

            // The whole set-up runs under m_SyncObject so no request can use the old connection or
            // session id while they are being replaced.
            lock (m_SyncObject)
            {
                 m_ConnectInProgress = true;
                m_Logger.LogEvent("OCICommandHandler::Initialize", "Initializing OCICommandHandler", "Address: " + ServerAddress + " Port: " + Port, LogType.log_information);
                m_UserEventHandler = EventHandler;

                // The event handler has already been stored when this check runs. A null or empty
                // address, or a port below 0, throws ArgumentNullException, which this method does
                // not catch; port 0 is accepted.
                if ((ServerAddress == null) || (ServerAddress.Length == 0) || (Port < 0) )
                {
                    m_Logger.LogEvent("OCICommandHandler::Initialize", "Invalid parameters", "Not a valid argument for ServerAddress or Port", LogType.log_error);
                    throw new ArgumentNullException("Not a valid argument for ServerAddress or Port");
                }

                // Reconnecting is skipped only when the user is logged in over a live socket and
                // both address and port equal the stored ones; the useSPort flag is not compared.
                // In every other case the old connection is dropped and a new one built, which
                // also logs the user out.
                if (IsLoggedIn())
                {
                    // If we are already loggedin and connected, then return if the server address and port are same
                    if ((m_ServerAddress.Length > 0) && (ServerAddress.CompareTo(m_ServerAddress) == 0)
                        && (Port == m_ServerPort))
                    {

                        m_Logger.LogEvent("OCICommandHandler::Initialize", "Return true", "user already logged in. ", LogType.log_debug);
                        return true;
                    }
                }

                // From here the previous session is abandoned: the new address and port are
                // stored, and the session id, login flag and error fields are cleared, so the next
                // Login starts from a clean state.
                m_ServerAddress = ServerAddress;
                m_ServerPort = Port;
                m_SessionId = "";
                m_LoggedIn = false;
                ResetErrorMessage();

                if (m_Connection != null)
                {
                    // Only writes a log entry when the last error text is "Login Error"; the flow
                    // is the same either way.
                    if (GetLastError() == "Login Error")
                        m_Logger.LogEvent("OCICommandHandler::Initialize", "already error only", "", LogType.log_debug);

                    // Call disconnect only if we have already created the connection and its not null
                    m_Logger.LogEvent("OCICommandHandler::Initialize", "Connection is not null", "Disconnecting and disposing", LogType.log_debug);
                    // The old connection is told to disconnect before its reference is dropped, so
                    // its socket is not left open next to the new one.
                    m_Connection.Disconnect();
                    m_Connection = null;
                }

                if (m_Serializer != null)
                {
                    m_Serializer = null;
                }

                m_Connection = new OCSConnection();
                m_Serializer = new OCISerializer("MeetMe");

                // The session id joins the host name and the current tick count, e.g.
                // "MeetMe-HOST1-638400000000000000", so each Initialize on the same machine gets a
                // different id. Every message built afterwards carries it in its SessionId item.
                String hostName = Dns.GetHostName();
                long ticks = DateTime.Now.Ticks;
                m_SessionId = "MeetMe-" + hostName + "-" + ticks;
                m_Logger.LogEvent("OCICommandHandler::Initialize", "calling AddDelegates", "", LogType.log_debug);

				
                // Subscribes the response handlers only on the first Initialize of this instance;
                // AddDelegates returns at once when its table is already set, so reconnecting does
                // not register every handler a second time.
                AddDelegates();
                // This lock is taken while the same lock is already held; Monitor allows re-entry,
                // so the inner block adds no further exclusion.
                lock (m_SyncObject)
                {
                    try
                    {
                        // A false return and a thrown exception both give isInit false, but only
                        // the false return fills the error message and code for GetLastError; an
                        // exception is written to the log with its stack trace and nothing else.
                        isInit = m_Connection.Connect(ServerAddress, Port, useSPort);

                        if (!isInit)
                        {
                            m_Logger.LogEvent("OCICommandHandler::Initialize", "Connect failed", "Address: " + ServerAddress + "; Port: " + Port, LogType.log_error);
                            m_ErrorResponseMessage = "Failed to connect to server";
                            m_ErrorResponseCode = "Application.ERROR_CONNECT_TO_SERVER";
                        }
                        else
                            m_Logger.LogEvent("OCICommandHandler::Initialize", "Connected", "Address: " + ServerAddress + "; Port: " + Port, LogType.log_debug);
                    }
                    catch (Exception ex)
                    {
                        m_Logger.LogEvent("OCICommandHandler::Initialize", "Exception", ex.StackTrace, LogType.log_debug);
                        isInit = false;
                    }
                    finally
                    {
                        // m_ConnectInProgress is cleared whether or not Connect succeeds or throws.
                        m_ConnectInProgress = false;
                    }
                }
            }
            // True when Connect reported success, or earlier when the same server was found
            // already logged in. A fresh connection is not logged in yet; Login must follow before
            // any conference request.
            return isInit;
        }

      /// <summary>
      /// Uninitializes the object. Call this before destroying the instance of OCICommandHandler
      /// </summary>
        public void Uninitialize()
        {
            // Address, port and login flag are cleared before the null check, so even without a
            // connection the instance ends up reporting not logged in. The port becomes 0 here
            // rather than the -1 it starts with.
            lock (m_SyncObject)
            {
                m_Logger.LogEvent("OCICommandHandler::Uninitialize", "Uninitializing", "", LogType.log_debug);
                m_ServerAddress = "";
                m_ServerPort = 0;
                m_LoggedIn = false;

                if (m_Connection == null)
                {
                    m_Logger.LogEvent("OCICommandHandler::Uninitialize", "Connection object null", "", LogType.log_debug);
                    return;
                }

                m_Logger.LogEvent("OCICommandHandler::Uninitialize", "Calling connection disconnect", "", LogType.log_debug);
                // make sure to remove web browser handles
                if(m_UserEventHandler!= null && m_UserEventHandler.moderatorClientWindow != null)
                {
                    m_UserEventHandler.moderatorClientWindow.Close();
                }

                // Dropping the connection makes IsConnected report false and Login throw until
                // Initialize runs again; the serializer and the registered handlers are kept and
                // reused by the next Initialize.
                m_Connection.Disconnect();

                m_Connection = null;
            }

        }

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        public void Disconnect()
        {
            lock (m_SyncObject)
            {
                // Only the socket is closed: the connection object, session id and m_LoggedIn stay
                // as they are, and IsLoggedIn clears the flag later, once the connection reports
                // itself as not connected.
                if (m_Connection != null)
                {
                    m_Connection.Disconnect();
                }
            }
        }

        /// <summary>
        /// Logs into the server with user credentials.
        /// </summary>
        /// <param name="UserId">UserId of the user with which to login. Expected to be sip: format or "sip:" shall be appended.</param>
        /// <param name="Password">Password of the user used for login</param>
        /// <param name="Domain">Domain of the user. If no domain is given or passed in the UserId then this shall be populated from the LoginResponse</param>
        /// <returns>True  - if login is successful<br></br> 
        ///     False - if login fails (e.g. Incorrect UserId/Password) 
        /// </returns>
        /// <remarks>
        /// Throws ArguemntNullException when userid or password is null
        /// </remarks>
        public Boolean Login(string UserId, string Password, ref string UserDomain, ref string SystemDomain)
        {
            m_Logger.LogEvent("OCICommandHandler::Login", "Logging in user", "", LogType.log_debug);
            lock (m_SyncObject)
            {
                // Error fields from any earlier request are cleared first, so the checks below see
                // only this login's responses.
                ResetErrorMessage();

                // Initialize must have run; without a connection this throws a plain Exception
                // instead of returning false, and nothing is sent.
                if (m_Connection == null)
                {
                    m_Logger.LogEvent("OCICommandHandler::Login", "Connection is not initialized", "", LogType.log_error);
                    throw new Exception("Not initialized");
                }

                // A null or empty user id or password throws ArgumentNullException before any
                // message is built or sent.
                if ((UserId == null) || (UserId.Length == 0) || (Password == null) || (Password.Length == 0))
                {
                    m_Logger.LogEvent("OCICommandHandler::Login", "Invalid paramters", "", LogType.log_error);
                    throw new ArgumentNullException("Either user id or password is null");
                }

                // The match is against m_UserId, which a previous Login may have completed with
                // "@" and the domain. A second call with the short id, e.g. "u1" against a stored
                // "u1@dom", does not match and runs the full login again over the same session.
                if (IsLoggedIn())
                {
                    if (UserId.CompareTo(m_UserId) == 0)
                    {
                        m_Logger.LogEvent("OCICommandHandler::Login", "User already logged in as the same user", "", LogType.log_debug);
                        // User is already logged in. Do not do anything.
                        return true;
                    }
                }

                // Login state is cleared and the new id stored before anything is sent, so when
                // authentication or the login step fails the instance reports not logged in and
                // holds the id that failed.
                m_LoggedIn = false;
                m_UserId = UserId;
                // Taken again while already held; Monitor.Wait inside DoWait releases every level
                // of a re-entered lock, so the response handlers can still get in while this
                // method waits.
                lock (m_SyncObject)
                {
                    // create the authentication request
                    OCIMessage oMessage = new OCIMessage();
                    // First of four steps: an AuthenticationRequest carrying only the user id.
                    // OnAuthenticationResponse stores the nonce from its answer in m_Nonce, which
                    // the second step needs for the password hash.
                    oMessage.ItemElementName = ItemChoiceType.SessionId;
                    oMessage.Item = m_SessionId;

                    AuthenticationRequest oAuthenticationRequest = new AuthenticationRequest();
                    oAuthenticationRequest.userId = UserId;
                    oMessage.command = new OCICommand[1];
                    oMessage.command[0] = oAuthenticationRequest;
                    oMessage.command[0].echo = "AuthenticationRequest";

                    string strMessage = m_Serializer.SerializeToString(oMessage);

                    m_Logger.LogEvent("OCICommandHandler::Login", "sending AuthenticationRequest to server", strMessage, LogType.log_debug);

                    // Reset right before each send so that neither this flag nor the error fields
                    // carry over from the previous step of the login.
                    responseReceived = false;
                    ResetErrorMessage();
                    if (!m_Connection.SendMessage(strMessage))
                    {
                        m_Logger.LogEvent("OCICommandHandler::Login", "Unable to send AuthenticationRequest message to server", "The connection is possibly reset", LogType.log_error);
                        return false;
                    }

                    // Waits up to 10 s for any handler's Pulse. A timeout becomes an
                    // Application.ERROR_TIME_OUT error with a fixed message, while a Pulse from an
                    // error response is caught by the m_GotErrorResponse check that follows.
                    if (!DoWait(10000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "No response from server. Request timed out.";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::Login", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    if (m_GotErrorResponse)
                    {
                        m_Logger.LogEvent("OCICommandHandler::Login", "Error response from server", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    // Got authentication response. Now login
                    m_Logger.LogEvent("OCICommandHandler::Login", "Creating secure hash", "", LogType.log_debug);

                    // Login with 14sp4 command which will return a domain if the user id doesn't contain the domain
                    SecureHash hashObject = new SecureHash();
                    // Second step: only the hash of the password and the nonce from step one is
                    // sent, never the password itself, so this step depends on
                    // OnAuthenticationResponse having stored m_Nonce.
                    string strSecureHashedPassword = hashObject.GetSecureHash(Password, m_Nonce, true);

                    OCIMessage oLoginMessage = new OCIMessage();
                    oLoginMessage.ItemElementName = ItemChoiceType.SessionId;
                    oLoginMessage.Item = m_SessionId;

                    // Its response is handled by OnLoginResponse14sp4, which copies locale, group,
                    // service provider, domain and other fields into m_UserDetails before pulsing;
                    // the domain is read right after this wait.
                    LoginRequest14sp4 oLoginRequest = new LoginRequest14sp4();
                    oLoginRequest.echo = "LoginRequest14sp4";
                    oLoginRequest.signedPassword = strSecureHashedPassword;
                    oLoginRequest.userId = UserId;
                    oLoginMessage.command = new OCICommand[1];
                    oLoginMessage.command[0] = oLoginRequest;
                    strMessage = m_Serializer.SerializeToString(oLoginMessage);

                    m_Logger.LogEvent("OCICommandHandler::Login", "Sending LoginRequest14sp4 request to server", "User id: " + UserId, LogType.log_debug);

                    responseReceived = false;
                    ResetErrorMessage();
                    if (!m_Connection.SendMessage(strMessage))
                    {
                        m_Logger.LogEvent("OCICommandHandler::Login", "Unable to send LoginRequest14sp4 message to server", "The connection is possibly reset", LogType.log_error);
                        return false;
                    }

                    if (!DoWait(10000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "No response from server. Request timed out.";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::Login", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    if (m_GotErrorResponse)
                    {
                        m_Logger.LogEvent("OCICommandHandler::Login", "Error response from server", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    // The user id is completed with the domain from the login response
                    UserDomain = m_UserDetails.userDomainField;
                    // Only a bare id is completed: "u1" with domain "dom" becomes "u1@dom", while
                    // an id already containing "@", or an empty or null domain, stays as it is.
                    // Later conference list, get and delete requests send this completed m_UserId.
                    if (!m_UserId.Contains("@") && UserDomain != null && UserDomain.Length > 0)
                    {
                        m_UserId = m_UserId + "@" + UserDomain;
                    }

                    
                    // The user counts as logged in from here. The two remaining requests only
                    // gather server facts; a send failure or timeout in them makes Login return
                    // false while m_LoggedIn stays true.
                    m_LoggedIn = true;

                    m_Logger.LogEvent("OCICommandHandler::Login", "User logged in", "User id: " + UserId, LogType.log_debug);

                    // Need to send additional requests to get systemDefaultDomain and systemSoftwareVersion
                    responseReceived = false;
                    // Cleared so that OnSystemSoftwareVersionGetResponse, which ignores responses
                    // once a version is stored, records the version of this server rather than
                    // keeping a previous one.
                    m_OCIMajorVersion = "";
                    oLoginMessage = new OCIMessage();
                    oLoginMessage.ItemElementName = ItemChoiceType.SessionId;
                    oLoginMessage.Item = m_SessionId;

                    SystemSoftwareVersionGetRequest oSystemSoftwareVersionGetRequest = new SystemSoftwareVersionGetRequest();

                    oLoginMessage.command = new OCICommand[1];
                    oLoginMessage.command[0] = oSystemSoftwareVersionGetRequest;
                    oLoginMessage.command[0].echo = "SystemSoftwareVersionGetRequest";
                    strMessage = m_Serializer.SerializeToString(oLoginMessage);


                    m_OCIMajorVersion = "";
                    ResetErrorMessage();
                    if (!m_Connection.SendMessage(strMessage))
                    {
                        m_Logger.LogEvent("OCICommandHandler::Login", "Unable to send SystemSoftwareVersionGetRequest message to server", "", LogType.log_error);
                        return false;
                    }

                    // Unlike the first two steps, an error response here is not treated as
                    // failure: the wait ends on its Pulse and login carries on with the version
                    // still empty, which GetOCIMajorVersionInt reads as 0.
                    if (!DoWait(10000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "No response from server. Request timed out.";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::Login", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    oLoginMessage = new OCIMessage();
                    oLoginMessage.ItemElementName = ItemChoiceType.SessionId;
                    oLoginMessage.Item = m_SessionId;

                    // The fourth step asks for the system domain. OnSystemDomainListResponse
                    // stores systemDefaultDomain in m_SystemDomain; the field is cleared before
                    // sending because that handler ignores responses while it already holds a
                    // value.
                    SystemDomainGetListRequest oSystemDomainGetListRequest = new SystemDomainGetListRequest();

                    oLoginMessage.command = new OCICommand[1];
                    oLoginMessage.command[0] = oSystemDomainGetListRequest;
                    oLoginMessage.command[0].echo = "SystemDomainGetListRequest";
                    strMessage = m_Serializer.SerializeToString(oLoginMessage);

                    m_Logger.LogEvent("OCICommandHandler::Login", "Sending SystemDomainGetListRequest to server", strMessage, LogType.log_debug);

                    responseReceived = false;
                    m_SystemDomain = "";
                    ResetErrorMessage();
                    if (!m_Connection.SendMessage(strMessage))
                    {
                        m_Logger.LogEvent("OCICommandHandler::Login", "Unable to send SystemDomainGetListRequest message to server", "", LogType.log_error);
                        return false;
                    }

                    if (!DoWait(10000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "No response from server. Request timed out.";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::Login", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    // The domain goes out even when empty, e.g. after an error response to the
                    // last step. The return value is m_LoggedIn, true here unless a handler such
                    // as OnConnectionError cleared it while DoWait had released the lock.
                    SystemDomain = m_SystemDomain;
                    return  m_LoggedIn;
                }
            }
        }

        /// <summary>
        /// Sends a SystemDomainGetListRequest under the lock and returns without waiting; the
        /// result of SendMessage is ignored. The response reaches OnSystemDomainListResponse,
        /// which, once Login has stored the domain, returns without changing anything or pulsing.
        /// </summary>
        public void SendHeartbeat()
        {
            lock (m_SyncObject)
            {
                OCIMessage oSystemDomainMessage = new OCIMessage();
                oSystemDomainMessage.ItemElementName = ItemChoiceType.SessionId;
                oSystemDomainMessage.Item = m_SessionId;

                SystemDomainGetListRequest oSystemDomainGetListRequest = new SystemDomainGetListRequest();

                oSystemDomainMessage.command = new OCICommand[1];
                oSystemDomainMessage.command[0] = oSystemDomainGetListRequest;
                oSystemDomainMessage.command[0].echo = "SystemDomainGetListRequest";
                string strMessage = m_Serializer.SerializeToString(oSystemDomainMessage);

                m_Connection.SendMessage(strMessage);
            }
        }

        /// <summary>
        /// Initiates a request to the server to get conferences for the logged in user. This method will be blocked until a
        /// success/error response is recieved from the server.
        /// </summary>
        /// <param name="reservationlessConferences">Contains the references to the reservationless conferences. Returns null if no conferences found.</param>
        /// <param name="bRefreshFromServer">Always set to true in 1.0</param>
        /// <returns>True - if the request is sucessful i.e. response was sent by the server. 
        ///     False - if there was any error</returns>
        public bool GetReservationlessActiveConferences(out ReservationlessConferences reservationlessConferences, bool bRefreshFromServer)
        {
            m_Logger.LogEvent("OCICommandHandler::GetReservationlessActiveConferences", "Get conferences from server", "", LogType.log_debug);

            // The whole call, including the wait, holds m_SyncObject except while DoWait has
            // released it.
            lock (m_SyncObject)
            {
                // If user requested for refresh, get the latest list from server.
                if (bRefreshFromServer)
                {
                    reservationlessConferences = null;

                    //if the getconferencethread is present and is alive, abort and kill the thread
                    if( (m_GetConfThread) != null && m_GetConfThread.IsAlive )
                    {
                        m_Logger.LogEvent("OCICommandHandler::GetReservationlessActiveConferences",
                                      "Get Conferences thread is not null. Abort and Join...",
                                   "", LogType.log_debug);
                        m_GetConfThread.Abort();
                        m_GetConfThread.Join();
                    }

                    //create a new thread and start it
                    m_GetConfThread = null;
                    // The request is sent from its own thread while this thread keeps the lock and
                    // goes straight to DoWait; SendGetConferenceListRequest does not take
                    // m_SyncObject, so it is not blocked by the lock held here. The wait is 7 s
                    // and runs without the responseReceived pre-check the other requests use.
                    m_GetConfThread = new Thread(SendGetConferenceListRequest);
                    m_GetConfThread.Start();

                    // Wait for response. Important to call DoWait so that the lock will be released 
                    // while waiting so that the delegates can lock to modify variables

                    // The timeout is 7 seconds to allow for slow networks

                    if (!DoWait(7000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::GetReservationlessActiveConferences", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    // Both OnMeetMeConferencingGetListResponse and OnErrorResponse pulse the lock.
                    // The list handler replaces the contents of m_ReservationlessConferenceList;
                    // an error sets m_GotErrorResponse and leaves the previous list in place, and
                    // the out argument stays null.
                    if (m_GotErrorResponse)
                    {
                        m_Logger.LogEvent("OCICommandHandler::GetReservationlessActiveConferences", "Error response from server", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                }

                // The caller gets a new ReservationlessConferences filled in order from the shared
                // list. With bRefreshFromServer false no request is sent at all and the list from
                // the last list response is used; a refreshed call uses the list its own response
                // just filled.
                reservationlessConferences = new ReservationlessConferences();

                // Even if we didn't refresh from server, we will still return the list that we received from UserMeetMeConferencingGetConferenceListRequest                
                for (int i = 0; i < m_ReservationlessConferenceList.GetCount(); i++)
                {
                    reservationlessConferences.Add(m_ReservationlessConferenceList.GetAt(i));
                }

                m_Logger.LogEvent("OCICommandHandler::GetReservationlessActiveConferences", "Return conferences found for the user", "Number of conferences: " + m_ReservationlessConferenceList.GetCount(), LogType.log_information);

                return true;
            }//end of lock
        }

        // This reponds to the UserMeetMeConferencingGetConferenceListRequest request
        private void SendGetConferenceListRequest()
        {
            // Runs on the thread started by GetReservationlessActiveConferences. It builds and
            // sends the list request for m_UserId and returns; it never waits. A failed send is
            // only logged, so the waiting caller then runs into its 7 s timeout.
            OCIMessage oMessage = new OCIMessage();
            oMessage.ItemElementName = ItemChoiceType.SessionId;
            oMessage.Item = m_SessionId;

            UserMeetMeConferencingGetConferenceListRequest oMeetMeRequest = new UserMeetMeConferencingGetConferenceListRequest();
            oMeetMeRequest.userId = m_UserId;
            oMessage.command = new OCICommand[1];
            oMessage.command[0] = oMeetMeRequest;

            oMessage.command[0].echo = "UserMeetMeConferencingGetConferenceListRequest";

            string strMessage = m_Serializer.SerializeToString(oMessage);

            // Error fields and responseReceived are cleared on this sending thread, just before
            // the request goes out.
            ResetErrorMessage();
            m_Logger.LogEvent("OCICommandHandler::GetReservationlessActiveConferences", "Sending UserMeetMeConferencingGetConferenceListRequest request to server", strMessage, LogType.log_debug);

            responseReceived = false;
            if (!m_Connection.SendMessage(strMessage))
            {

                m_Logger.LogEvent("OCICommandHandler::GetReservationlessActiveConfernces", "Unable to send UserMeetMeConferencingGetConferenceListRequest message to server", "The connection is possibly reset", LogType.log_error);
            }
        }


        /// <summary>
        /// Initiates a request to the server to get conference details. This method will be blocked until a
        /// success/error response is recieved from the server.
        /// </summary>
        /// <param name="Conference">On input, the conference reference from which to read the conference id.
        /// On output, the conference reference with the moderartor pin populated/updated.</param>
        /// <param name="bRefreshFromServer">Always set to true in 1.0. False indicates to read from memory but its not done for 1.0</param>
        /// <returns>True - if the request is sucessful i.e. response was sent by the server.
        ///     False - if there was any error</returns>
        public bool GetReservationlessConferenceDetails(ref MeetMeAppointment Conference, bool bRefreshFromServer)
        {
            // A conference id is required; with none this returns false at once, without sending
            // and without setting any error text for GetLastError.
            if (Conference.m_CommonConferenceDetails.m_ConferenceId == null)
            {
                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "Invalid argument", "", LogType.log_warning);
                return false;
            }
            m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "Get conference details", "confernece id: " + Conference.m_CommonConferenceDetails.m_ConferenceId, LogType.log_debug);
            
            // The request variant follows the server's major version: exactly 19 uses the 19
            // request, anything above 19, e.g. 22, the 20 request, and anything lower, including 0
            // when the version is unknown, the base request built below. AddDelegates registers a
            // separate response handler for each variant.
            if (GetOCIMajorVersionInt() == 19)
            {
                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "GetOCIMajorVersionInt",
                                  "confernece id: " + Conference.m_CommonConferenceDetails.m_ConferenceId, LogType.log_debug);
                return GetReservationlessConferenceDetails19(ref Conference, bRefreshFromServer);
            }
            if (GetOCIMajorVersionInt() > 19)
            {
                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "GetOCIMajorVersionInt",
                                  "confernece id: " + Conference.m_CommonConferenceDetails.m_ConferenceId, LogType.log_debug);
                return GetReservationlessConferenceDetails20(ref Conference, bRefreshFromServer);
            }
            lock (m_SyncObject)
            {
                OCIMessage oMessage = new OCIMessage();
                oMessage.ItemElementName = ItemChoiceType.SessionId;
                oMessage.Item = m_SessionId;
                UserMeetMeConferencingGetConferenceRequest oMeetMeRequest = new UserMeetMeConferencingGetConferenceRequest();
                oMeetMeRequest.userId = m_UserId;

                // The conference and bridge ids from the appointment together form the key the
                // server looks the conference up by.
                oMeetMeRequest.conferenceKey = new MeetMeConferencingConferenceKey();
                oMeetMeRequest.conferenceKey.conferenceId = Conference.m_CommonConferenceDetails.m_ConferenceId;
                oMeetMeRequest.conferenceKey.bridgeId = Conference.m_BridgeDetails.m_BridgeId;

                oMessage.command = new OCICommand[1];
                oMessage.command[0] = oMeetMeRequest;
                oMessage.command[0].echo = "UserMeetMeConferencingGetConferenceRequest";

                string strMessage = m_Serializer.SerializeToString(oMessage);

                ResetErrorMessage();

                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "find confernece", "", LogType.log_debug);
                // The caller's appointment is parked in m_ReservationlessConferenceResponse so
                // OnMeetMeConferenceGetResponse writes moderator pin, account code, title and pin
                // length straight into it; the caller sees those changes through its own
                // reference, since the object is not replaced.
                m_ReservationlessConferenceResponse = Conference;

                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "Send UserMeetMeConferencingGetConferenceRequest to server", strMessage, LogType.log_debug);

                // Cleared before sending. It can be true when the wait is reached only if a
                // handler ran on this same thread, since any other thread needs the lock this
                // method holds; a Pulse sent with no waiter is lost, so the check skips a wait
                // that could only time out after 5 s.
                responseReceived = false;
                if (!m_Connection.SendMessage(strMessage))
                {

                    m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "Unable to send UserMeetMeConferencingGetConferenceRequest message to server", "The connection is possibly reset", LogType.log_error);
                    return false;
                }

                // Wait for response
                if (!responseReceived && !DoWait(5000))
                {
                    m_GotErrorResponse = true;
                    m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                    m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                    m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "Request timeout error", m_ErrorResponseMessage, LogType.log_error);
                    return false;
                }

                // An error response pulses through OnErrorResponse without touching the
                // appointment, so on false the caller's object keeps the values it had before the
                // call.
                if (m_GotErrorResponse)
                {
                    m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "Server returned an error", m_ErrorResponseMessage, LogType.log_error);


                    return false;
                }
                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails", "Return true", "", LogType.log_debug);

                return true;
            } // end of lock
        }
        
        /// <summary>
        /// Same flow as the base request, with UserMeetMeConferencingGetConferenceRequest19 and a 5
        /// s wait; the matching response handler also fills the security pin settings.
        /// </summary>
        private bool GetReservationlessConferenceDetails19(ref MeetMeAppointment Conference, bool bRefreshFromServer)
        {
            lock (m_SyncObject)
            {
                OCIMessage oMessage = new OCIMessage();
                oMessage.ItemElementName = ItemChoiceType.SessionId;
                oMessage.Item = m_SessionId;
                UserMeetMeConferencingGetConferenceRequest19 oMeetMeRequest = new UserMeetMeConferencingGetConferenceRequest19();
                oMeetMeRequest.userId = m_UserId;

                oMeetMeRequest.conferenceKey = new MeetMeConferencingConferenceKey();
                oMeetMeRequest.conferenceKey.conferenceId = Conference.m_CommonConferenceDetails.m_ConferenceId;
                oMeetMeRequest.conferenceKey.bridgeId = Conference.m_BridgeDetails.m_BridgeId;


                oMessage.command = new OCICommand[1];
                oMessage.command[0] = oMeetMeRequest;
                oMessage.command[0].echo = "UserMeetMeConferencingGetConferenceRequest19";

                string strMessage = m_Serializer.SerializeToString(oMessage);

                ResetErrorMessage();

                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails19", "find confernece", "", LogType.log_debug);
                // Target for OnMeetMeConferenceGetResponse19, which sets moderator pin, account
                // code, title, m_SecurityPinRequired and the security pin, the latter empty when
                // no pin is required.
                m_ReservationlessConferenceResponse = Conference;

                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails19", "Send UserMeetMeConferencingGetConferenceRequest to server", strMessage, LogType.log_debug);

                responseReceived = false;
                if (!m_Connection.SendMessage(strMessage))
                {

                    m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails19", "Unable to send UserMeetMeConferencingGetConferenceRequest message to server", "The connection is possibly reset", LogType.log_error);
                    return false;
                }

                // Wait for response
                if (!responseReceived && !DoWait(5000))
                {
                    m_GotErrorResponse = true;
                    m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                    m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                    m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails19", "Request timeout error", m_ErrorResponseMessage, LogType.log_error);
                    return false;
                }

                if (m_GotErrorResponse)
                {
                    m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails19", "Server returned an error", m_ErrorResponseMessage, LogType.log_error);


                    return false;
                }
                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails19", "Return true", "", LogType.log_debug);

                return true;
            } // end lock
        }
        
        /// <summary>
        /// Used for servers above major version 19; the flow, the 5 s timeout and the fields that
        /// OnMeetMeConferenceGetResponse20 fills all match the version 19 variant.
        /// </summary>
        private bool GetReservationlessConferenceDetails20(ref MeetMeAppointment Conference, bool bRefreshFromServer)
        {
            lock (m_SyncObject)
            {
                OCIMessage oMessage = new OCIMessage();
                oMessage.ItemElementName = ItemChoiceType.SessionId;
                oMessage.Item = m_SessionId;
                UserMeetMeConferencingGetConferenceRequest20 oMeetMeRequest = new UserMeetMeConferencingGetConferenceRequest20();
                oMeetMeRequest.userId = m_UserId;

                oMeetMeRequest.conferenceKey = new MeetMeConferencingConferenceKey();
                oMeetMeRequest.conferenceKey.conferenceId = Conference.m_CommonConferenceDetails.m_ConferenceId;
                oMeetMeRequest.conferenceKey.bridgeId = Conference.m_BridgeDetails.m_BridgeId;


                oMessage.command = new OCICommand[1];
                oMessage.command[0] = oMeetMeRequest;
                oMessage.command[0].echo = "UserMeetMeConferencingGetConferenceRequest20";

                string strMessage = m_Serializer.SerializeToString(oMessage);

                ResetErrorMessage();

                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails20", "find confernece", "", LogType.log_debug);
                m_ReservationlessConferenceResponse = Conference;

                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails20", "Send UserMeetMeConferencingGetConferenceRequest to server", strMessage, LogType.log_debug);

                responseReceived = false;
                if (!m_Connection.SendMessage(strMessage))
                {

                    m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails20", "Unable to send UserMeetMeConferencingGetConferenceRequest message to server", "The connection is possibly reset", LogType.log_error);
                    return false;
                }

                // Wait for response
                if (!responseReceived && !DoWait(5000))
                {
                    m_GotErrorResponse = true;
                    m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                    m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                    m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails20", "Request timeout error", m_ErrorResponseMessage, LogType.log_error);
                    return false;
                }

                if (m_GotErrorResponse)
                {
                    m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails20", "Server returned an error", m_ErrorResponseMessage, LogType.log_error);


                    return false;
                }
                m_Logger.LogEvent("OCICommandHandler::GetReservationlessConferenceDetails20", "Return true", "", LogType.log_debug);

                return true;
            } // end lock
        }

        /// <summary>
        /// Initiates a request to the server to get bridge details. This method will be blocked until a
        /// success/error response is recieved from the server.
        /// </summary>
        /// <param name="Conference">On input, the conference with the bridge id indicatesthe bridge for which to get information.
        /// On output, the bridge profile component in the conference will be updated.</param>
        /// <param name="bRefreshFromServer">Always set to true in 1.0</param>
        /// <returns>True     - if the request is sucessful i.e. response was sent by the server.<br>
        ///     False    - if there was any error</br></returns>
        public bool GetBridgeDetails(ref MeetMeAppointment MMAppt, bool bRefreshFromServer)
        {
            // The bridge id is required; without one this returns false before any version check
            // or send, and no error text is set.
            if (MMAppt.m_BridgeDetails.m_BridgeId == null)
            {
                m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Invalid arguments", "returning null conference", LogType.log_error);
                return false;
            }
            // Servers from major version 19 up use GetBridgeDetails19, whose response also carries
            // the security pin length; lower versions, and 0 for a version not yet known, continue
            // with the 17sp4 request below.
            if (GetOCIMajorVersionInt() >= 19)
            {
                return GetBridgeDetails19( ref MMAppt, bRefreshFromServer);
            }

            m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Get bridge details", "BridgeId: " + MMAppt.m_BridgeDetails.m_BridgeId, LogType.log_debug);
            
            // UserMeetMeConferencingGetBridgeListRequest returns all of the bridges. The ServiceInstanceId 
            // that is returned in both the requests is the same. Need to use that to get the COMPLETE instance profile using GroupMeetMeConferencingGetInstanceRequest17sp4
            lock (m_SyncObject)
            {
                OCIMessage oMessage = new OCIMessage();
                oMessage.ItemElementName = ItemChoiceType.SessionId;
                oMessage.Item = m_SessionId;
                GroupMeetMeConferencingGetInstanceRequest17sp4 oMeetMeRequest = new GroupMeetMeConferencingGetInstanceRequest17sp4();
                // The bridge id is sent as the service user id of the instance to read; no user id
                // is part of this request.
                oMeetMeRequest.serviceUserId = MMAppt.m_BridgeDetails.m_BridgeId;
                oMessage.command = new OCICommand[1];
                oMessage.command[0] = oMeetMeRequest;
                oMessage.command[0].echo = "GroupMeetMeConferencingGetInstanceRequest17sp4";

                string strMessage = m_Serializer.SerializeToString(oMessage);

                ResetErrorMessage();

                // The 17sp4 response handler fills phone, country code, national prefix and port
                // count into this appointment's bridge details; the extension and pin length are
                // not touched on this path.
                m_ReservationlessConferenceResponse = MMAppt;
                m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Sending GroupMeetMeConferencingGetInstanceRequest17sp4 to server", strMessage, LogType.log_debug);
                responseReceived = false;

                if (!m_Connection.SendMessage(strMessage))
                {

                    m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Unable to send GroupMeetMeConferencingGetInstanceRequest17sp4 message to server", "The connection is possibly reset", LogType.log_error);
                    return false;
                }

                // The bridge request waits up to 10 s, twice the 5 s used for conference details.
                if (!responseReceived && !DoWait(10000))
                {
                    m_GotErrorResponse = true;
                    m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                    m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                    m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "request timed out", m_ErrorResponseMessage, LogType.log_error);
                    return false;
                }

                if (m_GotErrorResponse)
                {
                    m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "server returned error", m_ErrorResponseMessage, LogType.log_error);
                    return false;
                }
                m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Return true", "", LogType.log_debug);

                return true;
            } // end of lock
        }

        /// <summary>
        /// Bridge details for servers of major version 19 and up, sent as
        /// GroupMeetMeConferencingGetInstanceRequest19 with a wait length taken from configuration.
        /// </summary>
        private bool GetBridgeDetails19(ref MeetMeAppointment MMAppt, bool bRefreshFromServer)
        {
            m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails19", "Get bridge details", "BridgeId: " + MMAppt.m_BridgeDetails.m_BridgeId, LogType.log_debug);

            // UserMeetMeConferencingGetBridgeListRequest returns all of the bridges. The ServiceInstanceId 
            // that is returned in both the requests is the same. Need to use that to get the COMPLETE instance profile using GroupMeetMeConferencingGetInstanceRequest17sp4
            // GroupMeetMeConferencingGetInstanceRequest19 returns IsDefault
            lock (m_SyncObject)
            {
                OCIMessage oMessage = new OCIMessage();
                oMessage.ItemElementName = ItemChoiceType.SessionId;
                oMessage.Item = m_SessionId;
                GroupMeetMeConferencingGetInstanceRequest19 oMeetMeRequest = new GroupMeetMeConferencingGetInstanceRequest19();
                oMeetMeRequest.serviceUserId = MMAppt.m_BridgeDetails.m_BridgeId;
                oMessage.command = new OCICommand[1];
                oMessage.command[0] = oMeetMeRequest;
                oMessage.command[0].echo = "GroupMeetMeConferencingGetInstanceRequest19";

                string strMessage = m_Serializer.SerializeToString(oMessage);

                ResetErrorMessage();

                // OnGroupMeetMeConferencingGetInstanceResponse19 writes into this appointment,
                // including the extension when the response has one and the bridge's security pin
                // length.
                m_ReservationlessConferenceResponse = MMAppt;
                m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Sending GroupMeetMeConferencingGetInstanceRequest19 to server", strMessage, LogType.log_debug);
                responseReceived = false;

                if (!m_Connection.SendMessage(strMessage))
                {

                    m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Unable to send GroupMeetMeConferencingGetInstanceRequest19 message to server", "The connection is possibly reset", LogType.log_error);
                    return false;
                }

                // set the time out. Default is 10 seconds
                String strRqTimeOut = "10000";
                // The wait is read from the "request.time.out" property in milliseconds, "10000"
                // when absent. The value must parse as an int, otherwise Int32.Parse throws out of
                // this method; m_UserEventHandler, set by Initialize, must not be null.
                if (m_UserEventHandler.m_Properties.ContainsKey("request.time.out"))
                {
                    strRqTimeOut = m_UserEventHandler.m_Properties["request.time.out"];
                }

                int nRqTimeOut = Int32.Parse(strRqTimeOut);

                if (!responseReceived && !DoWait(nRqTimeOut))
                {
                    
                    m_GotErrorResponse = true;
                    m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                    m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                    m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "request timed out", m_ErrorResponseMessage, LogType.log_error);
                    return false;
                }

                if (m_GotErrorResponse)
                {
                    m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "server returned error", m_ErrorResponseMessage, LogType.log_error);
                    return false;
                }
                m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Return true", "", LogType.log_debug);

                return true;
            } // end of lock
        }

        /// <summary>
        /// Sends the 19sp1 variant of the bridge instance request, with a fixed 10 s wait instead
        /// of the configurable one used by GetBridgeDetails19; the appointment is parked for the
        /// response handler in the same way.
        /// </summary>
        private bool GetBridgeDetails19sp1( ref MeetMeAppointment MMAppt, bool bRefreshFromServer)
        {
            m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails19", "Get bridge details", "BridgeId: " + MMAppt.m_BridgeDetails.m_BridgeId, LogType.log_debug);

            // UserMeetMeConferencingGetBridgeListRequest returns all of the bridges. The ServiceInstanceId 
            // that is returned in both the requests is the same. Need to use that to get the COMPLETE instance profile using GroupMeetMeConferencingGetInstanceRequest17sp4
            // GroupMeetMeConferencingGetInstanceRequest19sp1 returns IsDefault and proper securityPinLength
            lock (m_SyncObject)
            {
                OCIMessage oMessage = new OCIMessage();
                oMessage.ItemElementName = ItemChoiceType.SessionId;
                oMessage.Item = m_SessionId;
                GroupMeetMeConferencingGetInstanceRequest19sp1 oMeetMeRequest = new GroupMeetMeConferencingGetInstanceRequest19sp1();
                oMeetMeRequest.serviceUserId = MMAppt.m_BridgeDetails.m_BridgeId;
                oMessage.command = new OCICommand[1];
                oMessage.command[0] = oMeetMeRequest;
                oMessage.command[0].echo = "GroupMeetMeConferencingGetInstanceRequest19sp1";

                string strMessage = m_Serializer.SerializeToString(oMessage);

                ResetErrorMessage();

                m_ReservationlessConferenceResponse = MMAppt;
                m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Sending GroupMeetMeConferencingGetInstanceRequest19sp1 to server", strMessage, LogType.log_debug);
                responseReceived = false;

                if (!m_Connection.SendMessage(strMessage))
                {

                    m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Unable to send GroupMeetMeConferencingGetInstanceRequest19sp1 message to server", "The connection is possibly reset", LogType.log_error);
                    return false;
                }

                if (!responseReceived && !DoWait(10000))
                {
                    m_GotErrorResponse = true;
                    m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                    m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                    m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "request timed out", m_ErrorResponseMessage, LogType.log_error);
                    return false;
                }

                if (m_GotErrorResponse)
                {
                    m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "server returned error", m_ErrorResponseMessage, LogType.log_error);
                    return false;
                }
                m_Logger.LogEvent("OCICommandHandler::GetBridgeDetails", "Return true", "", LogType.log_debug);

                return true;
            } // end of lock
        }

        /// <summary>
        /// Initiates a request to the server to get list of bridges for a specific user. This method will be blocked until a
        /// success/error response is recieved from the server.
        /// </summary>
        /// <param name="bridgeList">Contains the list of BridgeDetails. Returns null if no bridges found.</param>
        /// <param name="userId">UserId of the logged in user.</param>
        /// <returns>True     - if the request is sucessful i.e. response was sent by the server. If there are no 
        ///                     bridges available then an empty BridgeDetails list is returned.<br></br> 
        ///             False    - if there was any error</returns>
        public bool GetUserBridgeList(out List<BridgeDetails> bridgeList, string userId)
        {
            // A null user id returns false with bridgeList null, before the lock is taken and
            // without any error text.
            if (userId == null)
            {
                m_Logger.LogEvent("OCICommandHandler::GetUserBridgeList", "invalid argument.", "null user id", LogType.log_error);
                bridgeList = null;
                return false;
            }
            m_Logger.LogEvent("OCICommandHandler::GetUserBridgeList", "Get the list of bridge", "User id: " + userId, LogType.log_debug);

            lock (m_SyncObject)
            {
                OCIMessage oMessage = new OCIMessage();
                oMessage.ItemElementName = ItemChoiceType.SessionId;
                oMessage.Item = m_SessionId;
                UserMeetMeConferencingGetBridgeListRequest oMeetMeRequest = new UserMeetMeConferencingGetBridgeListRequest();
                // The user id comes from the caller here, not from m_UserId as in the conference
                // requests.
                oMeetMeRequest.userId = userId;
                oMessage.command = new OCICommand[1];
                oMessage.command[0] = oMeetMeRequest;

                oMessage.command[0].echo = "UserMeetMeConferencingGetBridgeListRequest";

                string strMessage = m_Serializer.SerializeToString(oMessage);

                ResetErrorMessage();
                // bridgeList stays null on every failure path below; only a successful wait
                // produces a list.
                bridgeList = null;

                m_Logger.LogEvent("OCICommandHandler::GetUserBridgeList", "sending UserMeetMeConferencingGetBridgeListRequest to server", strMessage, LogType.log_debug);

                responseReceived = false;
                if (!m_Connection.SendMessage(strMessage))
                {

                    m_Logger.LogEvent("OCICommandHandler::GetUserBridgeList", "Unable to send UserMeetMeConferencingGetBridgeListRequest message to server", "The connection is possibly reset", LogType.log_error);
                    return false;
                }

                // Wait for response
                if (!responseReceived && !DoWait(5000))
                {
                    m_GotErrorResponse = true;
                    m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                    m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                    m_Logger.LogEvent("OCICommandHandler::GetUserBridgeList", "Request timed out", m_ErrorResponseMessage, LogType.log_error);

                    return false;
                }

                if (m_GotErrorResponse)
                {
                    m_Logger.LogEvent("OCICommandHandler::GetUserBridgeList", "server returned an error", m_ErrorResponseMessage, LogType.log_error);

                    return false;
                }

                // OnMeetMeGetBridgeListResponse clears m_BridgeList and refills it for each
                // response, so an empty table from the server gives an empty, non-null list here.
                // The entries go into a new list owned by the caller, so adding to or removing
                // from it leaves the shared one alone.
                bridgeList = new List<BridgeDetails>();

                foreach (BridgeDetails bridge in m_BridgeList)
                {
                    bridgeList.Add(bridge);
                }

                m_Logger.LogEvent("OCICommandHandler::GetUserBridgeList", "Success.", "Number of bridges: " + m_BridgeList.Count, LogType.log_error);

                return true;
            } // end of lock
        }


        /// <summary>
        /// Replaces the schedule, title and account code of an existing conference, given by its
        /// conference and bridge id, with the appointment's current values, one-time or recurring.
        /// It waits for a success or error response, returns true only when a success response
        /// arrived, and shows a message box for four specific server errors.
        /// </summary>
        public bool ModifyConference(ref MeetMeAppointment MMAppt, string userId,
            BWConferenceRecurrenceType recurrenceType, int interval, DateTime recurrenceEndDate, 
            int DayOfWeekMask, int DayOfMonth, int WeekInMonth, int MonthOfYear, bool hasNoEndDate,
            bool allDayEvent = false)
        {
            if (userId == null)
            {
                m_Logger.LogEvent("OCICommandHandler::ModifyConference", "invalid argument.", "null user id", LogType.log_error);
                return false;
            }
            m_Logger.LogEvent("OCICommandHandler::ModifyConference", "Add a conference", "User id: " + userId, LogType.log_debug);

            lock (m_SyncObject)
            {
                try
                {
                    m_OneTimeConfHolder = null;
                    OCIMessage oMessage = new OCIMessage();
                    oMessage.ItemElementName = ItemChoiceType.SessionId;
                    oMessage.Item = m_SessionId;
                    UserMeetMeConferencingModifyConferenceRequest oMeetMeRequest = new UserMeetMeConferencingModifyConferenceRequest();
                    // The security pin flag is sent only to servers of major version 19 and up;
                    // for lower or unknown versions the Specified flag keeps the field out of the
                    // request.
                    if (GetOCIMajorVersionInt() < 19)
                    {
                        oMeetMeRequest.requireSecurityPinSpecified = false;
                    }
                    else
                    {
                        oMeetMeRequest.requireSecurityPinSpecified = true;
                        oMeetMeRequest.requireSecurityPin = MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired;
                    }

                    oMeetMeRequest.conferenceKey = new MeetMeConferencingConferenceKey();
                    oMeetMeRequest.conferenceKey.conferenceId = MMAppt.m_CommonConferenceDetails.m_ConferenceId;
                    oMeetMeRequest.conferenceKey.bridgeId = MMAppt.m_BridgeDetails.m_BridgeId;

                    // make sure that the duration is 15 minutes aligned.
                    MeetMeConferencingConferenceDuration duration;
                    duration = new MeetMeConferencingConferenceDuration();
                    // Duration in minutes is rounded up to a multiple of 15 and the result is
                    // written back into the appointment: 50 has remainder 5, gains 10 and becomes
                    // 60, sent as 1 h 0 min; 45 stays 45, sent as 0 h 45 min.
                    int nRemainder = MMAppt.m_OtherConferenceDetails.m_Duration % 15;
                    if (nRemainder != 0)
                    {
                        MMAppt.m_OtherConferenceDetails.m_Duration += 15 - nRemainder;
                    }
                    // Exactly 1440 minutes after rounding is sent as 23 h 45 min by the check
                    // below; 1445 rounds to 1455 and goes out unchanged as 24 h 15 min.
                    int nDurationHrs = MMAppt.m_OtherConferenceDetails.m_Duration / 60;
                    int nDurationMins = MMAppt.m_OtherConferenceDetails.m_Duration % 60;

                    /*
                     * Fix for Defect# 244355
                     * If all day chosen , then update duration of the meeting to 23:45 Hours
                     * */
                    if (
                        (nDurationHrs == 24) && (nDurationMins == 0)
                        )
                    {
                        nDurationHrs = 23;
                        nDurationMins = 45;
                    }

                    duration.hours = nDurationHrs;
                    duration.minutes = nDurationMins;
                    oMeetMeRequest.conferenceSchedule = new MeetMeConferencingConferenceSchedule();

                    // A recurring type sends a recurring schedule whose pattern SetRecurrenceItem
                    // fills; recurNone sends a one-time schedule with the same start time and
                    // duration.
                    if (recurrenceType != BWConferenceRecurrenceType.recurNone)
                    {
                        MeetMeConferencingConferenceScheduleScheduleRecurring oScheduleRecurring = new MeetMeConferencingConferenceScheduleScheduleRecurring();
                        oScheduleRecurring.duration = duration;
                        oScheduleRecurring.startTime = MMAppt.m_OtherConferenceDetails.m_ConferenceDateTime;
                        oScheduleRecurring.recurrence = new Recurrence();
                        SetRecurrenceItem(ref oScheduleRecurring, recurrenceType, interval, recurrenceEndDate, DayOfWeekMask, DayOfMonth, WeekInMonth, MonthOfYear, hasNoEndDate);
                        oMeetMeRequest.conferenceSchedule.Item = oScheduleRecurring;

                    }
                    else
                    {

                        oMeetMeRequest.conferenceSchedule.Item = new MeetMeConferencingConferenceScheduleScheduleOneTime();
                        ((MeetMeConferencingConferenceScheduleScheduleOneTime)oMeetMeRequest.conferenceSchedule.Item).startTime = MMAppt.m_OtherConferenceDetails.m_ConferenceDateTime;
                        ((MeetMeConferencingConferenceScheduleScheduleOneTime)oMeetMeRequest.conferenceSchedule.Item).duration = duration;
                    }

                    oMeetMeRequest.title = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle;
                    oMeetMeRequest.userId = userId;
                    // The account code is put in the request only when non-empty; a null or empty
                    // code leaves the field unset.
                    if (MMAppt.m_CommonConferenceDetails.m_AccountCode != null && MMAppt.m_CommonConferenceDetails.m_AccountCode.Length > 0)
                    {
                        oMeetMeRequest.accountCode = MMAppt.m_CommonConferenceDetails.m_AccountCode;
                    }

                    oMessage.command = new OCICommand[1];
                    oMessage.command[0] = oMeetMeRequest;

                    oMessage.command[0].echo = "UserMeetMeConferencingModifyConferenceRequest";

                    string strMessage = m_Serializer.SerializeToString(oMessage);

                    ResetErrorMessage();

                    // The appointment is parked in m_OneTimeConfHolder before sending, in the same
                    // way the add methods do.
                    m_OneTimeConfHolder = MMAppt;
                    m_Logger.LogEvent("OCICommandHandler::ModifyConference", "Sending UserMeetMeConferencingModifyConferenceRequest to server", strMessage, LogType.log_debug);

                    responseReceived = false;
                    // The result is read from m_GotSuccessResponse, so it is cleared right before
                    // sending; only OnSuccessResponse sets it.
                    m_GotSuccessResponse = false;

                    if (!m_Connection.SendMessage(strMessage))
                    {

                        m_Logger.LogEvent("OCICommandHandler::ModifyConference", "Unable to send UserMeetMeConferencingModifyConferenceRequest message to server", "The connection is possibly reset", LogType.log_error);
                        return false;
                    }

                    // Wait for response
                    if (!responseReceived && !DoWait(10000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::ModifyConference", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    //if a conference does not exist, then prompt the user with an appropriate  message
                    if (m_GotErrorResponse && m_ErrorResponseMsgSummaryEnglish.Contains("[Error 8715]") && (allDayEvent == false))
                    {

                        m_Logger.LogEvent("OCICommandHandler::ModifyConference", m_ErrorResponseMessage, m_ErrorResponseMsgSummaryEnglish, LogType.log_error);

                        // The not-found message is skipped for all-day events. Title and message
                        // come from the user's language properties, with the third argument as
                        // default text, and %c is replaced by the requested conference id.
                        string strErrorTitle = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                        // Prompt with localized message
                        String strServerErrorMsg = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.CONFERENCE_DOESNOTEXIST", "Conference %c does not exist.");
                        strServerErrorMsg = strServerErrorMsg.Replace("%c", oMeetMeRequest.conferenceKey.conferenceId);
                        String sConfId = oMeetMeRequest.conferenceKey.conferenceId;
                        String scurr_ConfdateTime = MMAppt.m_OtherConferenceDetails.m_ConferenceDateTime.ToString();

                        // The static last-shown values decide whether to show the box. A new
                        // conference id always shows it and records the values; the same id shows
                        // it again only if start time, hours, minutes or title differ. E.g. two
                        // failed saves of the same conference with unchanged time and title show
                        // one box.
                        if (OCICommandHandler.confIdLast != sConfId)
                        {
                            OCICommandHandler.confIdLast = sConfId;
                            OCICommandHandler.confDateTimeLast = scurr_ConfdateTime;
                            OCICommandHandler.confHrsDurationLast = nDurationHrs.ToString();
                            OCICommandHandler.confMinDurationLast = nDurationMins.ToString();
                            OCICommandHandler.confTitleLast = oMeetMeRequest.title;
                            MessageBox.Show(strServerErrorMsg, strErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else if (OCICommandHandler.confDateTimeLast != scurr_ConfdateTime || 
                                 OCICommandHandler.confHrsDurationLast != nDurationHrs.ToString() ||
                                 OCICommandHandler.confMinDurationLast != nDurationMins.ToString() || 
                                 OCICommandHandler.confTitleLast != oMeetMeRequest.title)
                        {
                            OCICommandHandler.confDateTimeLast = scurr_ConfdateTime;
                            OCICommandHandler.confHrsDurationLast = nDurationHrs.ToString();
                            OCICommandHandler.confMinDurationLast = nDurationMins.ToString();
                            OCICommandHandler.confTitleLast = oMeetMeRequest.title;

                            MessageBox.Show(strServerErrorMsg, strErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                        //Clean the EnglishMsg
                        m_ErrorResponseMsgSummaryEnglish = "";
                    }

                    // Each branch here empties m_ErrorResponseMsgSummaryEnglish after its message,
                    // so the later Contains tests fail and at most one box appears per call, in
                    // the order the markers are tested; the not-found branch empties it even when
                    // its box was suppressed.
                    if (m_GotErrorResponse && m_ErrorResponseMsgSummaryEnglish.Contains("[Error 8722]"))
                    {
                        m_Logger.LogEvent("OCICommandHandler::ModifyConference", m_ErrorResponseMessage, m_ErrorResponseMsgSummaryEnglish, LogType.log_error);

                        string strErrorTitle = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                        String strErrorMsg = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.SERVER_ERROR_MODIFY_CONFERENCE", "Error modifying the audio conference");

                        // Prompt with message
                        strErrorMsg += System.Environment.NewLine + GetLastError();
                        // The server's summary from GetLastError is appended on a new line under
                        // the localized heading.
                        MessageBox.Show(strErrorMsg, strErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        //Clean the EnglishMsg
                        m_ErrorResponseMsgSummaryEnglish = "";
                    }

                    if (m_GotErrorResponse && m_ErrorResponseMsgSummaryEnglish.Contains("[Error 6004]"))
                    {
                        m_Logger.LogEvent("OCICommandHandler::ModifyConference", m_ErrorResponseMessage, m_ErrorResponseMsgSummaryEnglish, LogType.log_error);

                        string strErrorTitle = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                        String strErrorMsg = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.SERVER_ERROR_MODIFY_CONFERENCE", "Error modifying the audio conference");

                        // Prompt with message
                        strErrorMsg += System.Environment.NewLine + GetLastError();
                        MessageBox.Show(strErrorMsg, strErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        //Clean the EnglishMsg
                        m_ErrorResponseMsgSummaryEnglish = "";
                    }

                    if (m_GotErrorResponse && m_ErrorResponseMsgSummaryEnglish.Contains("[Error 8706]"))
                    {
                        m_Logger.LogEvent("OCICommandHandler::ModifyConference", m_ErrorResponseMessage, m_ErrorResponseMsgSummaryEnglish, LogType.log_error);

                        string strErrorTitle = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                        String strErrorMsg = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.SERVER_ERROR_MODIFY_CONFERENCE", "Error modifying the audio conference");

                        // Prompt with message
                        strErrorMsg += System.Environment.NewLine + GetLastError();
                        MessageBox.Show(strErrorMsg, strErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        //Clean the EnglishMsg
                        m_ErrorResponseMsgSummaryEnglish = "";
                    }

                    // Any error, whether a box was shown or not, makes the result false.
                    if (m_GotErrorResponse)
                    {
                        m_Logger.LogEvent("OCICommandHandler::ModifyConference", "Server returned an error", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }
                    m_Logger.LogEvent("OCICommandHandler::ModifyConference", "Successfully modified conference", "", LogType.log_error);
                    // True only if a success response arrived; a wake-up by another handler's
                    // Pulse with no success response gives false, just as a timeout does above.
                    return m_GotSuccessResponse;
                }
                catch (Exception ex)
                {
                    // Any exception while building the request, sending or showing a message is
                    // logged and reported as false; the lock is released as the catch returns.
                    m_Logger.LogEvent("OCICommandHandler::ModifyConference", "An exception occured", ex.Message, LogType.log_error);
                    return false;
                }
            } // end lock
        }

        /// <summary>
        /// Initiates a request to the server to add a conference for a specific recurring schedule. This method will be blocked until a 
        /// success/error response is recieved from the server.
        /// </summary>
        /// <param name="MMAppt">On input, the conference references contains the conference information to be added.
        /// On output, the moderator pin and conference id will be updated.</param>
        /// <returns>True     - if the request is sucessful i.e. response was sent by the server.<br></br> False    - if there was any error</returns>
        public bool AddConference(ref MeetMeAppointment MMAppt, BWConferenceRecurrenceType recurrenceType, int interval, DateTime recurrenceEndDate, int DayOfWeekMask, int DayOfMonth, int WeekInMonth, int MonthOfYear, bool hasNoEndDate)
        {
            // Use OneTimeAddConference if the recurrence type is none 
            if (recurrenceType == BWConferenceRecurrenceType.recurNone)
            {
                // Sends a one-time add, which also runs IsValidConference first.
                return AddConference(ref MMAppt);
            }

            // Servers from major version 19 take the 19 request with the security pin flag. Before
            // Login has read the version it is 0 and this path is not taken.
            if (GetOCIMajorVersionInt() >= 19  )
            {
                return AddConference19(ref MMAppt, recurrenceType, interval, recurrenceEndDate, DayOfWeekMask, DayOfMonth, WeekInMonth, MonthOfYear, hasNoEndDate);
            }

            // ConferenceUserDetails contains the logged in user id
            if (MMAppt.m_ConferenceUserDetails.m_UserName == null )
            {
                m_Logger.LogEvent("OCICommandHandler::AddConference", "invalid argument.", "null user id", LogType.log_error);
                return false;
            }
            m_Logger.LogEvent("OCICommandHandler::AddConference", "Add a conference", "User id: " + MMAppt.m_ConferenceUserDetails.m_UserName , LogType.log_debug);

            lock (m_SyncObject)
            {
                try
                {
                    // Cleared while the request is built; it is set to this appointment just
                    // before sending so the add response handler writes into it.
                    m_OneTimeConfHolder = null;
                    OCIMessage oMessage = new OCIMessage();
                    oMessage.ItemElementName = ItemChoiceType.SessionId;
                    oMessage.Item = m_SessionId;
                    UserMeetMeConferencingAddConferenceRequest oMeetMeRequest = new UserMeetMeConferencingAddConferenceRequest();
                    if (MMAppt.m_CommonConferenceDetails.m_AccountCode != null && MMAppt.m_CommonConferenceDetails.m_AccountCode.Length > 0)
                    {
                        oMeetMeRequest.accountCode = MMAppt.m_CommonConferenceDetails.m_AccountCode;
                    }
                    // Maps the plugin's notification choice to the request's enum; values other
                    // than the three handled ones become NoNotification.
                    oMeetMeRequest.attendeeNotification = GetMeetMeNotificationType(MMAppt.m_OtherConferenceDetails.m_NotificationType);
                    oMeetMeRequest.bridgeId = MMAppt.m_BridgeDetails.m_BridgeId;
                  
                    MeetMeConferencingConferenceSchedule schedule = new MeetMeConferencingConferenceSchedule();
                   
                    MeetMeConferencingConferenceScheduleScheduleRecurring oScheduleRecurring = new MeetMeConferencingConferenceScheduleScheduleRecurring();
                    oScheduleRecurring.startTime = MMAppt.m_OtherConferenceDetails.m_ConferenceDateTime;
                    MeetMeConferencingConferenceDuration duration = new MeetMeConferencingConferenceDuration();
                   
                    // The recurring duration is split as given, without the 15-minute rounding the
                    // one-time paths apply: 50 minutes goes out as 0 h 50 min. Only exactly 1440
                    // minutes is changed, to 23 h 45 min.
                    int nDurationHrs = MMAppt.m_OtherConferenceDetails.m_Duration / 60;
                    int nDurationMins = MMAppt.m_OtherConferenceDetails.m_Duration % 60;

                    /*
                     * Fix for Defect# 244355
                     * If all day chosen , then update duration of the meeting to 23:45 Hours
                     * */
                    if (
                        (nDurationHrs == 24) && (nDurationMins == 0)
                        )
                    {
                        nDurationHrs = 23;
                        nDurationMins = 45;
                    }

                    duration.hours = nDurationHrs;
                    duration.minutes = nDurationMins;

                    oScheduleRecurring.duration = duration;
                    oScheduleRecurring.recurrence = new Recurrence();

                    SetRecurrenceItem(ref oScheduleRecurring, recurrenceType, interval, recurrenceEndDate, DayOfWeekMask, DayOfMonth, WeekInMonth, MonthOfYear, hasNoEndDate);

                    schedule.Item = oScheduleRecurring;
                    oMeetMeRequest.conferenceSchedule = schedule;
                    oMeetMeRequest.endConferenceOnModeratorExit = MMAppt.m_OtherConferenceDetails.m_EndConferenceOnModeratorExit;

                    // A negative estimate means none given: the Specified flag keeps the field out
                    // of the request. Zero and above are sent as they are.
                    if (MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants < 0)
                    {
                        oMeetMeRequest.estimatedParticipantsSpecified = false;
                    }
                    else
                    {
                        oMeetMeRequest.estimatedParticipants = MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants;
                        oMeetMeRequest.estimatedParticipantsSpecified = true;
                    }

                    oMeetMeRequest.Item = false; // this is isOpen
                    oMeetMeRequest.moderatorRequired = MMAppt.m_OtherConferenceDetails.m_ModRequired;
                    oMeetMeRequest.muteAllAttendeesOnEntry = MMAppt.m_OtherConferenceDetails.m_MuteOnEntry;

                    oMeetMeRequest.title = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle;
                    oMeetMeRequest.userId = MMAppt.m_ConferenceUserDetails.m_UserName;

                    oMessage.command = new OCICommand[1];
                    oMessage.command[0] = oMeetMeRequest;
                    oMessage.command[0].echo = "UserMeetMeConferencingAddConferenceRequest";

                    string strMessage = m_Serializer.SerializeToString(oMessage);

                    ResetErrorMessage();
                    // Parked so OnMeetMeAddConferenceResponse can write the server-assigned
                    // conference id and moderator pin into this appointment; the caller sees them
                    // through its ref argument.
                    m_OneTimeConfHolder = MMAppt;
                    m_Logger.LogEvent("OCICommandHandler::AddConference", "Sending UserMeetMeConferencingAddConferenceRequest to server", strMessage, LogType.log_debug);

                    responseReceived = false;
                    if (!m_Connection.SendMessage(strMessage))
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Unable to send UserMeetMeConferencingAddConferenceRequest message to server", "The connection is possibly reset", LogType.log_error);
                        return false;
                    }

                    // Wait for response
                    if (!responseReceived && !DoWait(5000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    // An error response leaves the appointment without a new conference id or
                    // moderator pin; the server's text is available through GetLastError.
                    if (m_GotErrorResponse)
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Server returned an error", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }
                    m_Logger.LogEvent("OCICommandHandler::AddConference", "Successfully added conference", "", LogType.log_error);
                    return true;
                }
                catch (Exception ex)
                {
                    m_Logger.LogEvent("OCICommandHandler::AddConference", "An exception occured", ex.Message, LogType.log_error);
                    return false;
                }
            } // end lock
        }

        /// <summary>
        /// Only an item whose stored conference type is "RECURRING WEEKLY", compared in upper case,
        /// is checked against the server; any other type, or none, passes. The appointment is
        /// rebuilt from the Outlook item's stored properties by the helper, so it is those stored
        /// ids, not the argument's fields, that are checked.
        /// </summary>
        public bool IsValidConference(MeetMeAppointment meetMeAppointment) 
        {
            bool ret = false;
            try {
                Microsoft.Office.Interop.Outlook.AppointmentItem ApptItem = meetMeAppointment.AppointmentItem;
                MeetMeAppointment MmAppt = AppointmentItemPropertiesHelper.GetMeetMeApptFromOLAppt(ref ApptItem);
                if (!String.IsNullOrEmpty(MmAppt.m_CommonConferenceDetails.m_Type) && MmAppt.m_CommonConferenceDetails.m_Type.ToUpper() == "RECURRING WEEKLY")
                {
                    OCICommandHandler cmdHandler = OCICommandHandler.GetInstance();
                    // Fetches the stored conference from the server; on failure the server's error
                    // text is shown in a message box and the add is refused.
                    if (!cmdHandler.GetReservationlessConferenceDetails(ref MmAppt, false))
                    {
                        String strErrorTitle = MeetMeLocalizationHelper.GetLocalizedString(ref m_UserEventHandler.m_LanguageProperties, "Application.NAME", "BroadWorks Conferencing Outlook Plugin");
                        MessageBox.Show(cmdHandler.m_ErrorResponseMessage, strErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }
                ret = true;
            } catch (Exception except) {
                // Any exception, e.g. while reading the Outlook item, is logged and counts as not
                // valid.
                m_Logger.LogEvent("OCICommandHandler::AddConference-Validation", except.Message, except.Message, LogType.log_error);
                return false;
            }
            return ret;
        }

        public bool AddConference(ref MeetMeAppointment MMAppt)
        {
            // A null user name fails at once; that name is what the request sends as its userId.
            if (MMAppt.m_ConferenceUserDetails.m_UserName == null)
            {
                m_Logger.LogEvent("OCICommandHandler::AddConference", "invalid argument.", "null user id", LogType.log_error);
                return false;
            }

            // Validation runs before the version branch and before the lock is taken, and it may
            // send and wait for its own get-conference request.
            if(!IsValidConference(MMAppt))
                return false;

            m_Logger.LogEvent("OCICommandHandler::AddConference", "Add a conference", "User id: " + MMAppt.m_ConferenceUserDetails.m_UserName, LogType.log_debug);

            if (GetOCIMajorVersionInt() >= 19  )
            {
                return AddConference19(ref MMAppt);
            }
           
            lock (m_SyncObject)
            {
                try
                {
                    m_OneTimeConfHolder = null;
                    OCIMessage oMessage = new OCIMessage();
                    oMessage.ItemElementName = ItemChoiceType.SessionId;
                    oMessage.Item = m_SessionId;
                    UserMeetMeConferencingAddConferenceRequest oMeetMeRequest = new UserMeetMeConferencingAddConferenceRequest();
                    if (MMAppt.m_CommonConferenceDetails.m_AccountCode != null && MMAppt.m_CommonConferenceDetails.m_AccountCode.Length > 0)
                    {
                        oMeetMeRequest.accountCode = MMAppt.m_CommonConferenceDetails.m_AccountCode;
                    }
                    oMeetMeRequest.attendeeNotification = GetMeetMeNotificationType(MMAppt.m_OtherConferenceDetails.m_NotificationType);
                    oMeetMeRequest.bridgeId = MMAppt.m_BridgeDetails.m_BridgeId;

                    oMeetMeRequest.conferenceSchedule = new MeetMeConferencingConferenceSchedule();
                    oMeetMeRequest.conferenceSchedule.Item = new MeetMeConferencingConferenceScheduleScheduleOneTime();
                    ((MeetMeConferencingConferenceScheduleScheduleOneTime)oMeetMeRequest.conferenceSchedule.Item).startTime = MMAppt.m_OtherConferenceDetails.m_ConferenceDateTime;
                    MeetMeConferencingConferenceDuration duration = new MeetMeConferencingConferenceDuration();

                    // make sure that the duration is 15 minutes aligned.
                    int nRemainder = MMAppt.m_OtherConferenceDetails.m_Duration % 15;
                    // Rounded up to a multiple of 15 and written back: 20 becomes 30, sent as 0 h
                    // 30 min; 1440 stays 1440 and is then capped to 23 h 45 min.
                    if (nRemainder != 0)
                    {
                        MMAppt.m_OtherConferenceDetails.m_Duration += 15 - nRemainder;
                    }
                    int nDurationHrs = MMAppt.m_OtherConferenceDetails.m_Duration / 60;
                    int nDurationMins = MMAppt.m_OtherConferenceDetails.m_Duration % 60;

                    /*
                     * Fix for Defect# 244355
                     * If all day chosen , then update duration of the meeting to 23:45 Hours
                     * */
                    if (
                        (nDurationHrs == 24) && (nDurationMins == 0)
                        )
                    {
                        nDurationHrs = 23;
                        nDurationMins = 45;
                    }

                    duration.hours = nDurationHrs;
                    duration.minutes = nDurationMins;

                    ((MeetMeConferencingConferenceScheduleScheduleOneTime)oMeetMeRequest.conferenceSchedule.Item).duration = duration;
                    oMeetMeRequest.endConferenceOnModeratorExit = MMAppt.m_OtherConferenceDetails.m_EndConferenceOnModeratorExit;

                    if (MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants < 0)
                    {
                        oMeetMeRequest.estimatedParticipantsSpecified = false;
                    }
                    else
                    {
                        oMeetMeRequest.estimatedParticipants = MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants;
                        oMeetMeRequest.estimatedParticipantsSpecified = true;
                    }

                    oMeetMeRequest.Item = false; // this is isOpen
                    oMeetMeRequest.moderatorRequired = MMAppt.m_OtherConferenceDetails.m_ModRequired;
                    oMeetMeRequest.muteAllAttendeesOnEntry = MMAppt.m_OtherConferenceDetails.m_MuteOnEntry;

                    oMeetMeRequest.title = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle;
                    oMeetMeRequest.userId = MMAppt.m_ConferenceUserDetails.m_UserName;

                    oMessage.command = new OCICommand[1];
                    oMessage.command[0] = oMeetMeRequest;
                    oMessage.command[0].echo = "UserMeetMeConferencingAddConferenceRequest";

                    string strMessage = m_Serializer.SerializeToString(oMessage);

                    ResetErrorMessage();

                    // Parked for OnMeetMeAddConferenceResponse, which fills conference id and
                    // moderator pin into the caller's appointment.
                    m_OneTimeConfHolder = MMAppt;
                    m_Logger.LogEvent("OCICommandHandler::AddConference", "Sending UserMeetMeConferencingAddConferenceRequest to server", strMessage, LogType.log_debug);

                    responseReceived = false;
                    if (!m_Connection.SendMessage(strMessage))
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Unable to send UserMeetMeConferencingAddConferenceRequest message to server", "The connection is possibly reset", LogType.log_error);
                        return false;
                    }

                    // Wait for response
                    if (!responseReceived && !DoWait(10000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    // A server error leaves conference id and moderator pin unset; this one-time
                    // path waits up to 10 s, where the pre-19 recurring one waits 5 s.
                    if (m_GotErrorResponse)
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Server returned an error", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }
                    m_Logger.LogEvent("OCICommandHandler::AddConference", "Successfully added conference", "", LogType.log_error);
                    return true;
                }
                catch (Exception ex)
                {
                    m_Logger.LogEvent("OCICommandHandler::AddConference", "An exception occured", ex.Message, LogType.log_error);
                    return false;
                }
            } // end lock
        }


        /// <summary>
        /// Recurring add for servers of major version 19 and up: the pre-19 recurring request plus
        /// the security pin flag. Its echo uses the older request's name; this class only logs
        /// echoes and tests them against the two login request names.
        /// </summary>
        private bool AddConference19(ref MeetMeAppointment MMAppt, BWConferenceRecurrenceType recurrenceType, int interval, DateTime recurrenceEndDate, int DayOfWeekMask, int DayOfMonth, int WeekInMonth, int MonthOfYear, bool hasNoEndDate)
        {
            // ConferenceUserDetails contains the logged in user id
            if (MMAppt.m_ConferenceUserDetails.m_UserName == null)
            {
                m_Logger.LogEvent("OCICommandHandler::AddConference19", "invalid argument.", "null user id", LogType.log_error);
                return false;
            }
            m_Logger.LogEvent("OCICommandHandler::AddConference", "Add a conference", "User id: " + MMAppt.m_ConferenceUserDetails.m_UserName, LogType.log_debug);

            lock (m_SyncObject)
            {
                try
                {
                    m_OneTimeConfHolder = null;
                    OCIMessage oMessage = new OCIMessage();
                    oMessage.ItemElementName = ItemChoiceType.SessionId;
                    oMessage.Item = m_SessionId;
                    UserMeetMeConferencingAddConferenceRequest19 oMeetMeRequest = new UserMeetMeConferencingAddConferenceRequest19();
                    // The security pin requirement is always sent on this path, taken from the
                    // appointment.
                    oMeetMeRequest.requireSecurityPin = MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired;
                    if (MMAppt.m_CommonConferenceDetails.m_AccountCode != null && MMAppt.m_CommonConferenceDetails.m_AccountCode.Length > 0)
                    {
                        oMeetMeRequest.accountCode = MMAppt.m_CommonConferenceDetails.m_AccountCode;
                    }
                    oMeetMeRequest.attendeeNotification = GetMeetMeNotificationType(MMAppt.m_OtherConferenceDetails.m_NotificationType);
                    oMeetMeRequest.bridgeId = MMAppt.m_BridgeDetails.m_BridgeId;

                    MeetMeConferencingConferenceSchedule schedule = new MeetMeConferencingConferenceSchedule();

                    MeetMeConferencingConferenceScheduleScheduleRecurring oScheduleRecurring = new MeetMeConferencingConferenceScheduleScheduleRecurring();
                    oScheduleRecurring.startTime = MMAppt.m_OtherConferenceDetails.m_ConferenceDateTime;
                    MeetMeConferencingConferenceDuration duration = new MeetMeConferencingConferenceDuration();

                    // Duration is split as given, with no 15-minute rounding: 90 minutes gives 1 h
                    // 30 min.
                    int nDurationHrs = MMAppt.m_OtherConferenceDetails.m_Duration / 60;
                    int nDurationMins = MMAppt.m_OtherConferenceDetails.m_Duration % 60;

                    /*
                     * Fix for Defect# 244355
                     * If all day chosen , then update duration of the meeting to 23:45 Hours
                     * */
                    if (
                        (nDurationHrs == 24) && (nDurationMins == 0)
                        )
                    {
                        nDurationHrs = 23;
                        nDurationMins = 45;
                    }

                    duration.hours = nDurationHrs;
                    duration.minutes = nDurationMins;

                    oScheduleRecurring.duration = duration;
                    oScheduleRecurring.recurrence = new Recurrence();

                    SetRecurrenceItem(ref oScheduleRecurring, recurrenceType, interval, recurrenceEndDate, DayOfWeekMask, DayOfMonth, WeekInMonth, MonthOfYear, hasNoEndDate);

                    schedule.Item = oScheduleRecurring;
                    oMeetMeRequest.conferenceSchedule = schedule;
                    oMeetMeRequest.endConferenceOnModeratorExit = MMAppt.m_OtherConferenceDetails.m_EndConferenceOnModeratorExit;

                    if (MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants < 0)
                    {
                        oMeetMeRequest.estimatedParticipantsSpecified = false;
                    }
                    else
                    {
                        oMeetMeRequest.estimatedParticipants = MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants;
                        oMeetMeRequest.estimatedParticipantsSpecified = true;
                    }

                    oMeetMeRequest.Item = false; // this is isOpen
                    oMeetMeRequest.moderatorRequired = MMAppt.m_OtherConferenceDetails.m_ModRequired;
                    oMeetMeRequest.muteAllAttendeesOnEntry = MMAppt.m_OtherConferenceDetails.m_MuteOnEntry;

                    oMeetMeRequest.title = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle;
                    oMeetMeRequest.userId = MMAppt.m_ConferenceUserDetails.m_UserName;

                    oMessage.command = new OCICommand[1];
                    oMessage.command[0] = oMeetMeRequest;
                    oMessage.command[0].echo = "UserMeetMeConferencingAddConferenceRequest";

                    string strMessage = m_Serializer.SerializeToString(oMessage);

                    ResetErrorMessage();
                    // Parked for OnMeetMeAddConferenceResponse19, which also sets the
                    // appointment's security pin and its required flag from the response.
                    m_OneTimeConfHolder = MMAppt;
                    m_Logger.LogEvent("OCICommandHandler::AddConference", "Sending UserMeetMeConferencingAddConferenceRequest to server", strMessage, LogType.log_debug);

                    responseReceived = false;
                    if (!m_Connection.SendMessage(strMessage))
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Unable to send UserMeetMeConferencingAddConferenceRequest message to server", "The connection is possibly reset", LogType.log_error);
                        return false;
                    }

                    // Wait for response
                    if (!responseReceived && !DoWait(5000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    if (m_GotErrorResponse)
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Server returned an error", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }
                    m_Logger.LogEvent("OCICommandHandler::AddConference", "Successfully added conference", "", LogType.log_error);
                    return true;
                }
                catch (Exception ex)
                {
                    m_Logger.LogEvent("OCICommandHandler::AddConference", "An exception occured", ex.Message, LogType.log_error);
                    return false;
                }
            } // end lock
        }

        /// <summary>
        /// One-time add for servers of major version 19 and up. It has no argument check of its
        /// own; the public one-time AddConference checks the user name and calls IsValidConference
        /// before it gets here. It sends the unique-identifier flag and waits up to 20 s.
        /// </summary>
        private bool AddConference19(ref MeetMeAppointment MMAppt)
        {

            m_Logger.LogEvent("OCICommandHandler::AddConference19", "Add a conference", "User id: " + MMAppt.m_ConferenceUserDetails.m_UserName, LogType.log_debug);

            lock (m_SyncObject)
            {
                try
                {
                    m_OneTimeConfHolder = null;
                    OCIMessage oMessage = new OCIMessage();
                    oMessage.ItemElementName = ItemChoiceType.SessionId;
                    oMessage.Item = m_SessionId;
                    UserMeetMeConferencingAddConferenceRequest19 oMeetMeRequest = new UserMeetMeConferencingAddConferenceRequest19();
                    oMeetMeRequest.requireSecurityPin = MMAppt.m_OtherConferenceDetails.m_SecurityPinRequired;

                    if (MMAppt.m_CommonConferenceDetails.m_AccountCode != null && MMAppt.m_CommonConferenceDetails.m_AccountCode.Length > 0)
                    {
                        oMeetMeRequest.accountCode = MMAppt.m_CommonConferenceDetails.m_AccountCode;
                    }
                    oMeetMeRequest.attendeeNotification = GetMeetMeNotificationType(MMAppt.m_OtherConferenceDetails.m_NotificationType);
                    oMeetMeRequest.bridgeId = MMAppt.m_BridgeDetails.m_BridgeId;

                    oMeetMeRequest.conferenceSchedule = new MeetMeConferencingConferenceSchedule();
                    oMeetMeRequest.conferenceSchedule.Item = new MeetMeConferencingConferenceScheduleScheduleOneTime();
                    ((MeetMeConferencingConferenceScheduleScheduleOneTime)oMeetMeRequest.conferenceSchedule.Item).startTime = MMAppt.m_OtherConferenceDetails.m_ConferenceDateTime;
                    MeetMeConferencingConferenceDuration duration = new MeetMeConferencingConferenceDuration();

                    // make sure that the duration is 15 minutes aligned.
                    int nRemainder = MMAppt.m_OtherConferenceDetails.m_Duration % 15;
                    if (nRemainder != 0)
                    {
                        MMAppt.m_OtherConferenceDetails.m_Duration += 15 - nRemainder;
                    }
                    int nDurationHrs = MMAppt.m_OtherConferenceDetails.m_Duration / 60;
                    int nDurationMins = MMAppt.m_OtherConferenceDetails.m_Duration % 60;

                    /*
                     * Fix for Defect# 244355
                     * If all day chosen , then update duration of the meeting to 23:45 Hours
                     * */
                    if (
                        (nDurationHrs == 24) && (nDurationMins == 0)
                        )
                    {
                        nDurationHrs = 23;
                        nDurationMins = 45;
                    }

                    duration.hours = nDurationHrs;
                    duration.minutes = nDurationMins;

                    ((MeetMeConferencingConferenceScheduleScheduleOneTime)oMeetMeRequest.conferenceSchedule.Item).duration = duration;
                    oMeetMeRequest.endConferenceOnModeratorExit = MMAppt.m_OtherConferenceDetails.m_EndConferenceOnModeratorExit;

                    if (MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants < 0)
                    {
                        oMeetMeRequest.estimatedParticipantsSpecified = false;
                    }
                    else
                    {
                        oMeetMeRequest.estimatedParticipants = MMAppt.m_OtherConferenceDetails.m_EstimatedParticipants;
                        oMeetMeRequest.estimatedParticipantsSpecified = true;
                    }

                    oMeetMeRequest.Item = false; // this is isOpen

                    // Among the add requests only this one carries allowUniqueIdentifier from the
                    // appointment.
                    oMeetMeRequest.allowUniqueIdentifier = MMAppt.m_OtherConferenceDetails.m_allowUniqueIdentifier;

                    oMeetMeRequest.moderatorRequired = MMAppt.m_OtherConferenceDetails.m_ModRequired;
                    oMeetMeRequest.muteAllAttendeesOnEntry = MMAppt.m_OtherConferenceDetails.m_MuteOnEntry;

                    oMeetMeRequest.title = MMAppt.m_CommonConferenceDetails.m_ConferenceTitle;
                    oMeetMeRequest.userId = MMAppt.m_ConferenceUserDetails.m_UserName;

                    oMessage.command = new OCICommand[1];
                    oMessage.command[0] = oMeetMeRequest;
                    oMessage.command[0].echo = "UserMeetMeConferencingAddConferenceRequest19";

                    string strMessage = m_Serializer.SerializeToString(oMessage);

                    ResetErrorMessage();

                    m_OneTimeConfHolder = MMAppt;
                    m_Logger.LogEvent("OCICommandHandler::AddConference19", "Sending UserMeetMeConferencingAddConferenceRequest19 to server", strMessage, LogType.log_debug);

                    responseReceived = false;
                    if (!m_Connection.SendMessage(strMessage))
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference19", "Unable to send UserMeetMeConferencingAddConferenceRequest19 message to server", "The connection is possibly reset", LogType.log_error);
                        return false;
                    }

                    // Wait for response
                    if (!responseReceived && !DoWait(20000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::AddConference19", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    if (m_GotErrorResponse)
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference19", "Server returned an error", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }
                    m_Logger.LogEvent("OCICommandHandler::AddConference19", "Successfully added conference", "", LogType.log_error);
                    return true;
                }
                catch (Exception ex)
                {
                    m_Logger.LogEvent("OCICommandHandler::AddConference19", "An exception occured", ex.Message, LogType.log_error);
                    return false;
                }
            } // end lock
        }
        /// <summary>
        /// Deletes one conference of the logged-in user by bridge and conference id, blocking up to
        /// 20 s for the answer; a repeat of the last confirmed delete is answered locally.
        /// </summary>
        public bool DeleteConference(String bridgeId, String conferenceId)
        {
            m_Logger.LogEvent("OCICommandHandler::DeleteConference", "Delete a conference", "Logged In User id: " + m_UserId, LogType.log_debug);
            // A repeat of the last confirmed pair returns true at once and sets
            // confAlreadyDeleted, without the lock or a request: deleting ("b1", "c1") twice in a
            // row sends one request. A different pair confirmed in between, e.g. ("b1", "c2"),
            // replaces the remembered one, so ("b1", "c1") would then be sent again.
            if( String.Compare(bridgeId, OCICommandHandler.m_LastDeletedBridgeId) == 0 && String.Compare(conferenceId, OCICommandHandler.m_LastDeletedConfId) == 0)
            {
                m_Logger.LogEvent("OCICommandHandler::DeleteConference", "Deleting an already deleted conference", "Logged In User id: " + m_UserId, LogType.log_debug);
                confAlreadyDeleted = true;
                return true;
            }
            lock (m_SyncObject)
            {
                try
                {
                    m_OneTimeConfHolder = null;
                    OCIMessage oMessage = new OCIMessage();
                    oMessage.ItemElementName = ItemChoiceType.SessionId;
                    oMessage.Item = m_SessionId;
                    // Uses the list form of the delete request with a single key; the user is the
                    // logged-in m_UserId rather than a parameter.
                    UserMeetMeConferencingDeleteConferenceListRequest oMeetMeRequest = new UserMeetMeConferencingDeleteConferenceListRequest();
                    oMeetMeRequest.userId = m_UserId;
                    oMeetMeRequest.conferenceKey = new MeetMeConferencingConferenceKey[1];
                    oMeetMeRequest.conferenceKey[0] = new MeetMeConferencingConferenceKey();
                    oMeetMeRequest.conferenceKey[0].bridgeId = bridgeId;
                    oMeetMeRequest.conferenceKey[0].conferenceId = conferenceId;
                    oMessage.command = new OCICommand[1];
                    oMessage.command[0] = oMeetMeRequest;

                    oMessage.command[0].echo = "UserMeetMeConferencingDeleteConferenceListRequest";

                    string strMessage = m_Serializer.SerializeToString(oMessage);

                    ResetErrorMessage();

                    m_Logger.LogEvent("OCICommandHandler::DeleteConference", "Sending UserMeetMeConferencingDeleteConferenceListRequest to server", strMessage, LogType.log_debug);

                    responseReceived = false;
                    if (!m_Connection.SendMessage(strMessage))
                    {
                        m_Logger.LogEvent("OCICommandHandler::DeleteConference", "Unable to send UserMeetMeConferencingDeleteConferenceListRequest message to server", "The connection is possibly reset", LogType.log_error);
                        return false;
                    }

                    // Wait for response
                    if (!responseReceived && !DoWait(20000))
                    {
                        m_GotErrorResponse = true;
                        m_ErrorResponseMessage = "Request timed out. There was no response from the server";
                        m_ErrorResponseCode = "Application.ERROR_TIME_OUT";
                        m_Logger.LogEvent("OCICommandHandler::DeleteConference", "Request timed out", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }

                    if (m_GotErrorResponse)
                    {
                        m_Logger.LogEvent("OCICommandHandler::DeleteConference", "Server returned an error", m_ErrorResponseMessage, LogType.log_error);
                        return false;
                    }
                    m_Logger.LogEvent("OCICommandHandler::DeleteConference", "Successfully deleted conference", "", LogType.log_error);
                    // Only a confirmed delete updates the static pair checked at the top, so a
                    // failed or timed-out delete is sent again next time.
                    m_LastDeletedBridgeId = bridgeId;
                    m_LastDeletedConfId = conferenceId;
                    return true;
                }
                catch (Exception ex)
                {
                    m_Logger.LogEvent("OCICommandHandler::DeleteConference", "An exception occured", ex.Message, LogType.log_error);
                    return false;
                }
            } // end lock
        }
        #endregion //public functions

        #region Private Functions
        /// <summary>
        /// Fills the recurrence of a recurring schedule for one of the recurrence types; recurNone
        /// leaves it empty. For each type Item receives the pattern object and Item1 either true
        /// for no end or the end date. Callers must create recurItem.recurrence before calling, as
        /// all of them do.
        /// </summary>
        private void SetRecurrenceItem(ref MeetMeConferencingConferenceScheduleScheduleRecurring recurItem,
            BWConferenceRecurrenceType recurrenceType, int interval, DateTime recurrenceEndDate,
            int DayOfWeekMask, int DayOfMonth, int WeekInMonth, int MonthOfYear, bool hasNoEndDate)
        {

            if (recurrenceType == BWConferenceRecurrenceType.recurWeekly)
            {
                // An interval of 0 is raised to 1 for weekly schedules only; every other type
                // sends the interval exactly as passed.
                if (interval == 0)
                {
                    // For weekly conferences, recurInterval needs to be >= 1
                    interval = 1;
                }
            }
            switch (recurrenceType)
            {
                case BWConferenceRecurrenceType.recurNone:
                    {
                        break;
                    }
                case BWConferenceRecurrenceType.recurDaily:
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Add a conference", "Creating daily confernece", LogType.log_debug);
                        recurItem.recurrence.Item = new RecurrenceRecurDaily();
                        ((RecurrenceRecurDaily)recurItem.recurrence.Item).recurIntervalSpecified = true;
                        ((RecurrenceRecurDaily)recurItem.recurrence.Item).recurInterval = interval;
                        // Item1 is a choice: the boolean true when there is no end date, otherwise
                        // the end date itself. The same pattern closes every case below.
                        if (hasNoEndDate)
                        {
                            recurItem.recurrence.Item1 = true;
                        }
                        else
                        {
                            recurItem.recurrence.Item1 = recurrenceEndDate;
                        }
                        break;
                    }
                case BWConferenceRecurrenceType.recurMonthlyByDay:
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Add a conference", "Creating weekly conference - Not implemented", LogType.log_debug);
                        // Monthly by day sends the day of the month and the interval as given.
                        recurItem.recurrence.Item = new RecurrenceRecurMonthlyByDay();
                        ((RecurrenceRecurMonthlyByDay)recurItem.recurrence.Item).dayOfMonth = DayOfMonth;
                        ((RecurrenceRecurMonthlyByDay)recurItem.recurrence.Item).recurIntervalSpecified = true;
                        ((RecurrenceRecurMonthlyByDay)recurItem.recurrence.Item).recurInterval = interval;
                        if (hasNoEndDate)
                        {
                            recurItem.recurrence.Item1 = true;
                        }
                        else
                        {
                            recurItem.recurrence.Item1 = recurrenceEndDate;
                        }
                        break;
                    }
                case BWConferenceRecurrenceType.recurMonthlyByWeek:
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Add a conference", "Creating weekly conference - Not implemented", LogType.log_debug);
                        // WeekInMonth counts from 1 and the DayOfWeekInMonth enum from 0, so 1
                        // picks the enum's first member and 2 its second. The weekday comes from
                        // DayOfWeekFromMask, which needs a mask with a single day bit.
                        recurItem.recurrence.Item = new RecurrenceRecurMonthlyByWeek();
                        ((RecurrenceRecurMonthlyByWeek)recurItem.recurrence.Item).dayOfWeekInMonth = (DayOfWeekInMonth)(WeekInMonth - 1);
                        ((RecurrenceRecurMonthlyByWeek)recurItem.recurrence.Item).dayOfWeek = DayOfWeekFromMask(DayOfWeekMask);
                        ((RecurrenceRecurMonthlyByWeek)recurItem.recurrence.Item).recurIntervalSpecified = true;
                        ((RecurrenceRecurMonthlyByWeek)recurItem.recurrence.Item).recurInterval = interval;
                        if (hasNoEndDate)
                        {
                            recurItem.recurrence.Item1 = true;
                        }
                        else
                        {
                            recurItem.recurrence.Item1 = recurrenceEndDate;
                        }
                        break;
                    }
                case BWConferenceRecurrenceType.recurWeekly:
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Add a conference", "Creating weekly conference", LogType.log_debug);
                        // Each weekday is tested against its bit in Outlook's OlDaysOfWeek flags:
                        // a mask of 10, olMonday (2) plus olWednesday (8), sets monday and
                        // wednesday and leaves the other five false. Several days can be set at
                        // once here, unlike in the monthly and yearly cases.
                        recurItem.recurrence.Item = new RecurrenceRecurWeekly();
                        ((RecurrenceRecurWeekly)recurItem.recurrence.Item).recurIntervalSpecified = true;
                        ((RecurrenceRecurWeekly)recurItem.recurrence.Item).recurInterval = interval;
                        ((RecurrenceRecurWeekly)recurItem.recurrence.Item).sunday = (DayOfWeekMask & (int)Outlook.OlDaysOfWeek.olSunday) != 0;
                        ((RecurrenceRecurWeekly)recurItem.recurrence.Item).monday = (DayOfWeekMask & (int)Outlook.OlDaysOfWeek.olMonday) != 0;
                        ((RecurrenceRecurWeekly)recurItem.recurrence.Item).tuesday = (DayOfWeekMask & (int)Outlook.OlDaysOfWeek.olTuesday) != 0;
                        ((RecurrenceRecurWeekly)recurItem.recurrence.Item).wednesday = (DayOfWeekMask & (int)Outlook.OlDaysOfWeek.olWednesday) != 0;
                        ((RecurrenceRecurWeekly)recurItem.recurrence.Item).thursday = (DayOfWeekMask & (int)Outlook.OlDaysOfWeek.olThursday) != 0;
                        ((RecurrenceRecurWeekly)recurItem.recurrence.Item).friday = (DayOfWeekMask & (int)Outlook.OlDaysOfWeek.olFriday) != 0;
                        ((RecurrenceRecurWeekly)recurItem.recurrence.Item).saturday = (DayOfWeekMask & (int)Outlook.OlDaysOfWeek.olSaturday) != 0;
                        if (hasNoEndDate)
                        {
                            recurItem.recurrence.Item1 = true;
                        }
                        else
                        {
                            recurItem.recurrence.Item1 = recurrenceEndDate;
                        }
                        break;
                    }
                case BWConferenceRecurrenceType.recurYearlyByDay:
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Add a conference", "Creating weekly conference - Not implemented", LogType.log_debug);
                        // MonthOfYear counts from 1 and the Month enum from 0, so 1 picks the
                        // first member and 12 the twelfth; DayOfMonth is sent as given.
                        recurItem.recurrence.Item = new RecurrenceRecurYearlyByDay();
                        ((RecurrenceRecurYearlyByDay)recurItem.recurrence.Item).dayOfMonth = DayOfMonth;
                        ((RecurrenceRecurYearlyByDay)recurItem.recurrence.Item).month = (Month)(MonthOfYear - 1);
                        ((RecurrenceRecurYearlyByDay)recurItem.recurrence.Item).recurIntervalSpecified = true;
                        ((RecurrenceRecurYearlyByDay)recurItem.recurrence.Item).recurInterval = interval;
                        if (hasNoEndDate)
                        {
                            recurItem.recurrence.Item1 = true;
                        }
                        else
                        {
                            recurItem.recurrence.Item1 = recurrenceEndDate;
                        }
                        break;
                    }
                case BWConferenceRecurrenceType.recurYearlyByWeek:
                    {
                        m_Logger.LogEvent("OCICommandHandler::AddConference", "Add a conference", "Creating weekly conference - Not implemented", LogType.log_debug);
                        // Yearly by week sets weekday, week in month and month with the same
                        // minus-one mapping as above, but sends no recurInterval.
                        recurItem.recurrence.Item = new RecurrenceRecurYearlyByWeek();
                        ((RecurrenceRecurYearlyByWeek)recurItem.recurrence.Item).dayOfWeek = DayOfWeekFromMask(DayOfWeekMask);
                        ((RecurrenceRecurYearlyByWeek)recurItem.recurrence.Item).dayOfWeekInMonth = (DayOfWeekInMonth)(WeekInMonth - 1);
                        ((RecurrenceRecurYearlyByWeek)recurItem.recurrence.Item).month = (Month)(MonthOfYear - 1);
                        if (hasNoEndDate)
                        {
                            recurItem.recurrence.Item1 = true;
                        }
                        else
                        {
                            recurItem.recurrence.Item1 = recurrenceEndDate;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps a mask holding exactly one Outlook day bit to the request's weekday enum. Any other
        /// value, including 0 and combined masks such as 10 for Monday plus Wednesday, falls back
        /// to sunday.
        /// </summary>
        private DayOfWeek DayOfWeekFromMask(int DayOfWeekMask)
        {
            switch (DayOfWeekMask)
            {
                case (int)Outlook.OlDaysOfWeek.olSunday:
                    return DayOfWeek.sunday;
                case (int)Outlook.OlDaysOfWeek.olMonday:
                    return DayOfWeek.monday;
                case (int)Outlook.OlDaysOfWeek.olTuesday:
                    return DayOfWeek.tuesday;
                case (int)Outlook.OlDaysOfWeek.olWednesday:
                    return DayOfWeek.wednesday;
                case (int)Outlook.OlDaysOfWeek.olThursday:
                    return DayOfWeek.thursday;
                case (int)Outlook.OlDaysOfWeek.olFriday:
                    return DayOfWeek.friday;
                case (int)Outlook.OlDaysOfWeek.olSaturday:
                    return DayOfWeek.saturday;
                default:
                    return DayOfWeek.sunday;
            }
        }

        // Helper function
        private MeetMeConferencingConferenceAttendeeNotification GetMeetMeNotificationType(AttendeeNotificationType type)
        {
            // Starts as NoNotification, so a value outside the three handled cases maps to it.
            MeetMeConferencingConferenceAttendeeNotification ret = MeetMeConferencingConferenceAttendeeNotification.NoNotification;
            switch (type)
            {
                case AttendeeNotificationType.NoNotification:
                    ret = MeetMeConferencingConferenceAttendeeNotification.NoNotification;
                    break;
                case AttendeeNotificationType.PlayRecordedName:
                    ret = MeetMeConferencingConferenceAttendeeNotification.PlayRecordedName;
                    break;
                case AttendeeNotificationType.PlayTone:
                    ret = MeetMeConferencingConferenceAttendeeNotification.PlayTone;
                    break;
            }

            return ret;
        }

        // Used when we are awaiting a response from the server in a synchronous way. Monitor.Wait releases the
        // lock while it waits, so other requests to OCICommandHandler go on.
        // We are not using .NET's AutoResetEvent as we did not want to own the synchronization object. We wanted
        // to use the object that locked on this object as our sync object 
        private bool DoWait(int MilliSeconds)
        {
            try
            {
                // True means a Pulse woke the wait before the timeout, false that the time ran
                // out; in both cases the lock is held again on return. Any handler's Pulse counts,
                // not only the one for the request being waited on. The caller must hold
                // m_SyncObject, otherwise Monitor throws SynchronizationLockException.
                return System.Threading.Monitor.Wait(m_SyncObject, MilliSeconds);
            }
            catch (ArgumentNullException)
            {
            }
            catch (SynchronizationLockException)
            {
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            // Each caught exception, such as a missing lock, a negative timeout other than -1, or
            // an interrupted thread, is reported as false, which every caller treats as a timeout.
            return false;
        }

        private void AddDelegates()
        {
            // Subscriptions are made once per instance; a later call returns here because the
            // table is already set.
            if (m_DelegateTable != null)
                return;

            // The handlers are plain subscriptions with no matching to the request that is
            // waiting: whichever response arrives, its handler updates the shared fields and
            // pulses the lock.
            m_DelegateTable = OciMessageDelegateTable.GetMessageDelegateTable();

            m_DelegateTable.ConnectionErrorSubscription(new OciMessageDelegateTable.OnConnectionError(OnConnectionError));
            m_DelegateTable.ErrorResponseSubscription(new OciMessageDelegateTable.OnErrorResponse(OnErrorResponse));
            m_DelegateTable.SuccessResponseSubscription(new OciMessageDelegateTable.OnSuccessResponse(OnSuccessResponse));
            m_DelegateTable.AuthenticationResponseSubscription(new OciMessageDelegateTable.OnAuthenticationResponse(OnAuthenticationResponse));
            m_DelegateTable.LoginResponse14sp4Subscription(new OciMessageDelegateTable.OnLoginResponse14sp4(OnLoginResponse14sp4));
            m_DelegateTable.UserMeetMeConferencingGetConferenceListResponseSubscription(new OciMessageDelegateTable.OnUserMeetMeConferencingGetConferenceListResponse(OnMeetMeConferencingGetListResponse));
            m_DelegateTable.UserMeetMeConferencingGetConferenceResponseSubscription(new OciMessageDelegateTable.OnUserMeetMeConferencingGetConferenceResponse(OnMeetMeConferenceGetResponse));
            m_DelegateTable.UserMeetMeConferencingGetConferenceResponse19Subscription(new OciMessageDelegateTable.OnUserMeetMeConferencingGetConferenceResponse19(OnMeetMeConferenceGetResponse19));
            m_DelegateTable.UserMeetMeConferencingGetConferenceResponse20Subscription(new OciMessageDelegateTable.OnUserMeetMeConferencingGetConferenceResponse20(OnMeetMeConferenceGetResponse20));
            m_DelegateTable.GroupMeetMeConferencingGetInstanceResponse17sp4Subscription(new OciMessageDelegateTable.OnGroupMeetMeConferencingGetInstanceResponse17sp4(OnGroupMeetMeConferencingGetInstanceResponse17sp4));
            m_DelegateTable.GroupMeetMeConferencingGetInstanceResponse19Subscription(new OciMessageDelegateTable.OnGroupMeetMeConferencingGetInstanceResponse19(OnGroupMeetMeConferencingGetInstanceResponse19));
            m_DelegateTable.UserMeetMeConferencingGetBridgeListResponseSubscription(new OciMessageDelegateTable.OnUserMeetMeConferencingGetBridgeListResponse(OnMeetMeGetBridgeListResponse));
            m_DelegateTable.UserMeetMeConferencingAddConferenceResponseSubscription(new OciMessageDelegateTable.OnUserMeetMeConferencingAddConferenceResponse(OnMeetMeAddConferenceResponse));
            m_DelegateTable.UserMeetMeConferencingAddConferenceResponse19Subscription(new OciMessageDelegateTable.OnUserMeetMeConferencingAddConferenceResponse19(OnMeetMeAddConferenceResponse19));
            m_DelegateTable.SystemDomainGetListResponseSubscription(new OciMessageDelegateTable.OnSystemDomainGetListResponse(OnSystemDomainListResponse));
            m_DelegateTable.SystemSoftwareVersionGetResponseSubscription(new OciMessageDelegateTable.OnSystemSoftwareVersionGetResponse(OnSystemSoftwareVersionGetResponse));
        }

        // Resets the error messages called by settings methods that are meant to wait for a response before checking for errors
        private void ResetErrorMessage()
        {
            // Clears the error text, code and both response flags, but leaves
            // m_ErrorResponseMsgSummaryEnglish, which only ModifyConference empties. Each request
            // calls this before sending so an error or success from an earlier request is not read
            // as its own outcome.
            m_ErrorResponseMessage = "";
            m_ErrorResponseCode = "";
            m_GotErrorResponse = false;
            m_GotSuccessResponse = false;
        }

        // Delegates
        // This is called when the connection is reset
        private void OnConnectionError()
        {
            lock (m_SyncObject)
            {
                m_Logger.LogEventMT("OCICommandHandler::OnConnectionError", "The connection has been reset", "", LogType.log_information);
                // Turns the reset into an error with a fixed text and code, clears the login flag
                // after noting whether it was set, and tells the UI. The final Pulse wakes a
                // request waiting in DoWait, which then returns false through its
                // m_GotErrorResponse check.
                m_ErrorResponseMessage = "Connection has been reset";
                m_ErrorResponseCode = "Application.ERROR_CONN_RESET";
                m_GotErrorResponse = true;
                bool wasLoggedIn = m_LoggedIn;
                m_LoggedIn = false;

                if (m_UserEventHandler != null)
                {
                    // OnDisconnected runs while m_SyncObject is still held, so it finishes before
                    // any woken request can take the lock back.
                    m_UserEventHandler.OnDisconnected(wasLoggedIn, "");
                }
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end of lock
        }

        // This is called when there's an error response from the server
        private void OnErrorResponse(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                // The code is cleared on every error response; server errors carry their text only
                // in the message fields.
                m_ErrorResponseCode = "";

                ErrorResponse response = (ErrorResponse)responseCommand;
                // A null command still counts as an error with an empty message and pulses, so a
                // waiting request fails at once instead of timing out.
                if (response == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnErrorResponse", "Error response object is null", "", LogType.log_error);
                    m_ErrorResponseMessage = "";
                    m_GotErrorResponse = true;
                    System.Threading.Monitor.Pulse(m_SyncObject);
                    return;
                }

                // An error without an echo is logged with whatever summary and detail it has, but
                // the message given to callers stays empty and summaryEnglish keeps its earlier
                // value.
                if (responseCommand.echo == null)
                {
                    if ((response.detail != null) && (response.summary != null))
                    {
                        m_Logger.LogEventMT("OCICommandHandler::OnErrorResponse", "Error Summary: " + response.summary, response.detail, LogType.log_error);
                    }
                    else if (response.detail != null)
                    {
                        m_Logger.LogEventMT("OCICommandHandler::OnErrorResponse", "Error Response", response.detail, LogType.log_error);
                    }
                    else
                    {
                        m_Logger.LogEventMT("OCICommandHandler::OnErrorResponse", "Error Response", "Error details are null", LogType.log_error);
                    }
                    m_ErrorResponseMessage = "";
                    m_GotErrorResponse = true;
                    System.Threading.Monitor.Pulse(m_SyncObject);
                    return;
                }

                m_Logger.LogEventMT("OCICommandHandler::OnErrorResponse", "Server Error Response", responseCommand.echo, LogType.log_information);
                if (responseCommand.echo != null)
                {
                    // Only echoes equal to exactly these two strings clear the login flag; other
                    // failed requests leave it as it was.
                    if ((responseCommand.echo.CompareTo("AuthenticationRequest") == 0) || ( responseCommand.echo.CompareTo("LoginRequest") == 0))
                    {
                        m_Logger.LogEventMT("OCICommandHandler::OnErrorResponse", "Login error", responseCommand.echo, LogType.log_error);
                        m_LoggedIn = false;
                    }
                }

                // summary becomes the user-facing message; summaryEnglish is kept separately
                // because ModifyConference searches it for error markers such as "[Error 8722]".
                m_ErrorResponseMessage = response.summary;
                m_ErrorResponseMsgSummaryEnglish = response.summaryEnglish;
                m_GotErrorResponse = true;
                m_Logger.LogEventMT("OCICommandHandler::OnErrorResponse", responseCommand.echo, m_ErrorResponseMessage, LogType.log_error);
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end lock
        }

        // This is called when there's a success response
        private void OnSuccessResponse(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                m_Logger.LogEventMT("OCICommandHandler::OnSuccessResponse", "Success response received", "", LogType.log_debug);
                SuccessResponse response = (SuccessResponse)responseCommand;
                if (responseCommand == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnSuccessResponse", "SuccessResponse object is null", "", LogType.log_debug);
                }

                if (responseCommand.echo != null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnSuccessResponse", "Got success response for", responseCommand.echo, LogType.log_debug);
                }
                // Every success response sets the flag, whatever its echo. Only ModifyConference
                // reads it as its result; the other requests treat a success Pulse simply as the
                // end of their wait.
                m_GotSuccessResponse = true;
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end lock
        }

        // This is called when the AuthenticationResponse is received by the OCICommandHandler. This must be preceded by the
        // AuthenticationRequest. The nonce is stored and OCICommandHandler must create the password hash using the nonce
        private void OnAuthenticationResponse(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                // Every typed handler opens with this test: responseReceived becomes true when the
                // command's ToString is non-empty, which lets a request skip a wait whose Pulse it
                // could no longer receive.
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }
                m_Logger.LogEventMT("OCICommandHandler::OnAuthenticationResponse", "Got Authentication Response", "", LogType.log_debug);
                AuthenticationResponse response = (AuthenticationResponse)responseCommand;
                // The nonce is stored for Login, which hashes the password with it in the next
                // step.
                m_Nonce = response.nonce;
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end lock
        }

        // This contains the users domain, so OCICommandHandler doesnt have to
        // split the userid to retrieve the domain. This is called when a LoginResponse14sp4 event
        // is fired
        private void OnLoginResponse14sp4(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }
                m_Logger.LogEventMT("OCICommandHandler::OnLoginResponse14sp4", "Received login response", "", LogType.log_debug);
                LoginResponse14sp4 response = (LoginResponse14sp4)responseCommand;
                // On a null response it returns without pulsing, so Login's wait ends only by its
                // 10 s timeout and Login returns false.
                if (response == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnLoginResponse14sp4", "LoginResponse14sp4 is null", "Unable to cast responseCommand to LoginResponse14sp4. Cannot set user details. Returning.", LogType.log_debug);
                    return;
                }
                m_UserDetails.localeField = response.locale;
                m_UserDetails.loginTypeField = response.loginType;
                m_UserDetails.encodingField = response.encoding;
                m_UserDetails.groupIdField = response.groupId;
                m_UserDetails.serviceProviderIdField = response.serviceProviderId;
                m_UserDetails.isEnterpriseField = response.isEnterprise;
                m_UserDetails.passwordExpiresDaysField = response.passwordExpiresDays;
                m_UserDetails.passwordExpiresDaysFieldSpecified = response.passwordExpiresDaysSpecified;
                // userDomainField is what Login reads to complete a bare user id; the other copied
                // fields stay in this object.
                m_UserDetails.userDomainField = response.userDomain;
                m_Logger.LogEventMT("OCICommandHandler::OnLoginResponse14sp4", "Some of the user details received - ", "GroupId: " + m_UserDetails.groupIdField + "; Domain: " + m_UserDetails.userDomainField, LogType.log_information);
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end lock
        }

        // This is called when a UserMeetMeConferencingGetConferenceListResponse is received by the OCICommandHandler.
        // The conferenceTable row contains the information that we need for our Conference object
        private void OnMeetMeConferencingGetListResponse(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }

                // Created on the first response and emptied on each one, so the list always
                // reflects only the latest response.
                if (m_ReservationlessConferenceList == null)
                {
                    m_ReservationlessConferenceList = new ReservationlessConferences();
                }
                m_ReservationlessConferenceList.Clear();
                UserMeetMeConferencingGetConferenceListResponse response = (UserMeetMeConferencingGetConferenceListResponse)responseCommand;
                // A response with no table or no rows leaves the list empty and still pulses, so
                // the caller gets true and zero conferences.
                if (response == null || response.conferenceTable == null || response.conferenceTable.row == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferencingGetListResponse", "Received no data in response", "", LogType.log_information);
                    System.Threading.Monitor.Pulse(m_SyncObject);
                    return;
                }
                m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferencingGetListResponse", "Number of conferneces received: ", response.conferenceTable.row.Length.ToString(), LogType.log_information);
                foreach (OCITableRow theRow in response.conferenceTable.row)
                {
                    // Each row gets a fresh appointment, filled only from the columns named below;
                    // other columns are ignored.
                    MeetMeAppointment MMAppt = new MeetMeAppointment();
                    // Cells are matched to headings by position: i moves in step with colHeading,
                    // so heading i names theRow.col[i].
                    int i = 0;
                    bool bShowConference = true;
                    foreach (string theCol in response.conferenceTable.colHeading)
                    {
                        // Bridge Id is tested in its own if rather than in the else-if chain; the
                        // names differ, so each heading still matches at most one branch.
                        if (theCol.CompareTo("Bridge Id") == 0)
                        {

                            MMAppt.m_BridgeDetails.m_BridgeId = theRow.col[i];
                        }
                        if (theCol.CompareTo("Conference Id") == 0)
                        {
                            MMAppt.m_CommonConferenceDetails.m_ConferenceId = theRow.col[i];
                        }
                        else if (theCol.CompareTo("Title") == 0)
                        {
                            MMAppt.m_CommonConferenceDetails.m_ConferenceTitle = theRow.col[i];
                        }
                        else if (theCol.CompareTo("Bridge Name") == 0)
                        {
                            MMAppt.m_BridgeDetails.m_BridgeName = theRow.col[i];
                        }
                        else if (theCol.CompareTo("Status") == 0)
                        {
                            // Status must be exactly "Active" and Type exactly "Reservationless";
                            // any other value, or a null cell, drops the row and breaks out of the
                            // column loop early. A table lacking these columns keeps every row.
                            if (theRow.col[i] == null || theRow.col[i].CompareTo("Active") != 0)
                            {
                                bShowConference = false;
                                break;
                            }

                            // The status text is converted by CommonConferenceDetails.GetStatus
                            // and stored with the appointment.
                            MMAppt.m_CommonConferenceDetails.m_Status = CommonConferenceDetails.GetStatus(theRow.col[i]);
                        }
                        else if (theCol.CompareTo("Type") == 0)
                        {
                            if (theRow.col[i] == null || theRow.col[i].CompareTo("Reservationless") != 0)
                            {
                                bShowConference = false;
                                break;
                            }
                            MMAppt.m_CommonConferenceDetails.m_Type = theRow.col[i];
                        }
                        i += 1;
                    }
                    // Only add the conference if it is an active reservationless conference; the loop
                    // above clears bShowConference for any other.
                    if (bShowConference)
                    {
                        m_ReservationlessConferenceList.Add(MMAppt);
                    }
                }

                m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferencingGetListResponse", "Number of active reservationless conferneces: ", m_ReservationlessConferenceList.GetCount().ToString(), LogType.log_information);
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end lock
        }
       
        private void OnMeetMeConferenceGetResponse19(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }

                m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse19", "Get conference", "", LogType.log_debug);
                // Without a target appointment it returns without pulsing, and the waiting request
                // then ends by its 5 s timeout.
                if (m_ReservationlessConferenceResponse == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse19", "Get conference error", "m_ReservationlessConferenceResponse was null", LogType.log_error);
                    return;
                }
                UserMeetMeConferencingGetConferenceResponse19 response = (UserMeetMeConferencingGetConferenceResponse19)responseCommand;
                if (response == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse19", "Unable to cast response to UserMeetMeConferencingGetConferenceResponse", "", LogType.log_error);
                    return;
                }
                // Writes into the appointment the get-conference request parked before sending,
                // that is, the caller's own object.
                m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_ModeratorPin = response.moderatorPin;
                if (response.accountCode == null)
                {
                    m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_AccountCode = "";
                }
                else
                {
                    m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_AccountCode = response.accountCode;
                }

                m_ReservationlessConferenceResponse.m_OtherConferenceDetails.m_SecurityPinRequired = response.requireSecurityPin;

                // The security pin is emptied when not required, so an appointment that held a pin
                // from earlier does not keep it.
                if (response.requireSecurityPin == false)
                {
                    m_ReservationlessConferenceResponse.m_OtherConferenceDetails.m_SecurityPin = "";
                }
                else
                {
                    m_ReservationlessConferenceResponse.m_OtherConferenceDetails.m_SecurityPin = response.securityPin;
                }


                // Sets the account code again by the same rule as above: null becomes "" and
                // anything else is kept.
                m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_AccountCode = response.accountCode ?? "";

                // Used for improved diagnostics When there is a situation where we are not getting the server assigned moderator
                // pin from the server
                m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_ConferenceTitle = response.title;
                // The log records only whether a moderator pin came back, "none" or "received",
                // never the pin itself.
                m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse", "Confernece Title: " + response.title, "Moderator Pin: " + (String.IsNullOrEmpty(response.moderatorPin) ? "none" : "received"), LogType.log_debug);
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end lock
        }

        private void OnMeetMeConferenceGetResponse20(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                // Same field updates as the version 19 handler, for the version 20 response; its
                // log entries carry the 19 handler's name.
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }

                m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse19", "Get conference", "", LogType.log_debug);
                if (m_ReservationlessConferenceResponse == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse19", "Get conference error", "m_ReservationlessConferenceResponse was null", LogType.log_error);
                    return;
                }
                UserMeetMeConferencingGetConferenceResponse20 response = (UserMeetMeConferencingGetConferenceResponse20)responseCommand;
                if (response == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse19", "Unable to cast response to UserMeetMeConferencingGetConferenceResponse", "", LogType.log_error);
                    return;
                }
                m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_ModeratorPin = response.moderatorPin;
                if (response.accountCode == null)
                {
                    m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_AccountCode = "";
                }
                else
                {
                    m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_AccountCode = response.accountCode;
                }

                m_ReservationlessConferenceResponse.m_OtherConferenceDetails.m_SecurityPinRequired = response.requireSecurityPin;

                if (response.requireSecurityPin == false)
                {
                    m_ReservationlessConferenceResponse.m_OtherConferenceDetails.m_SecurityPin = "";
                }
                else
                {
                    m_ReservationlessConferenceResponse.m_OtherConferenceDetails.m_SecurityPin = response.securityPin;
                }


                m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_AccountCode = response.accountCode ?? "";

                // Used for improved diagnostics When there is a situation where we are not getting the server assigned moderator
                // pin from the server
                m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_ConferenceTitle = response.title;
                m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse", "Confernece Title: " + response.title, "Moderator Pin: " + (String.IsNullOrEmpty(response.moderatorPin) ? "none" : "received"), LogType.log_debug);
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end lock
        }

        private void OnMeetMeConferenceGetResponse(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }

                m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse", "Get conference", "", LogType.log_debug);
                if (m_ReservationlessConferenceResponse == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse", "Get conference error", "m_ReservationlessConferenceResponse was null", LogType.log_error);
                    return;
                }
                UserMeetMeConferencingGetConferenceResponse response = (UserMeetMeConferencingGetConferenceResponse)responseCommand;
                if (response == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse", "Unable to cast response to UserMeetMeConferencingGetConferenceResponse", "", LogType.log_error);
                    return;
                }
                m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_ModeratorPin = response.moderatorPin;
                if (response.accountCode == null)
                {
                    m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_AccountCode = "";
                }
                else
                {
                    m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_AccountCode = response.accountCode;
                }
                // The pre-19 response carries no pin length, so -1 is stored in its place; the
                // version 19 bridge handler writes the real length.
                m_ReservationlessConferenceResponse.m_BridgeDetails.m_SecurityPinLength = -1;
                m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_AccountCode = response.accountCode ?? "";

                // Used for improved diagnostics When there is a situation where we are not getting the server assigned moderator
                // pin from the server
                m_ReservationlessConferenceResponse.m_CommonConferenceDetails.m_ConferenceTitle = response.title;
                m_Logger.LogEventMT("OCICommandHandler::OnMeetMeConferenceGetResponse", "Confernece Title: " + response.title, "Moderator Pin: " + (String.IsNullOrEmpty(response.moderatorPin) ? "none" : "received"), LogType.log_debug);
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end lock
        }

        // This is called when the GroupMeetMeConferencingGetInstanceResponse19 is received.
        // The serviceinstanceid is not provided in the bridge list response but it is the same for all of the bridges. Hence
        // we save the values from GetBridgeList request and then populate the entire
        // instance profile using the serviceinstanceid that we get from GetInstanceRequest
        // request.
        private void OnGroupMeetMeConferencingGetInstanceResponse19(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }

                m_Logger.LogEventMT("OCICommandHandler::OnGroupMeetMeConferencingGetInstanceResponse19", "Received GroupMeetMeConferencingGetInstanceResponse19", "", LogType.log_debug);
                GroupMeetMeConferencingGetInstanceResponse19 response = (GroupMeetMeConferencingGetInstanceResponse19)responseCommand;
                if (response == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnGroupMeetMeConferencingGetInstanceResponse19", "unable to cast to GroupMeetMeConferencingGetInstanceResponse19", "", LogType.log_information);
                    return;
                }

                // Make sure that we populate the values with defaults first
                m_ReservationlessConferenceResponse.m_BridgeDetails.m_BridgePhone = "";
                m_ReservationlessConferenceResponse.m_BridgeDetails.m_CountryCode = "";
                m_ReservationlessConferenceResponse.m_BridgeDetails.m_NationalPrefix = "";
                // The three fields set to "" above are overwritten only by non-null profile
                // values, so a bridge lacking them does not keep values from earlier in the same
                // appointment; the extension has no such reset and keeps its previous value when
                // the profile has none.
                if (response.serviceInstanceProfile != null)
                {
                    if (response.serviceInstanceProfile.phoneNumber != null)
                    {
                        m_ReservationlessConferenceResponse.m_BridgeDetails.m_BridgePhone = response.serviceInstanceProfile.phoneNumber;
                    }
                    if (response.serviceInstanceProfile.countryCode != null)
                    {
                        m_ReservationlessConferenceResponse.m_BridgeDetails.m_CountryCode = response.serviceInstanceProfile.countryCode;
                    }
                    if (response.serviceInstanceProfile.nationalPrefix != null)
                    {
                        m_ReservationlessConferenceResponse.m_BridgeDetails.m_NationalPrefix = response.serviceInstanceProfile.nationalPrefix;
                    }
                    if (response.serviceInstanceProfile.extension != null)
                    {
                        m_ReservationlessConferenceResponse.m_BridgeDetails.m_BridgeExtension = response.serviceInstanceProfile.extension;
                    }

                }

                // allocatedPorts.Item is turned into text with ToString; with no allocatedPorts or
                // no item the port count reads "unlimited".
                if (response.allocatedPorts != null && response.allocatedPorts.Item != null)
                {
                    m_ReservationlessConferenceResponse.m_BridgeDetails.m_NumPorts = response.allocatedPorts.Item.ToString();
                }
                else
                {
                    m_ReservationlessConferenceResponse.m_BridgeDetails.m_NumPorts = "unlimited";
                }

                // The bridge's security pin length is copied as the server sent it.
                m_ReservationlessConferenceResponse.m_BridgeDetails.m_SecurityPinLength = response.securityPinLength;

                m_Logger.LogEventMT("OCICommandHandler::OnGroupMeetMeConferencingGetInstanceResponse19", "Bridge Phone: " + m_ReservationlessConferenceResponse.m_BridgeDetails.m_BridgePhone, "Num Ports: " + m_ReservationlessConferenceResponse.m_BridgeDetails.m_NumPorts, LogType.log_debug);
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end of lock
        }

        // This is called when the GroupMeetMeConferencingGetInstanceResponse17sp4 is received.
        // The serviceinstanceid is not provided in the bridge list response but it is the same for all of the bridges. Hence
        // we save the values from GetBridgeList request and then populate the entire
        // instance profile using the serviceinstanceid that we get from GetInstanceRequest
        // request.
        private void OnGroupMeetMeConferencingGetInstanceResponse17sp4(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }

                m_Logger.LogEventMT("OCICommandHandler::OnGroupMeetMeConferencingGetInstanceResponse17sp4", "Received GroupMeetMeConferencingGetInstanceResponse17sp4", "", LogType.log_debug);
                GroupMeetMeConferencingGetInstanceResponse17sp4 response = (GroupMeetMeConferencingGetInstanceResponse17sp4)responseCommand;
                if (response == null)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnGroupMeetMeConferencingGetInstanceResponse17sp4", "unable to cast to GroupMeetMeConferencingGetInstanceResponse17sp4", "", LogType.log_information);
                    return;
                }

                // Make sure that we populate the values with defaults first
                m_ReservationlessConferenceResponse.m_BridgeDetails.m_BridgePhone = "";
                m_ReservationlessConferenceResponse.m_BridgeDetails.m_CountryCode = "";
                m_ReservationlessConferenceResponse.m_BridgeDetails.m_NationalPrefix = "";
                // Same defaults and overwrite rules as the version 19 handler, without the
                // extension or the pin length.
                if (response.serviceInstanceProfile != null)
                {
                    if (response.serviceInstanceProfile.phoneNumber != null)
                    {
                        m_ReservationlessConferenceResponse.m_BridgeDetails.m_BridgePhone = response.serviceInstanceProfile.phoneNumber;
                    }
                    if (response.serviceInstanceProfile.countryCode != null)
                    {
                        m_ReservationlessConferenceResponse.m_BridgeDetails.m_CountryCode = response.serviceInstanceProfile.countryCode;
                    }
                    if (response.serviceInstanceProfile.nationalPrefix != null)
                    {
                        m_ReservationlessConferenceResponse.m_BridgeDetails.m_NationalPrefix = response.serviceInstanceProfile.nationalPrefix;
                    }
                  
                }

                if (response.allocatedPorts != null && response.allocatedPorts.Item != null)
                {
                    m_ReservationlessConferenceResponse.m_BridgeDetails.m_NumPorts = response.allocatedPorts.Item.ToString();
                }
                else
                {
                    m_ReservationlessConferenceResponse.m_BridgeDetails.m_NumPorts = "unlimited";
                }

                m_Logger.LogEventMT("OCICommandHandler::OnGroupMeetMeConferencingGetInstanceResponse17sp4", "Bridge Phone: " + m_ReservationlessConferenceResponse.m_BridgeDetails.m_BridgePhone, "Num Ports: " + m_ReservationlessConferenceResponse.m_BridgeDetails.m_NumPorts, LogType.log_debug);
                System.Threading.Monitor.Pulse(m_SyncObject);
            } // end of lock
         }


        // This is called when the UserMeetMeConferencingGetBridgeListResponse is called.
        // The serviceinstanceid is not provided in this response but it is the same for all of the bridges. Hence
        // we save the values from GetBridgeList request and then populate the entire
        // instance profile using the serviceinstanceid that we get from GetInstanceRequest
        // request.
        private void OnMeetMeGetBridgeListResponse(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }
                try
                {
                    // Cleared before the cast, so a failed parse also leaves no bridges from an
                    // earlier response.
                    m_BridgeList.Clear();
                    UserMeetMeConferencingGetBridgeListResponse response = (UserMeetMeConferencingGetBridgeListResponse)responseCommand;
                    // An empty table keeps the cleared list and pulses, so GetUserBridgeList
                    // returns true with no bridges.
                    if (response == null || response.conferenceBridgeTable == null || response.conferenceBridgeTable.row == null)
                    {
                        m_Logger.LogEventMT("OCICommandHandler::OnMeetMeGetBridgeListResponse", "Empty bridge list", "", LogType.log_information);
                        System.Threading.Monitor.Pulse(m_SyncObject);
                        return;
                    }

                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeGetBridgeListResponse", "Number of bridges received: " + response.conferenceBridgeTable.row.Length, "", LogType.log_information);
                    foreach (OCITableRow theRow in response.conferenceBridgeTable.row)
                    {
                        // Each row becomes a new BridgeDetails; columns not named below are
                        // ignored, and a row without one of them leaves that field at its default.
                        BridgeDetails bridge = new BridgeDetails();
                        int i = 0;
                        foreach (string theCol in response.conferenceBridgeTable.colHeading)
                        {
                            if (theCol.CompareTo("Bridge Id") == 0)
                            {
                                bridge.m_BridgeId = theRow.col[i];
                            }
                            else if (theCol.CompareTo("Is Active") == 0)
                            {
                                // Only the exact text "true" marks the bridge active; any other
                                // text, e.g. "True", gives false.
                                if (theRow.col[i].CompareTo("true") == 0)
                                {
                                    bridge.m_IsActive = true;
                                }
                                else
                                {
                                    bridge.m_IsActive = false;
                                }
                            }
                            else if (theCol.CompareTo("Name") == 0)
                            {
                                bridge.m_BridgeName = theRow.col[i];
                            }
                            else if (theCol.CompareTo("Phone Number") == 0)
                            {
                                bridge.m_BridgePhone = theRow.col[i];
                            }
                            else if (theCol.CompareTo("Extension") == 0)
                            {
                                bridge.m_BridgeExtension = theRow.col[i];
                                m_Logger.LogEventMT("OCICommandHandler::OnMeetMeGetBridgeListResponse", "bridge.m_BridgeExtension", bridge.m_BridgeExtension, LogType.log_information);
                            }
                            else if (theCol.CompareTo("Ports") == 0)
                            {
                                bridge.m_NumPorts = theRow.col[i];
                            }
                            i += 1;
                        }
                        m_BridgeList.Add(bridge);
                    }
                    // The Pulse is sent only after every row is parsed; an exception goes to the
                    // catch, which logs it without pulsing, so the request then waits out its 5 s
                    // timeout.
                    System.Threading.Monitor.Pulse(m_SyncObject);
                }
                catch (Exception ex)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeGetBridgeListResponse", "Exception", ex.Message, LogType.log_error);
                }
            } // end of lock
        }
        
             
        // Called when the UserMeetMeConferencingAddConferenceResponse19 is received. This will populate
        // the server assigned moderator pin 
        private void OnMeetMeAddConferenceResponse19(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }
                try
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeAddConferenceResponse", "Meet me conference added successfully", "", LogType.log_debug);
                    UserMeetMeConferencingAddConferenceResponse19 response = (UserMeetMeConferencingAddConferenceResponse19)responseCommand;
                    // Writes the server-assigned moderator pin and conference id into the
                    // appointment the add method parked in m_OneTimeConfHolder, which the caller
                    // holds by ref.
                    m_OneTimeConfHolder.m_CommonConferenceDetails.m_ModeratorPin = response.moderatorPin;
                    m_OneTimeConfHolder.m_CommonConferenceDetails.m_ConferenceId = response.conferenceId;
                    // A non-empty security pin in the response turns the requirement on and stores
                    // the pin; a missing or empty one turns it off and empties the pin, whatever
                    // the appointment held before.
                    if (response.securityPin != null && response.securityPin.Length > 0)
                    {
                        m_OneTimeConfHolder.m_OtherConferenceDetails.m_SecurityPin = response.securityPin;
                        m_OneTimeConfHolder.m_OtherConferenceDetails.m_SecurityPinRequired = true;
                    }
                    else
                    {
                        m_OneTimeConfHolder.m_OtherConferenceDetails.m_SecurityPinRequired = false;
                        m_OneTimeConfHolder.m_OtherConferenceDetails.m_SecurityPin = "";
                    }

                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeAddConferenceResponse", "ConferenceId" + m_OneTimeConfHolder.m_CommonConferenceDetails.m_ConferenceId, "Moderator PIN: " + (String.IsNullOrEmpty(m_OneTimeConfHolder.m_CommonConferenceDetails.m_ModeratorPin) ? "none" : "received"), LogType.log_debug);
                    System.Threading.Monitor.Pulse(m_SyncObject);
                }
                catch (Exception ex)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeAddConferenceResponse", "Exception", ex.Message, LogType.log_error);
                }
            } // end of lock
        }
        
        // Called when the UserMeetMeConferencingAddConferenceResponse is received. This will populate
        // the server assigned moderator pin 
        private void OnMeetMeAddConferenceResponse(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }
                try
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeAddConferenceResponse", "Meet me conference added successfully", "", LogType.log_debug);
                    UserMeetMeConferencingAddConferenceResponse response = (UserMeetMeConferencingAddConferenceResponse)responseCommand;
                    // Same as the 19 handler minus the security pin handling; the appointment's
                    // pin fields are left as they were.
                    m_OneTimeConfHolder.m_CommonConferenceDetails.m_ModeratorPin = response.moderatorPin;
                    m_OneTimeConfHolder.m_CommonConferenceDetails.m_ConferenceId = response.conferenceId;

                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeAddConferenceResponse", "ConferenceId" + m_OneTimeConfHolder.m_CommonConferenceDetails.m_ConferenceId, "Moderator PIN: " + (String.IsNullOrEmpty(m_OneTimeConfHolder.m_CommonConferenceDetails.m_ModeratorPin) ? "none" : "received"), LogType.log_debug);
                    System.Threading.Monitor.Pulse(m_SyncObject);
                }
                catch (Exception ex)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnMeetMeAddConferenceResponse", "Exception", ex.Message, LogType.log_error);
                }
            } // end of lock
        }

        // This will be called when SystemSoftwareVersionGetResponse is received at log time.
        // The response is used to determine the application server version.
        private void OnSystemSoftwareVersionGetResponse(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }
                // If we already got it then don't get the version again
                if (m_OCIMajorVersion != null && m_OCIMajorVersion.Length > 0)
                {
                    return;
                }

                try
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnSystemSoftwareVersionGetResponse", "Get System Version", "", LogType.log_debug);
                    SystemSoftwareVersionGetResponse response = (SystemSoftwareVersionGetResponse)responseCommand;
                    String strFullVer = response.version;
                    m_OCIMajorVersion = "";
                    int nNumDigits = 0;
                    // Counts the leading numeric characters: "21.sp1_1.551" stops at the dot and
                    // keeps "21". A version that starts with a letter keeps "", which
                    // GetOCIMajorVersionInt turns into 0.
                    for (nNumDigits = 0; nNumDigits < strFullVer.Length; nNumDigits++)
                    {
                        if (!Char.IsNumber(strFullVer, nNumDigits))
                        {
                            break;
                        }
                    }

                    // Substring keeps the characters before the first non-numeric one; a version
                    // made only of digits is kept whole.
                    m_OCIMajorVersion = strFullVer.Substring(0, nNumDigits);

                    m_Logger.LogEventMT("OCICommandHandler::OnSystemSoftwareVersionGetResponse", "Application server version", m_OCIMajorVersion, LogType.log_information);
                    System.Threading.Monitor.Pulse(m_SyncObject);
                }
                catch (Exception ex)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnSystemSoftwareVersionGetResponse", "Exception", ex.Message, LogType.log_error);
                }
            } // end of lock
        }

        // This will be called when the SystemDomainGetListResponse is received at log time.
        // The response is used to determine the domain of the system
        private void OnSystemDomainListResponse(OCICommand responseCommand)
        {
            lock (m_SyncObject)
            {
                responseReceived = false;
                if (responseCommand.ToString() != "")
                {
                    responseReceived = true;
                }
                // If we already got it then don't get the system domain again
                if (m_SystemDomain != null && m_SystemDomain.Length > 0)
                {
                    return;
                }

                try
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnSystemDomainListResponse", "Received System Domain", "", LogType.log_debug);
                    SystemDomainGetListResponse response = (SystemDomainGetListResponse)responseCommand;
                    // systemDefaultDomain is what Login hands back to its caller as SystemDomain.
                    m_SystemDomain = response.systemDefaultDomain;
                    m_Logger.LogEventMT("OCICommandHandler::OnSystemDomainListResponse", "System Domain", m_SystemDomain, LogType.log_information);
                    System.Threading.Monitor.Pulse(m_SyncObject);
                }
                catch (Exception ex)
                {
                    m_Logger.LogEventMT("OCICommandHandler::OnSystemDomainListResponse", "Exception", ex.Message, LogType.log_error);
                }
            } // end of lock
        }

        #endregion //private functions

        // Class containing user details after successful login
        private class UserDetails
        {
            /// <summary>
            /// Filled field by field from the login response in OnLoginResponse14sp4; only
            /// userDomainField is read elsewhere in this class.
            /// </summary>
            public LoginType loginTypeField;

            public string localeField;

            public string encodingField;

            public string groupIdField;

            public string serviceProviderIdField;

            public bool isEnterpriseField;

            /// <summary>
            /// The day count is paired with its Specified flag, both copied from the response, and
            /// the flag tells whether the count was present.
            /// </summary>
            public int passwordExpiresDaysField;

            public bool passwordExpiresDaysFieldSpecified;

            public string userDomainField;
        }
    }
}
