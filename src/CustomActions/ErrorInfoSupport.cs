/*
 * Gives setup tasks a shared error state, plus logging and GUI messages built on the GenericTask
 * event methods. A task sets ApplicationIdCode and records a failure through one of the
 * SetErrorInfo overloads. Later it reads LastErrorCodeString or LastErrorCodePrefixString, which
 * turn the stored code back into a fixed message and append the extra info and the exception text.
 * The stored code, the info string and the last exception are shared fields that each SetErrorInfo
 * call overwrites together. Log appends timestamped lines to a daily file beside the assembly, and
 * FireLogWindowTraceEvent sends one message both to the GUI and to that file.
 */
using System;
using System.IO;
using System.Reflection;

namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    /// <summary>
    /// Derives from GenericTask so the trace and progress helpers below can raise NotifyGuiEvent
    /// through its FireNotifyGuiEvent overloads.
    /// </summary>
    public class ErrorInfoSupport : GenericTask
    {
        #region Livello di errore 

        /// <summary>
        /// Codes are relative values from 0 to 59 and are stored with the application base added
        /// (see LastErrorCode). A new code needs a case in GetLastErrorCodeString, or it is
        /// reported as unknown. It may also get a case in GetCompleteMessage, or its info is
        /// appended with no label.
        /// </summary>
        public const int NO_ERROR = 0;
        public const int ERROR_DB_VERSION_NOT_SUPPORTED = 1;
        public const int ERROR_DB_NOT_FOUND = 2;
        public const int ERROR_DB_SELECT_OR_UPDATE_EXCEPTION = 3;
        public const int ERROR_DB_OPEN = 4;
        public const int ERROR_CREATE_DSN_TO_DB = 5;
        public const int ERROR_CREATE_IIS_APP_POOL = 6;
        public const int ERROR_REMOVE_IIS_APP_POOL = 7;
        public const int ERROR_CREATE_IIS_WEB_SITE = 8;
        public const int ERROR_REMOVE_IIS_WEB_SITE = 9;
        public const int ERROR_CREATE_IIS_WEB_APP = 10;
        public const int ERROR_REMOVE_IIS_WEB_APP = 11;
        public const int ERROR_CHANGE_IIS_DEF_SITE_PORT = 12;
        public const int ERROR_CHANGE_IIS_DEF_BIND_NOT_FOUND = 13;
        public const int ERROR_RETURN_IIS_DEF_BIND_NOT_FOUND = 14;
        public const int ERROR_CHANGE_IP_FOR_MACHINE_IN_FILE = 15;
        public const int ERROR_REPLACE_IN_FILE = 16;
        public const int ERROR_MAP_NETWORK_DRIVE = 17;
        public const int ERROR_UNMAP_NETWORK_DRIVE = 18;
        public const int ERROR_REGISTER_SERVICE = 19;
        public const int ERROR_UNREGISTER_SERVICE = 20;
        public const int ERROR_DELETE_FILE_AND_DIR = 21;
        public const int ERROR_COPY_DIR = 22;
        public const int ERROR_BACKUP_FILE = 23;
        public const int ERROR_MOVE_FILE_TYPE = 24;
        public const int ERROR_UNZIP_FILE = 25;
        public const int ERROR_SET_NEW_PATH_ENVIRONMENT = 26;

        public const int ERROR_CHECK_USER_ACCOUNT = 27;
        public const int ERROR_CREATE_USER_ACCOUNT = 28;
        public const int ERROR_ADD_USER_ACCESS_RULES = 29;

        public const int ERROR_READ_SETUP_SAVED_STATE = 30;
        public const int ERROR_READ_SETUP_SAVED_STATE_SINGLE = 31;
        public const int ERROR_READ_SETUP_PARAMS_FROM_REGISTRY = 32;
        public const int ERROR_READ_SETUP_PARAMS_FROM_SYSDIR = 33;
        public const int ERROR_SAVE_SETUP_STATE = 34;
        public const int ERROR_GET_PARAMS_FROM_SETUP_CONTEXT = 35;
        public const int ERROR_WRITE_PARAMS_INTO_REGISTRY = 36;
        /// <summary>
        /// This code has an unlabelled case in GetCompleteMessage but no case in
        /// GetLastErrorCodeString, so the default branch reports it as an unknown error code
        /// showing the stored value.
        /// </summary>
        public const int ERROR_RESET_PARAMS_INTO_REGISTRY = 37;

        public const int ERROR_DELETE_SHARE_FOLDER = 38;
        public const int ERROR_CREATE_SHARE_FOLDER = 39;
        public const int ERROR_GET_SECURITY_DESCRIPTOR = 40;
        public const int ERROR_READ_INI_FLOAT_VALUE = 41;
        public const int ERROR_WRITE_CONFIG_FILE = 42;
        public const int ERROR_READ_CONFIG_FILE = 43;
        public const int ERROR_READ_BACKUPDIR_FROM_REGISTRY = 44;
        public const int ERROR_WRITE_BACKUPDIR_INTO_REGISTRY = 45;

        public const int ERROR_READ_FILE_HOSTS = 46;
        public const int ERROR_WRITE_FILE_HOSTS = 47;
        public const int ERROR_WRITE_FILE_SERVICES = 48;

        public const int ERROR_CHECKING_IP_ADDRESS = 49;
        public const int ERROR_CHECKING_HOSTNAME = 50;
        public const int ERROR_CHECKING_REMOTE_SERVER_REF = 51;
        public const int ERROR_SERVER_REPLY_WITH_ANOTHER_IP = 52;

        public const int ERROR_GETTING_DB_CONN_STRING = 53;
        public const int ERROR_SET_NEW_PATH_LIST_ENVIRONMENT = 54;

        public const int ERROR_WRITE_LAST_UPDATE_INTO_REGISTRY = 55;

        /// <summary>
        /// Neither of these two codes has a case in either switch, so GetLastErrorCodeString
        /// reports them as unknown. For example, application id 2 and code 56 give "unknown error
        /// code: 2056".
        /// </summary>
        public const int ERROR_START_WIN_SERVICES = 56;
        public const int ERROR_STOP_WIN_SERVICES = 57;
        public const int ERROR_START_IIS_APP_POOL = 58;
        public const int ERROR_STOP_IIS_APP_POOL = 59;


        #endregion

        /// <summary>
        /// Log file name with no folder and no date. It is not assigned in this class, and Log
        /// writes only while it is not string.Empty.
        /// </summary>
        protected string _strFileLog;
        public string FileLog
        {
            get { return _strFileLog; }
        }

        #region Gestione errori 

        /// <summary>
        /// Application id that splits error codes into ranges of 1000 per application.
        /// </summary>
        private int _iApplicationIdCode;
        protected int ApplicationIdCode
        {
            get { return _iApplicationIdCode; }
            // Setting the id also recomputes BASE, so id 3 gives BASE 3000. Set the id before
            // calling SetErrorInfo, because codes already stored keep the base they were stored
            // with.
            set { _iApplicationIdCode = value; BASE = _iApplicationIdCode * 1000; }
        }

        private int _iLastErrorCode;
        public int LastErrorCode 
        {
            get { return _iLastErrorCode; }
            // Writes take a relative code and add BASE, while reads return the absolute value.
            // With id 3, assigning 4 stores 3004 and a later read returns 3004, so reading and
            // writing the value back adds BASE a second time.
            set { _iLastErrorCode = BASE + value; }
        }

        public string LastErrorCodeString
        {
            // Built fresh from the current code, info and exception on every read; nothing is
            // cached.
            get { return GetLastErrorCodeString(); }
        }

        public string LastErrorCodePrefixString
        {
            // The same message with the "###ERROR: " prefix that FireLogWindowTraceEvent also puts
            // on error lines.
            get { return GetLastErrorCodeStringPrefix(); }
        }

        /// <summary>
        /// Exception of the last recorded error, or null when the error was recorded without one.
        /// GetCompleteMessage appends its Message.
        /// </summary>
        private Exception _lastException;
        protected Exception LastException
        {
            get { return _lastException; }
            set { _lastException = value; }
        }
        /// <summary>
        /// Extra detail for the last error, such as a name, path or key. GetCompleteMessage puts a
        /// label in front of it, chosen by the error code.
        /// </summary>
        private string _strInfoEx;
        /// <summary>
        /// Offset added to relative codes. It starts at 0 and changes only through the
        /// ApplicationIdCode setter, which makes it id * 1000.
        /// </summary>
        private int BASE;

        public ErrorInfoSupport()
        {
            // Stores the raw value 0 rather than BASE + 0. An untouched task therefore decodes as
            // "no errors" while ApplicationIdCode is 0.
            _iLastErrorCode = NO_ERROR;
        }

        /// <summary>
        /// Core overload; the other three forward here. Every call replaces the code, exception and
        /// info together, so SetErrorInfo(ERROR_DB_OPEN) also clears the info to string.Empty and
        /// the exception to null.
        /// </summary>
        protected void SetErrorInfo(int iError, Exception ex, string strInfoEx)
        {
            // Goes through the property setter so that BASE is added.
            LastErrorCode = iError;
            _lastException = ex;
            _strInfoEx = strInfoEx;
        }

        protected void SetErrorInfo(int iError, Exception ex)
        {
            SetErrorInfo(iError, ex, string.Empty);
        }

        protected void SetErrorInfo(int iError, string strInfoEx)
        {
            // A null strInfoEx is not treated as empty, because GetCompleteMessage compares with
            // string.Empty. ERROR_DB_OPEN with null info therefore reads "Open database failed -
            // DB Name: ".
            SetErrorInfo(iError, null, strInfoEx);
        }

        /// <summary>
        /// Empty info and a null exception make GetCompleteMessage return the fixed text alone.
        /// </summary>
        protected void SetErrorInfo(int iError)
        {
            SetErrorInfo(iError, string.Empty);
        }

        /// <summary>
        /// Turns the stored code back into its relative value and picks a fixed English message.
        /// Every listed code except NO_ERROR goes through GetCompleteMessage to get its details
        /// appended.
        /// </summary>
        protected string GetLastErrorCodeString()
        {
            string strError = string.Empty;

            // Subtracts the current ApplicationIdCode * 1000, not the base in force when the code
            // was stored. For example, id 3 and stored value 3004 give 4, which is ERROR_DB_OPEN.
            switch (_iLastErrorCode - _iApplicationIdCode * 1000)
            {
                case NO_ERROR:
                    // No details are added here, even if info or an exception was recorded
                    // together with NO_ERROR.
                    strError = "no errors";
                    break;
                case ERROR_DB_VERSION_NOT_SUPPORTED:
                    strError = GetCompleteMessage("Database Version not supported");
                    break;
                case ERROR_DB_NOT_FOUND:
                    strError = GetCompleteMessage("DB isn't accessible");
                    break;
                case ERROR_DB_SELECT_OR_UPDATE_EXCEPTION:
                    strError = GetCompleteMessage("Command on database failed");
                    break;
                case ERROR_DB_OPEN:
                    strError = GetCompleteMessage("Open database failed");
                    break;
                case ERROR_CREATE_DSN_TO_DB:
                    strError = GetCompleteMessage("Create DSN failed - connection test failed");
                    break;
                case ERROR_CREATE_IIS_APP_POOL:
                    strError = GetCompleteMessage("Create IIS Application Pool failed");
                    break;
                case ERROR_REMOVE_IIS_APP_POOL:
                    strError = GetCompleteMessage("Remove IIS Application Pool failed");
                    break;
                case ERROR_START_IIS_APP_POOL:
                    strError = GetCompleteMessage("Start IIS Application Pool failed");
                    break;
                case ERROR_STOP_IIS_APP_POOL:
                    strError = GetCompleteMessage("Stop IIS Application Pool failed");
                    break;
                case ERROR_CREATE_IIS_WEB_SITE:
                    strError = GetCompleteMessage("Create Web Site failed");
                    break;
                case ERROR_REMOVE_IIS_WEB_SITE:
                    strError = GetCompleteMessage("Remove Web Site failed");
                    break;
                case ERROR_CREATE_IIS_WEB_APP:
                    strError = GetCompleteMessage("Create Web Application failed");
                    break;
                case ERROR_REMOVE_IIS_WEB_APP:
                    strError = GetCompleteMessage("Remove Web Application failed");
                    break;
                case ERROR_CHANGE_IIS_DEF_SITE_PORT:
                    strError = GetCompleteMessage("Change IIS default site binding port failed");
                    break;
                case ERROR_CHANGE_IIS_DEF_BIND_NOT_FOUND:
                    strError = GetCompleteMessage("Change IIS default site binding port failed - http binding '*:80:' not found");
                    break;
                case ERROR_RETURN_IIS_DEF_BIND_NOT_FOUND:
                    strError = GetCompleteMessage("Return to IIS default site binding port failed - http binding '*:81:' not found");
                    break;
                case ERROR_CHANGE_IP_FOR_MACHINE_IN_FILE:
                    strError = GetCompleteMessage("Configuring Machine IP in file failed");
                    break;
                case ERROR_REPLACE_IN_FILE:
                    strError = GetCompleteMessage("Replace string in file failed");
                    break;
                case ERROR_MAP_NETWORK_DRIVE:
                    strError = GetCompleteMessage("Map network drive failed");
                    break;
                case ERROR_UNMAP_NETWORK_DRIVE:
                    strError = GetCompleteMessage("UnMap network drive failed");
                    break;
                case ERROR_REGISTER_SERVICE:
                    strError = GetCompleteMessage("Register windows service failed");
                    break;
                case ERROR_UNREGISTER_SERVICE:
                    strError = GetCompleteMessage("Unregister windows service failed");
                    break;
                case ERROR_DELETE_FILE_AND_DIR:
                    strError = GetCompleteMessage("Delete files and directories failed");
                    break;
                case ERROR_COPY_DIR:
                    strError = GetCompleteMessage("Copy directory failed");
                    break;
                case ERROR_BACKUP_FILE:
                    strError = GetCompleteMessage("Copy file failed");
                    break;
                case ERROR_MOVE_FILE_TYPE:
                    strError = GetCompleteMessage("Move file type failed");
                    break;
                case ERROR_UNZIP_FILE:
                    strError = GetCompleteMessage("Unzip file failed");
                    break;
                case ERROR_SET_NEW_PATH_ENVIRONMENT:
                    strError = GetCompleteMessage("Create new PATH Environment failed");
                    break;
                case ERROR_SET_NEW_PATH_LIST_ENVIRONMENT:
                    strError = GetCompleteMessage("Create new PATH LIST Environment failed");
                    break;
                case ERROR_CHECK_USER_ACCOUNT:
                    strError = GetCompleteMessage("Check User account failed");
                    break;
                case ERROR_CREATE_USER_ACCOUNT:
                    strError = GetCompleteMessage("Create User account failed");
                    break;
                case ERROR_ADD_USER_ACCESS_RULES:
                    strError = GetCompleteMessage("Add access rules to user account failed");
                    break;
                case ERROR_READ_SETUP_SAVED_STATE:
                    strError = GetCompleteMessage("Read parameters from saved state failed");
                    break;
                case ERROR_READ_SETUP_SAVED_STATE_SINGLE:
                    strError = GetCompleteMessage("Read single parameter from saved state failed");
                    break;
                case ERROR_READ_SETUP_PARAMS_FROM_REGISTRY:
                    strError = GetCompleteMessage("Read parameters from registry failed");
                    break;
                case ERROR_READ_SETUP_PARAMS_FROM_SYSDIR:
                    strError = GetCompleteMessage("Read parameters from omnia system target directory failed");
                    break;
                case ERROR_SAVE_SETUP_STATE:
                    strError = GetCompleteMessage("Save parameters into setup state failed");
                    break;
                case ERROR_GET_PARAMS_FROM_SETUP_CONTEXT:
                    strError = GetCompleteMessage("Get parameters from context failed");
                    break;
                case ERROR_WRITE_PARAMS_INTO_REGISTRY:
                    strError = GetCompleteMessage("Write parameters into registry failed");
                    break;
                case ERROR_CREATE_SHARE_FOLDER:
                    strError = GetCompleteMessage("Create share folder failed");
                    break;
                case ERROR_DELETE_SHARE_FOLDER:
                    strError = GetCompleteMessage("Delete share folder failed");
                    break;
                case ERROR_READ_INI_FLOAT_VALUE:
                    strError = GetCompleteMessage("Read file .ini float value failed");
                    break;
                case ERROR_WRITE_CONFIG_FILE:
                    strError = GetCompleteMessage("Change key value in configuration file failed");
                    break;
                case ERROR_READ_CONFIG_FILE:
                    strError = GetCompleteMessage("Read key value in configuration file failed");
                    break;
                case ERROR_READ_BACKUPDIR_FROM_REGISTRY:
                    strError = GetCompleteMessage("Read backup dir from registry failed");
                    break;
                case ERROR_WRITE_BACKUPDIR_INTO_REGISTRY:
                    strError = GetCompleteMessage("Write backup dir to registry failed");
                    break;
                case ERROR_WRITE_LAST_UPDATE_INTO_REGISTRY:
                    strError = GetCompleteMessage("Write last update time to registry failed");
                    break;
                case ERROR_READ_FILE_HOSTS:
                    strError = GetCompleteMessage("Read hosts file failed");
                    break;
                case ERROR_WRITE_FILE_HOSTS:
                    strError = GetCompleteMessage("Write hosts file failed");
                    break;
                case ERROR_WRITE_FILE_SERVICES:
                    strError = GetCompleteMessage("Write services file failed");
                    break;
                case ERROR_CHECKING_IP_ADDRESS:
                    strError = GetCompleteMessage("Check Ip Address failed");
                    break;
                case ERROR_CHECKING_HOSTNAME:
                    strError = GetCompleteMessage("Check Hostname failed");
                    break;
                case ERROR_CHECKING_REMOTE_SERVER_REF:
                    strError = GetCompleteMessage("Check Server References (hostname and ip) failed");
                    break;
                case ERROR_SERVER_REPLY_WITH_ANOTHER_IP:
                    strError = GetCompleteMessage("Remote server responds with a different ip than expected");
                    break;
                case ERROR_GETTING_DB_CONN_STRING:
                    strError = GetCompleteMessage("Get DB Connection string failed");
                    break;

                default:
                    // Errore non previsto dalla classe
                    strError = string.Format("unknown error code: {0}", _iLastErrorCode);
                    break;
            }
            return strError;
        }

        /// <summary>
        /// Builds "&lt;fixed text&gt; - &lt;labelled info&gt; - Error Details: &lt;exception
        /// message&gt;" and leaves out the parts that are missing. It decodes the code again, the
        /// same way as its caller, to pick the label. The shape of the result then depends on the
        /// raw info string and the exception.
        /// </summary>
        private string GetCompleteMessage(string genMsg)
        {
            string strGenerateMessageWithDetails = string.Empty;
            int iLastErrorCode = _iLastErrorCode - _iApplicationIdCode * 1000;
            string strInfoEx = string.Empty;
            switch (iLastErrorCode)
            {
                // Not reached through GetLastErrorCodeString, which handles NO_ERROR itself and is
                // this method's only caller.
                case NO_ERROR:
                    break;
                case ERROR_DB_VERSION_NOT_SUPPORTED:
                    strInfoEx = string.Format("Version: {0}", _strInfoEx); 
                    break;
                case ERROR_DB_NOT_FOUND:
                    strInfoEx = string.Format("ConnectionString: {0}", _strInfoEx);
                    break;
                case ERROR_DB_SELECT_OR_UPDATE_EXCEPTION:
                    strInfoEx = string.Format("Cmd: {0}", _strInfoEx);
                    break;
                case ERROR_DB_OPEN:
                    strInfoEx = string.Format("DB Name: {0}", _strInfoEx);
                    break;
                case ERROR_CREATE_DSN_TO_DB:
                    strInfoEx = string.Format("DSN: {0}", _strInfoEx);
                    break;
                case ERROR_CREATE_IIS_APP_POOL:
                case ERROR_REMOVE_IIS_APP_POOL:
                case ERROR_START_IIS_APP_POOL:
                case ERROR_STOP_IIS_APP_POOL:
                    strInfoEx = string.Format("AppPool: {0}", _strInfoEx);
                    break;
                case ERROR_CREATE_IIS_WEB_SITE:
                case ERROR_REMOVE_IIS_WEB_SITE:
                    strInfoEx = string.Format("WebSite Name: {0}", _strInfoEx);
                    break;
                case ERROR_CREATE_IIS_WEB_APP:
                case ERROR_REMOVE_IIS_WEB_APP:
                    strInfoEx = string.Format("WebApplication: {0}", _strInfoEx);
                    break;
                case ERROR_CHANGE_IIS_DEF_SITE_PORT:
                case ERROR_CHANGE_IIS_DEF_BIND_NOT_FOUND:
                case ERROR_RETURN_IIS_DEF_BIND_NOT_FOUND:
                    strInfoEx = string.Format("New Port: {0}", _strInfoEx);
                    break;
                case ERROR_CHANGE_IP_FOR_MACHINE_IN_FILE:
                case ERROR_REPLACE_IN_FILE:
                case ERROR_DELETE_SHARE_FOLDER:
                case ERROR_CREATE_SHARE_FOLDER:
                case ERROR_MAP_NETWORK_DRIVE:
                case ERROR_UNMAP_NETWORK_DRIVE:
                case ERROR_MOVE_FILE_TYPE:
                case ERROR_READ_INI_FLOAT_VALUE:
                case ERROR_WRITE_CONFIG_FILE:
                case ERROR_READ_CONFIG_FILE:
                case ERROR_READ_BACKUPDIR_FROM_REGISTRY:
                case ERROR_WRITE_BACKUPDIR_INTO_REGISTRY:
                case ERROR_WRITE_PARAMS_INTO_REGISTRY:
                case ERROR_RESET_PARAMS_INTO_REGISTRY:
                case ERROR_CHECKING_REMOTE_SERVER_REF:
                case ERROR_SERVER_REPLY_WITH_ANOTHER_IP:
                case ERROR_GETTING_DB_CONN_STRING:
                case ERROR_WRITE_LAST_UPDATE_INTO_REGISTRY:
                    // These codes get the info text with no label.
                    strInfoEx = _strInfoEx;
                    break;
                case ERROR_REGISTER_SERVICE:
                    strInfoEx = string.Format("Service Name: {0}", _strInfoEx);
                    break;
                case ERROR_DELETE_FILE_AND_DIR:
                case ERROR_COPY_DIR:
                case ERROR_BACKUP_FILE:
                case ERROR_UNZIP_FILE:
                case ERROR_READ_FILE_HOSTS:
                case ERROR_WRITE_FILE_HOSTS:
                case ERROR_WRITE_FILE_SERVICES:
                    strInfoEx = string.Format("Path: {0}", _strInfoEx);
                    break;
                case ERROR_SET_NEW_PATH_ENVIRONMENT:
                    strInfoEx = string.Format("New Path: {0}", _strInfoEx);
                    break;
                case ERROR_SET_NEW_PATH_LIST_ENVIRONMENT:
                    strInfoEx = string.Format("New Path List: {0}", _strInfoEx);
                    break;
                case ERROR_CHECK_USER_ACCOUNT:
                case ERROR_CREATE_USER_ACCOUNT:
                case ERROR_ADD_USER_ACCESS_RULES:
                    strInfoEx = string.Format("Username: {0}", _strInfoEx);
                    break;
                case ERROR_READ_SETUP_SAVED_STATE_SINGLE:
                    strInfoEx = string.Format("Key: {0}", _strInfoEx);
                    break;
                case ERROR_GET_PARAMS_FROM_SETUP_CONTEXT:
                    strInfoEx = string.Format("Last Param Read: {0}", _strInfoEx);
                    break;
                case ERROR_CHECKING_IP_ADDRESS:
                    strInfoEx = string.Format("IP: {0}", _strInfoEx);
                    break;
                case ERROR_CHECKING_HOSTNAME:
                    strInfoEx = string.Format("Hostname: {0}", _strInfoEx);
                    break;
                default:
                    // Codes without their own case here, such as ERROR_UNREGISTER_SERVICE or
                    // ERROR_SAVE_SETUP_STATE, also get the info with no label.
                    strInfoEx = _strInfoEx;
                    break;
            }
            // The branch is chosen by the raw _strInfoEx, not the labelled text. For example,
            // ERROR_DB_OPEN with info "Sales" and exception message "timeout" gives "Open database
            // failed - DB Name: Sales - Error Details: timeout"; with no exception it gives "Open
            // database failed - DB Name: Sales".
            if (_strInfoEx != string.Empty && _lastException != null)
            {
                strGenerateMessageWithDetails = string.Format("{0} - {1} - Error Details: {2}", genMsg, strInfoEx, _lastException.Message);
            }
            else if (_strInfoEx != string.Empty)
            {
                strGenerateMessageWithDetails = string.Format("{0} - {1}", genMsg, strInfoEx);
            }
            else if (_lastException != null && _lastException.Message != null)
            {
                // With only an exception, its message follows the fixed text directly, without the
                // "Error Details:" tag.
                strGenerateMessageWithDetails = string.Format("{0} - {1}", genMsg, _lastException.Message);
            }
            else
            {
                // With neither info nor an exception message, only the fixed text is returned.
                strGenerateMessageWithDetails = genMsg;
            }
            return strGenerateMessageWithDetails;
        }

        /// <summary>
        /// Calls GetLastErrorCodeString again, so the prefixed text matches the error state at the
        /// time of the call.
        /// </summary>
        protected string GetLastErrorCodeStringPrefix()
        {
            // prefisso log x trasformarlo in errore se non gestito
            string strPrefix = "###ERROR: " + GetLastErrorCodeString();
            return strPrefix;
        }

        #endregion


        /// <summary>
        /// Appends one timestamped line per call and opens and closes the file each time. Any
        /// exception from building the path or writing is caught inside the method and does not
        /// reach the caller, so a failed line is lost without notice.
        /// </summary>
        public void Log(string strLog)
        {
            try
            {
                // Only an exact string.Empty turns logging off. A null name still goes on, and the
                // file name then reduces to the date prefix alone.
                if (_strFileLog != string.Empty)
                {
                    // in directory base dove risiede il tool e l'appconnlib...
                    string assemblyFile = Assembly.GetAssembly(this.GetType()).Location;
                    // The folder is that of the assembly that defines the runtime type, so a
                    // subclass in another assembly logs beside that assembly.
                    string lsCurFilePath = Path.GetDirectoryName(assemblyFile);
                    // The date prefix gives one file per day: a name of "setup.log" becomes
                    // "<yyyyMMdd>_setup.log".
                    string timePrefix = DateTime.Now.ToString("yyyyMMdd_");

                    // appende nel file di log degli aggiornamenti 
                    TextWriter tw = new StreamWriter(lsCurFilePath + "\\" + timePrefix + _strFileLog, true); // append=true

                    // salva nel file di log la stringa in input ed annota anche la data e l'ora
                    string datetimeFormatted = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff ");
                    // In this format "/" is the current culture's date separator, and the trailing
                    // space in the format separates the time from the message.
                    tw.WriteLine(datetimeFormatted + strLog);

                    // chiude il file di log
                    tw.Close();
                }
            }
            catch (Exception ex)
            {
                string strErr = ex.ToString();
            }
        }

        /// <summary>
        /// Sends one message to the GUI, under action and variable name "log_window_trace", and to
        /// the log file. Status strings are compared exactly. "Error" adds "###ERROR: " to the log
        /// line; given an exception, it also sends a second GUI event with the exception's Message
        /// and logs the full ex.ToString(). "Warning" adds "#WARNING: ", and any other status is
        /// logged unchanged. The exception is ignored unless the status is "Error".
        /// </summary>
        public void FireLogWindowTraceEvent(string strMsg, string strMsgStatus, Exception ex = null)
        {
            // Resolves to the four-string overload, so strMsgStatus becomes the element's
            // VariableStatus.
            FireNotifyGuiEvent("log_window_trace", "log_window_trace", strMsg, strMsgStatus);
            string strToLog = strMsg;
            if (strMsgStatus == "Error")
            {
                if (ex != null)
                {
                    FireNotifyGuiEvent("log_window_trace", "log_window_trace", ex.Message, strMsgStatus);
                }
                strToLog = "###ERROR: " + strMsg;
                if(ex != null)
                {
                    strToLog = strToLog +" - Error Details: "+ex.ToString();
                }
            }
            else if (strMsgStatus == "Warning")
            {
                strToLog = "#WARNING: "+ strMsg;
            }
            Log(strToLog);
        }

        /// <summary>
        /// Here iMax comes before iValue, but the call passes the counter first. So iMax 10 and
        /// iValue 3 give StatusCounter 3, StatusCounterMax 10 and "Step 3/10". strVariableName goes
        /// to VariableName and strActionNameInProgress to ActionName.
        /// </summary>
        public void FireProgressBarEvent(string strVariableName, string strActionNameInProgress, int iMax, int iValue)
        {
            FireNotifyGuiEvent(strVariableName, strActionNameInProgress, iValue, iMax);
        }
    }
}
