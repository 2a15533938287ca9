/*
 * Runs the install, update and uninstall custom actions for the adapter microservices on top of
 * SetupTools, using an OmniaSetupParameters object (OSP) loaded from the registry for directories,
 * server names and database names. The database helpers build a SQL Server connection string from
 * the server name, fall back to the server IP when that fails, then run a non-query or scalar
 * command. Install flows back up an adapter folder under a timestamped Installer directory, record
 * that directory in the registry, replace placeholder tokens in *settings.json files with real
 * values, register the Windows service, and then restore settings from the recorded backup through
 * a JSON compare. Uninstall backs up, unregisters the services and deletes the adapter folders, in
 * that order. The public DEFAULT_* fields are the tokens searched for during substitution, so
 * ReplaceDefaultServers changes what gets replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using System.Configuration.Install;
using Microsoft.Win32;
using Elvovia.Setup.ClassLibraries.CustomActions;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region Defaults Values 
        /// <summary>
        /// Default install roots. The backup and service paths append "Installer" or
        /// "Microservices" straight onto OSP.TargetDir, so a target directory is expected to end
        /// with a backslash, as these values do.
        /// </summary>
        public string DEFAULT_DBS_TARGET_DIR = "C:\\Omnia\\";
        public string DEFAULT_WEB_TARGET_DIR = "C:\\Omnia\\";
        public string DEFAULT_STG_TARGET_DIR = "D:\\";
        public string DEFAULT_WCM_TARGET_DIR = "C:\\Program Files (x86)\\BRARORO Elvovia\\";
        /// <summary>
        /// The fields from here down to the port tokens are placeholder texts that the
        /// *_SetFileJsonConfig methods search for in settings files and replace with OSP values.
        /// They are public and writable, and ReplaceDefaultServers and ResetDefaultServers change
        /// four of them, so the token searched for depends on the last call made.
        /// </summary>
        public string DEFAULT_DB_SERVER_IP = "OMN-DBS-IP";
        public string DEFAULT_DB_SERVER_NAME = "OMN-DBS-SRV";
        /// <summary>
        /// Instance token. When OSP has no instance name, the settings writers replace the combined
        /// "server IP token, escaped backslash, instance token" text with the IP alone, so the
        /// instance part is removed from the file.
        /// </summary>
        public string DEFAULT_DB_INSTANCE = "$SQLOMNIA$";
        public string DEFAULT_APP_SERVER_IP = "OMN-APP-IP";
        public string DEFAULT_APP_SERVER_NAME = "OMN-APP-SRV";
        public string DEFAULT_WEB_SERVER_IP = "OMN-WEB-IP";
        public string DEFAULT_WEB_SERVER_NAME = "OMN-WEB-SRV";
        public string DEFAULT_WEB_SERVER_PORT = "OMN-WEB-PORT";
        public string DEFAULT_OMN_SERVER_NAME = "OMN-DBS-NAME";
        public string DEFAULT_MST_SERVER_NAME = "MST-DBS-NAME";
        public string DEFAULT_NEO_SERVER_IP = "NEO-DBS-IP";
        public string DEFAULT_NEO_SERVER_PORT = "NEO-DBS-PORT";
        public string DEFAULT_NEO_SERVER_NAME = "NEO-DBS-NAME";
        public string DEFAULT_REDIS_IP = "OMN-RDS-IP";
        public string DEFAULT_OMNIASERVER_RESTIF_IP = "OMN-REST-IP";
        public string DEFAULT_BRK_SERVER_TYPE = "MSG-BRK-TYPE";
        public string DEFAULT_BRK_SERVER_IP = "MSG-BRK-IP";
        public string DEFAULT_SCATS_SERVER_IP = "SCATS-SRV-IP";
        public string DEFAULT_SCATS_SERVER_PORT = "SCATS-SRV-PORT";
        public string DEFAULT_PTV_SERVER_IP = "PTV-SRV-IP";
        public string DEFAULT_PTV_SERVER_PORT = "PTV-SRV-PORT";
        public string DEFAULT_GENETEC_SERVER_IP = "GNT-SRV-IP";
        public string DEFAULT_FLUX_SERVER_IP = "FLX-SRV-IP";
        public string DEFAULT_FLUX_SERVER_PORT = "FLX-SRV-PORT";
        public string DEFAULT_IVRID_RESTIF_IP = "IVR-REST-IP";
        public string DEFAULT_KST_SERVER_IP = "KST-SRV-IP";
        public string DEFAULT_KST_SERVER_PORT = "KST-SRV-PORT";
        /// <summary>
        /// Default database login name and password values kept with the other defaults; nothing in
        /// this class reads them.
        /// </summary>
        public string DEFAULT_USER_NAME_DB = "omniauser";
        public string DEFAULT_USER_PSWD_DB = "<DB_PASSWORD>";
        #endregion Defaults Values 

        #region Constructors
        /// <summary>
        /// The parameters object gets a reference back to this instance, and its GUI notifications
        /// are routed to HandleNotifyGuiEvent, so parameter-level messages reach the log trace
        /// window from construction onward. OSP is never null after this constructor.
        /// </summary>
        public OmniaSetupTools(string strSubkeyProductInfo,
                               string strSubkeyValueBackupDirProductInfo,
                               string strFileLog)
            : base(strSubkeyProductInfo,
                   strSubkeyValueBackupDirProductInfo,
                   strFileLog)
        {

            _osp = new OmniaSetupParameters(this);
            _osp.NotifyGuiEvent += new NotifyGuiEventHandler(this.HandleNotifyGuiEvent);
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Loads the setup parameters from the registry into OSP. The result is the ref flag that
        /// GetParametersFromRegistryEx sets; the value the call returns is kept only in a local.
        /// Call this before any method that reads OSP values.
        /// </summary>
        public bool Init()
        {
            bool bRet = true;

            bool bOspInit = this.OSP.GetParametersFromRegistryEx(ref bRet);

            return bRet;
        }
        /// <summary>
        /// Forwards a parameters notification to the log window as a value and status pair, with no
        /// third argument.
        /// </summary>
        private void HandleNotifyGuiEvent(object sender, NotifyGuiEventArgs e)
        {
            FireLogWindowTraceEvent(e.actionInfo.VariableValue,
                                    e.actionInfo.VariableStatus,
                                    null);
        }
        /// <summary>
        /// Returns the executing assembly version as "major.minor.build.revision". If reading it
        /// throws, the error is logged and an empty string is returned, so callers must accept an
        /// empty result.
        /// </summary>
        public string GetVersion()
        {
            string strVersion = String.Empty;

            try
            {
                strVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: get version info - Error Details: {0}", ex.ToString()));
            }
            return strVersion;
        }
        /// <summary>
        /// Swaps four placeholder tokens for caller-supplied text. Every later settings
        /// substitution then searches for these new values instead of the defaults until
        /// ResetDefaultServers is called.
        /// </summary>
        public void ReplaceDefaultServers(string strDBServerName,
                                          string strSqlServerInstanceName,
                                          string strAppServerName,
                                          string strWebServerName)
        {
            DEFAULT_DB_SERVER_NAME = strDBServerName;
            DEFAULT_DB_INSTANCE = strSqlServerInstanceName;
            DEFAULT_APP_SERVER_NAME = strAppServerName;
            DEFAULT_WEB_SERVER_NAME = strWebServerName;
        }
        /// <summary>
        /// Restores the four tokens changed by ReplaceDefaultServers to the same literals used in
        /// the field initializers.
        /// </summary>
        public void ResetDefaultServers()
        {
            DEFAULT_DB_SERVER_NAME = "OMN-DBS-SRV";
            DEFAULT_DB_INSTANCE = "$SQLOMNIA$";
            DEFAULT_APP_SERVER_NAME = "OMN-APP-SRV";
            DEFAULT_WEB_SERVER_NAME = "OMN-WEB-SRV";
        }
        /// <summary>
        /// Creates the DSN through the base method, taking the server name, server IP and instance
        /// name from OSP so callers supply only the DSN, database and credentials.
        /// </summary>
        public bool CreateDSN(string strDSN,
                              string strDB,
                              string strUser,
                              string strPassword,
                              bool bDbAlreadyPresent)
        {
            return base.CreateDSN(strDSN,
                                  strDB,
                                  this._osp.DBServerName,
                                  this._osp.DBServerIP,
                                  this._osp.SqlServerInstanceName,
                                  strUser,
                                  strPassword,
                                  bDbAlreadyPresent);
        }
        /// <summary>
        /// Builds the backup folder path for an operation from the start time of the operation, the
        /// product backup subkey value and the installation type. For a product update it yields
        /// OSP.TargetDir + "Installer\&lt;yyyyMMdd_HHmm&gt;_&lt;subkey
        /// value&gt;_BKP_PRODUCT_UPDATE". The path is only computed here; nothing is created on
        /// disk.
        /// </summary>
        public string GetBackupDir(InstallationType iInstallationType)
        {
            string strDir = String.Empty;
            // The time comes from _dtStartOperation rather than the current clock, so repeated
            // calls in one operation give the same folder name.
            string strTimeStamp = _dtStartOperation.ToString("yyyyMMdd_HHmm");
            string strBackupDir = string.Format("{0}_{1}_BKP_",
                               strTimeStamp,
                               _strSubkeyValueBackupDirProductInfo);

            // Any type other than the three listed, including NONE, gets the "UNKNOWN" suffix, so
            // a path is still returned.
            switch (iInstallationType)
            {
                case InstallationType.NEW_INSTALLATION:

                    strBackupDir += "NEW_INSTALLATION";
                    Log("************* Backup Before New Installation **************");
                    break;

                case InstallationType.PRODUCT_UPDATE:

                    strBackupDir += "PRODUCT_UPDATE";
                    Log("************* Backup Before Product Update *************");
                    break;

                case InstallationType.UNINSTALL:

                    strBackupDir += "UNINSTALL";
                    Log("************* Backup Before Uninstall *************");
                    break;

                default:

                    strBackupDir += "UNKNOWN";
                    Log("************* Backup Before UNKNOWN status (install or update ?) *************");
                    break;
            }
            // The format above always leaves at least "_BKP_" plus a suffix in strBackupDir, so
            // this branch is always taken and a non-empty path is returned.
            if (strBackupDir != String.Empty)
            {
                //e.g. C:\Omnia\Installer\20100125_1436_BKP_OmniaServerInstaller_NEW_INSTALLATION
                strDir = _osp.TargetDir + String.Format("Installer\\{0}", strBackupDir);
                Log(string.Format("Backup Directory: {0}", strBackupDir));
            }
            return strDir;
        }
        /// <summary>
        /// Builds a connection string addressed by server name. With DBServerName "dbhost" and
        /// instance "inst", Data Source becomes "dbhost\inst". Without an instance it is the bare
        /// server name. The ref outputs are cleared first, so when DBServerName is empty
        /// strDBInstance stays empty, and the caller reads that as "no server" whatever this method
        /// returns.
        /// </summary>
        private bool GetConnectionStringUsingServername(string strDBName,
                                                        string strUser,
                                                        string strPassword,
                                                        ref string strDBInstance,
                                                        ref string strDbConnectionString)
        {
            bool bRet = true;
            // The info text recorded on error masks the password with asterisks.
            string strInfo = String.Format("DB: {0} User: {1} Password: {2}", strDBName, strUser, "****");

            try
            {
                strDBInstance = String.Empty;
                strDbConnectionString = String.Empty;

                // An instance name with an empty server name still takes the else branch and gives
                // an empty Data Source.
                if (this.OSP.DBServerName != String.Empty &&
                    this.OSP.SqlServerInstanceName != String.Empty)
                {
                    strDBInstance = string.Format("{0}\\{1}",
                                                  this.OSP.DBServerName,
                                                  this.OSP.SqlServerInstanceName);
                }
                else
                {
                    strDBInstance = this.OSP.DBServerName;
                }
                strDbConnectionString = string.Format("Data Source = {0}; Initial Catalog = {1}; User Id = {2}; Password = {3}",
                    strDBInstance,
                    strDBName,
                    strUser,
                    strPassword);
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_GETTING_DB_CONN_STRING, ex, strInfo);
                Log(this.LastErrorCodePrefixString);
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Same construction as GetConnectionStringUsingServername, using OSP.DBServerIP as the
        /// host. It serves as the second attempt when a connection by name fails.
        /// </summary>
        private bool GetConnectionStringUsingServerIP(string strDBName,
                                                      string strUser,
                                                      string strPassword,
                                                      ref string strDBInstanceUsingIP,
                                                      ref string strDbConnectionStringUsingIP)
        {
            bool bRet = true;
            string strInfo = String.Format("DB: {0} User: {1} Password: {2}", strDBName, strUser, "****");

            try
            {
                strDBInstanceUsingIP = String.Empty;
                strDbConnectionStringUsingIP = String.Empty;

                if (this.OSP.DBServerIP != String.Empty &&
                    this.OSP.SqlServerInstanceName != String.Empty)
                {
                    strDBInstanceUsingIP = string.Format("{0}\\{1}",
                                                  this.OSP.DBServerIP,
                                                  this.OSP.SqlServerInstanceName);
                }
                else
                {
                    strDBInstanceUsingIP = this.OSP.DBServerIP;
                }
                strDbConnectionStringUsingIP = string.Format("Data Source = {0}; Initial Catalog = {1}; User Id = {2}; Password = {3}",
                    strDBInstanceUsingIP,
                    strDBName,
                    strUser,
                    strPassword);
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_GETTING_DB_CONN_STRING, ex, strInfo);
                Log(this.LastErrorCodePrefixString);
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Opens a connection for the given database, trying the server name first and then the
        /// server IP. Returns an open connection or null. The IP retry, its logging and the error
        /// recording all happen only when bErrorIfNotExecuted is true. With the flag false, a
        /// failed name-based attempt returns null with nothing recorded here.
        /// </summary>
        private SqlConnection GetConnectionOpenBuildConnectionString(string strDBName,
                                                                     string strUser,
                                                                     string strPassword,
                                                                     bool bErrorIfNotExecuted)
        {
            SqlConnection conn = null;
            string strDBInstance = String.Empty;
            string strDbConnectionString = String.Empty;

            // The bool result is not checked; an empty strDBInstance is what decides whether a
            // connection is attempted.
            GetConnectionStringUsingServername(strDBName,
                                               strUser,
                                               strPassword,
                                               ref strDBInstance,
                                               ref strDbConnectionString);
            // If no server name is configured, no attempt is made at all, not even by IP, and null
            // is returned.
            if (strDBInstance != String.Empty)
            {
                if (bErrorIfNotExecuted)
                    Log(string.Format("Connect DB '{0}' - Server: {1}", strDBName, strDBInstance));

                // The flag is passed to GetConnectionOpen as well, so a quiet call stays quiet at
                // that level too.
                conn = GetConnectionOpen(strDbConnectionString, bErrorIfNotExecuted);
                if (conn == null)
                {
                    if (bErrorIfNotExecuted)
                    {
                        Log("#WARNING: Retry connection using DbServer IP");

                        string strDBInstanceUsingIP = String.Empty;
                        string strDbConnectionStringUsingIP = String.Empty;

                        GetConnectionStringUsingServerIP(strDBName,
                                                         strUser,
                                                         strPassword,
                                                         ref strDBInstanceUsingIP,
                                                         ref strDbConnectionStringUsingIP);
                        // An empty IP instance means neither address could be formed. The error
                        // then reports the name-based instance that already failed.
                        if (strDBInstanceUsingIP != String.Empty)
                        {
                            Log(string.Format("Connect DB '{0}' - Server: {1}", strDBName, strDBInstanceUsingIP));
                 
                            SqlConnection connTryUsingIP = GetConnectionOpen(strDbConnectionStringUsingIP, bErrorIfNotExecuted);
                            if (connTryUsingIP != null)
                            {
                                conn = connTryUsingIP;
                            }
                            else
                            {
                                if (bErrorIfNotExecuted)
                                {
                                    SetErrorInfo(ERROR_DB_OPEN, strDBName);
                                    Log(this.LastErrorCodePrefixString);
                                }
                                conn = null;
                            }
                        }
                        else
                        {
                            conn = null;

                            if (bErrorIfNotExecuted)
                            {
                                SetErrorInfo(ERROR_DB_NOT_FOUND, strDBInstance);
                                Log(this.LastErrorCodePrefixString);
                            }
                        }
                    }
                }
            }
            return conn;
        }

        /// <summary>
        /// Runs a non-query SQL command on the named database. With bErrorIfNotExecuted true, a
        /// connection failure or a command exception returns false, and the exception is recorded
        /// through SetErrorInfo. With it false, every failure is silent and the method returns
        /// true, so a caller cannot tell that the command did not run.
        /// </summary>
        public bool UpdateDatabase(string strDBName,
                                   string sqlCommand,
                                   string strUser,
                                   string strPassword,
                                   bool bErrorIfNotExecuted)
        {
            bool bRet = true;

            Log(string.Format("Update database"));
           
            SqlConnection conn = GetConnectionOpenBuildConnectionString(strDBName,
                                                                        strUser,
                                                                        strPassword,
                                                                        bErrorIfNotExecuted);

            // The State check covers a connection that is returned but not open. Such a connection
            // is neither used nor closed here.
            if (conn != null && conn.State == ConnectionState.Open)
            {
                // The full command text goes into the log, so scripts should not embed secrets.
                Log(string.Format("Update DB: {0} Script: {1}", strDBName, sqlCommand));
                try
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = sqlCommand;
                    cmd.ExecuteNonQuery();
                    // The connection is closed on both the success path and the exception path,
                    // which is needed because it is not wrapped in a using block.
                    conn.Close();
                }
                catch (Exception ex)
                {
                    if (bErrorIfNotExecuted)
                    {
                        SetErrorInfo(ERROR_DB_SELECT_OR_UPDATE_EXCEPTION, ex, sqlCommand);
                        Log(this.LastErrorCodePrefixString);

                        bRet = false;
                    }
                    conn.Close();
                }
            }
            else if (bErrorIfNotExecuted)
            {
                bRet = false;
            }

            Log(string.Format("Update database - END"));

            return bRet;
        }

        /// <summary>
        /// Strict form of UpdateDatabase: every connection or execution failure is recorded and
        /// returns false.
        /// </summary>
        public bool UpdateDatabase(string strDBName,
                                   string sqlCommand,
                                   string strUser,
                                   string strPassword)
        {
            bool bRet = UpdateDatabase(strDBName,
                                      sqlCommand,
                                      strUser,
                                      strPassword,
                                      true);
            return bRet;
        }
        /// <summary>
        /// Runs a scalar query and stores the first column of the first row in result, or null when
        /// there are no rows. Unlike UpdateDatabase, any failure returns false whatever the flag
        /// says. The flag only controls the IP retry and connection logging, and exceptions during
        /// execution are always recorded. On failure result keeps whatever value the caller passed
        /// in.
        /// </summary>
        public bool SelectDatabaseExecuteScalar(string strDBName,
                                                string sqlCommand,
                                                string strUser,
                                                string strPassword,
                                                bool bErrorIfNotExecuted,
                                                ref object result)
        {
            bool bRet = true;
            Log(string.Format("Select database execute scalar"));

            SqlConnection conn = GetConnectionOpenBuildConnectionString(strDBName,
                                                                        strUser,
                                                                        strPassword,
                                                                        bErrorIfNotExecuted);

            if (conn != null && conn.State == ConnectionState.Open)
            {
                Log(string.Format("Select DB: {0} Script: {1}", strDBName, sqlCommand));
                try
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = sqlCommand;
                    result = cmd.ExecuteScalar();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    SetErrorInfo(ERROR_DB_SELECT_OR_UPDATE_EXCEPTION, ex, sqlCommand);
                    Log(this.LastErrorCodePrefixString);

                    bRet = false;
                    conn.Close();
                }
            }
            else
            {
                bRet = false;
            }

            Log(string.Format("Select database execute scalar - END"));

            return bRet;
        }

        /// <summary>
        /// Maps the caller's install or uninstall flag onto an InstallationType. True gives
        /// PRODUCT_UPDATE when OSP finds the product already present and NEW_INSTALLATION
        /// otherwise. False always gives UNINSTALL, so NONE is never returned. The chosen type is
        /// logged.
        /// </summary>
        public InstallationType GetInstallationType(bool bNewInstall)
        {
            InstallationType rt = InstallationType.NONE;

            if (bNewInstall)
            {
                if (this.OSP.CheckProductExist())
                {
                    rt = InstallationType.PRODUCT_UPDATE;
                }
                else
                {
                    rt = InstallationType.NEW_INSTALLATION;
                }
            }
            else
            {
                rt = InstallationType.UNINSTALL;
            }
            Log(GetInstallationTypeString(rt));

            return rt;
        }
        /// <summary>
        /// Log label for an installation type. NONE and any other value give "UNKNOWN".
        /// </summary>
        public string GetInstallationTypeString(InstallationType type)
        {
            string strType = string.Empty;
            switch (type)
            {
                case InstallationType.NEW_INSTALLATION:

                    strType = "NEW INSTALLATION";
                    break;

                case InstallationType.PRODUCT_UPDATE:

                    strType = "PRODUCT UPDATE";
                    break;

                case InstallationType.UNINSTALL:

                    strType = "UNINSTALL";
                    break;

                default:

                    strType = "UNKNOWN";
                    break;
            }
            return strType;
        }

        /// <summary>
        /// Adds to running totals for a progress bar. iStep grows by the number of files under
        /// strDirectory at any depth, and lDim grows by their total size in bytes only when lDim
        /// starts non-negative, so a negative lDim skips sizing. For example, three files of 10, 20
        /// and 30 bytes with lDim 0 and iStep 5 give lDim 60 and iStep 8.
        /// </summary>
        public bool GetDimAndStep(string strDirectory, ref long lDim, ref int iStep)
        {
            bool bRet = true;
            try
            {
                // ToList forces the whole enumeration here, so a missing directory or an access
                // error is thrown inside the try and returns false.
                List<string> files = Directory.EnumerateFiles(strDirectory, "*.*", SearchOption.AllDirectories).ToList();
                if (files.Count > 0)
                {
                    iStep = iStep + files.Count;
                    if (lDim >= 0)
                    {
                        foreach (string filename in files)
                        {
                            FileInfo fi = new FileInfo(filename);
                            lDim += fi.Length;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A throw while sizing files can leave iStep already increased and lDim partly
                // increased when false is returned.
                bRet = false;
            }
            return bRet;
        }

        #region Json Configuration Methods 

        /// <summary>
        /// Restores configuration from a backup folder into a target folder. The parser compares
        /// JSON files matching strFilter in both trees, the summary is logged, and the backup data
        /// is then copied into the target. If either directory is missing, only a log line is
        /// written. Any exception is logged with its message and not rethrown, so the install
        /// continues.
        /// </summary>
        public void UpdateFileConfigJson(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults fileCompare = fileConfigParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        #region Log
                        //log
                        Log(fileCompare.GetStringInfo());
                        #endregion Log
                        //Notify Info Log
                        fileCompare.NotifyLogEvent+= new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        // The handler is attached before the copy so that log events raised while
                        // copying reach the installer log. Events raised during Compare happen
                        // before the subscription and are not captured this way.
                        if (fileCompare != null)
                        {
                            fileCompare.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strInfoTargetDir = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfoTargetDir);
                }
            }
            else
            {
                string strInfoBackupDir = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfoBackupDir);
            }
        }
       
        #endregion Json Configuration Methods

        #region Json Log Notify 

        /// <summary>
        /// Writes each log line raised by the JSON compare results into the installer log.
        /// </summary>
        private void HandleNotify_JsonLogEvent(object sender, NotifyConfigJsonLogEventArgs e)
        {
            Log(e.strLog);

        }

        #endregion Json Log Notify

        #region Methods OmniaTomTomAdapter

        /// <summary>
        /// Unregisters the TomTomAdapter service, then extracts
        /// Microservices\Adapters\TomTomAdapter.zip into its own folder if the zip exists. A
        /// missing zip is not a failure. When extraction fails and bShowMessageAndThrowException is
        /// true, an error box is shown and an InstallException is thrown, so the custom action
        /// fails instead of returning false.
        /// </summary>
        public bool OmniaTomTomAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRet = true;

            //1- STOP
            OmniaTomTomAdapter_UnregisterWinServices();

            //2- UNZIP
            try
            {
                string strPathroot = OSP.TargetDir + "\\Microservices";
                string strPathAdapters = strPathroot + "\\Adapters";
                string strPathZipTomTomAdapter = strPathAdapters + "\\TomTomAdapter.zip";
                // A list with one archive, so more zips can be handled by adding paths with no
                // change to the loop.
                List<string> listZip = new List<string>();
                listZip.Add(strPathZipTomTomAdapter);
                foreach (string strPathZip in listZip)
                {
                    if (File.Exists(strPathZip))
                    {
                        //unzip Micro
                        if (!UnZipFiles(strPathZip, Path.GetDirectoryName(strPathZip), null, false))
                        {
                            bRet = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                string strInfo = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}",
                                               ex.Message);
                Log(strInfo);
            }

            // Result yes no
            if (bShowMessageAndThrowException && !bRet)
            {
                string strMsgTomTomAdapterError = string.Format("Unzip microservices failed!",
                                                                OSP.AppServerName,
                                                                OSP.AppServerIP);
                MessageBox.Show(strMsgTomTomAdapterError,
                                "Warning",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                throw new InstallException(strMsgTomTomAdapterError);
            }
            return bRet;
        }
        /// <summary>
        /// Creates the backup for the TomTomAdapter folder and returns the backup path. The backup
        /// path and the update time are saved in OSP, and the path is written to the registry
        /// before copying. OmniaTomTomAdapter_UpdateActions later reads that registry value to find
        /// the saved settings.
        /// </summary>
        public string OmniaTomTomAdapter_BackupResources(InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);

            //set TT Adapter Update
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            //set backup dir info
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            //back microservices
            string strSourceWSIP = OSP.TargetDir + @"Microservices\Adapters";
            string strTargetWSIP = strBackupDir + @"\Microservices\Adapters";
            string strSourceWSIPAPPService = strSourceWSIP + @"\TomTomAdapter";
            string strTargetWSIPAPPService = strTargetWSIP + @"\TomTomAdapter";
            // Copies only the TomTomAdapter folder under Microservices\Adapters, keeping the same
            // relative layout inside the backup folder so the restore can rebuild the matching
            // paths.
            CopyDirectory(strSourceWSIPAPPService, strTargetWSIPAPPService);

            return strBackupDir;
        }
        /// <summary>
        /// Backs up the adapter before uninstall. Passing false makes GetInstallationType return
        /// UNINSTALL, so the backup branch and the log move inside it are what run in practice.
        /// </summary>
        public void OmniaTomTomAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            InstallationType installationType = GetInstallationType(bNewInstall);
            
            if (installationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaTomTomAdapter_BackupResources(installationType);
                Log("************* End Backup **************");

                if (!bNewInstall)
                {
                    //////backup custom action logs
                    string strPathSource = OSP.TargetDir + @"Installer\OmniaSetupTomTomAdapterCustomActions";
                    // The pattern matches files whose names end with "_" followed by the
                    // MS_TTA_ADAPTER_SETUP_PRODUCT_LOG value. Those custom action logs are moved
                    // into the backup folder.
                    string strFileExtension = string.Format(@"*_{0}", MS_TTA_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strPathSource, strBackupDir, strFileExtension, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }
        /// <summary>
        /// Records the operation start time in the registry as the last product update for updates
        /// and uninstalls. A new installation writes nothing.
        /// </summary>
        public void OmniaTomTomAdapter_SetUpdateInfo(bool bNewInstall)
        {
            InstallationType installationType = GetInstallationType(bNewInstall);

            if (installationType != InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();

            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }
        /// <summary>
        /// Unregisters the TomTomAdapter service, with the Installer folder under the target
        /// directory as the working directory.
        /// </summary>
        private void OmniaTomTomAdapter_UnregisterWinServices()
        {
            Log(string.Format("{0} {1} uninstall", "TomTomAdapter", " Microservices"));

            string strTempDir = OSP.TargetDir + @"Installer";
            UnregisterService("TomTomAdapter", strTempDir);
        }
        /// <summary>
        /// Registers the TomTomAdapter service from
        /// TargetDir\Microservices\Adapters\TomTomAdapter\TomTomAdapter.exe and sets its default
        /// recovery options. When the executable is absent, nothing is registered and nothing is
        /// logged beyond the start line.
        /// </summary>
        private void OmniaTomTomAdapter_RegisterWinServices()
        {
            Log(string.Format("Omnia Core Managers Services Install"));

            string strTempDir = OSP.TargetDir + @"Installer";

            string strOmniaDir = OSP.TargetDir;

            string strOmniaMicroservicesDir = strOmniaDir + @"Microservices";

            string strOmniaMicroservicesAdaptersDir = strOmniaMicroservicesDir + @"\Adapters";

            string strOmniaMicroservicesTomTomAdapterDir = strOmniaMicroservicesAdaptersDir + @"\TomTomAdapter";

            string tomTomAdapterServicePath = strOmniaMicroservicesTomTomAdapterDir + @"\TomTomAdapter.exe";

            if (File.Exists(tomTomAdapterServicePath))
            {
                RegisterService("TomTomAdapter",
                                "Omnia Microservice - TomTom Adapter",
                                "Omnia Microservice for TomTomAdapter service",
                                tomTomAdapterServicePath);
                RegisterService_SetRecoveryOptionsDefault("TomTomAdapter");
            }
        }

        /// <summary>
        /// Same compare, log and copy steps as UpdateFileConfigJson, used for the TomTomAdapter
        /// restore.
        /// </summary>
        public void UpdateFileConfigJsonTT(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults fileCompare = fileConfigParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        #region Log
                        //log
                        Log(fileCompare.GetStringInfo());
                        #endregion Log
                        //Notify Info Log
                        fileCompare.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        if (fileCompare != null)
                        {
                            fileCompare.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strInfoTargetDir = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfoTargetDir);
                }
            }
            else
            {
                string strInfoBackupDir = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfoBackupDir);
            }
        }
        /// <summary>
        /// Restores settings after an update. The backup folder recorded in the registry by
        /// OmniaTomTomAdapter_BackupResources is looked up, and *settings.json data under its
        /// TomTomAdapter folder is merged into the installed TomTomAdapter folder. If the registry
        /// value cannot be read, the run is treated as a new installation and skipped. A blank
        /// stored path is logged and skipped.
        /// </summary>
        public void OmniaTomTomAdapter_UpdateActions()
        {
            Log("Update actions");
            if (OSP.GetBackupDirFromRegistry())
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strBackDirWSIP = OSP.BackupDir + @"\Microservices\Adapters";
                    string strOmniaTargetDirWSIP = OSP.TargetDir + @"Microservices\Adapters";
                    string strWSTargetDirAPPService = strOmniaTargetDirWSIP + @"\TomTomAdapter";
                    string strBackDirAPPService = strBackDirWSIP + @"\TomTomAdapter";

                    UpdateFileConfigJsonTT(strWSTargetDirAPPService, strBackDirAPPService, @"*settings.json");
                }
                else
                {
                    Log("Backup directory not defined");
                }
            }
            else
            {
                Log(@"New installation - no update action will be performed");
            }
        }
        /// <summary>
        /// Replaces placeholder tokens with OSP values in every *settings.json under strTargetDir,
        /// including subfolders. Each file is handled in its own try, so a failure is logged and
        /// the remaining files are still processed. An empty or missing directory only logs a
        /// warning.
        /// </summary>
        private void OmniaTomTomAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] arrayappsettings = Directory.GetFiles(strTargetDir, @"*settings.json", SearchOption.AllDirectories);

                foreach (string doc in arrayappsettings)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", doc));
                        ReplaceInFile(doc, DEFAULT_DB_SERVER_NAME, this.OSP.DBServerName);
                        // With no instance name, the token pair joined by two backslash characters
                        // is replaced by the bare IP. A JSON file writes a single backslash as
                        // "\\", so the whole "IP\instance" value collapses to the IP. Otherwise
                        // the two tokens are replaced separately and the escaped separator stays,
                        // for example "dbip\\inst".
                        if (string.IsNullOrEmpty(this.OSP.SqlServerInstanceName))
                            ReplaceInFile(doc, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, this.OSP.DBServerIP);
                        else
                        {
                            ReplaceInFile(doc, DEFAULT_DB_SERVER_IP, this.OSP.DBServerIP);
                            ReplaceInFile(doc, DEFAULT_DB_INSTANCE, this.OSP.SqlServerInstanceName);
                        }
                        // The database name and PostgreSQL tokens are replaced after the server
                        // tokens, using the OSP values as given.
                        ReplaceInFile(doc, DEFAULT_OMN_SERVER_NAME, this.OSP.OmniaDBName);
                        ReplaceInFile(doc, DEFAULT_MST_SERVER_NAME, this.OSP.MisticDBName);
                        ReplaceInFile(doc, DEFAULT_NEO_SERVER_IP, this.OSP.PostGreSQLServerIP);
                        ReplaceInFile(doc, DEFAULT_NEO_SERVER_PORT, this.OSP.PostGreSQLServerPort);
                        ReplaceInFile(doc, DEFAULT_NEO_SERVER_NAME, this.OSP.PostGreSQLDBName);
                        Log(string.Format("End of the {0} file setting", doc));
                    }
                    catch (Exception ex)
                    {
                        string strInfo = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", doc, ex.ToString());
                        Log(strInfo);
                    }
                }
            }
            else
            {
                Log(String.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }
        /// <summary>
        /// Applies the settings substitution to the TomTomAdapter folder under
        /// TargetDir\Microservices\Adapters.
        /// </summary>
        private void OmniaTomTomAdapter_SetFileConfig()
        {
            //OmniaMicroservices
            string strOmniaDir = OSP.TargetDir + "Microservices";
            string strOmniaMicroservicesAdaptersDir = strOmniaDir + @"\Adapters";
            string strOmniaMicroservicesTomTomAdapterDir = strOmniaMicroservicesAdaptersDir + @"\TomTomAdapter";
            OmniaTomTomAdapter_SetFileJsonConfig(strOmniaMicroservicesTomTomAdapterDir);
        }
        /// <summary>
        /// Commit order: placeholder substitution first, then service registration, then the
        /// restore from the last backup. The restore therefore works on files that already hold the
        /// current parameters.
        /// </summary>
        public void OmniaTomTomAdapter_CommitActions()
        {
            OmniaTomTomAdapter_SetFileConfig();
            OmniaTomTomAdapter_RegisterWinServices();
            OmniaTomTomAdapter_UpdateActions();
        }
        #endregion Methods  OmniaTomTomAdapter

        #region Methods OmniaIsuAdapter

        /// <summary>
        /// Same restore as OmniaTomTomAdapter_UpdateActions, applied to the IsuVehicleAdapter and
        /// IsuRoutingAdapter folders. Each is compared against its own folder in the recorded
        /// backup.
        /// </summary>
        public void OmniaISUAdapter_UpdateActions()
        {
            Log("Update actions");
            if (OSP.GetBackupDirFromRegistry())
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strBackDirWSIP = OSP.BackupDir + @"\Microservices\Adapters";
                    string strOmniaTargetDirWSIP = OSP.TargetDir + @"Microservices\Adapters";
                    string strWSTargetDirAPPService_ISUVehicle = strOmniaTargetDirWSIP + @"\IsuVehicleAdapter";
                    string strWSTargetDirAPPService_ISURouting = strOmniaTargetDirWSIP + @"\IsuRoutingAdapter";
                    string strBackDirAPPService_ISUVehicle = strBackDirWSIP + @"\IsuVehicleAdapter";
                    string strBackDirAPPService_ISURouting = strBackDirWSIP + @"\IsuRoutingAdapter";
                    UpdateFileConfigJsonISUA(strWSTargetDirAPPService_ISUVehicle, strBackDirAPPService_ISUVehicle, @"*settings.json");
                    UpdateFileConfigJsonISUA(strWSTargetDirAPPService_ISURouting, strBackDirAPPService_ISURouting, @"*settings.json");
                }
                else
                {
                    Log("Backup directory not defined");
                }
            }
            else
            {
                Log("New installation - no update action will be performed");
            }
        }
        /// <summary>
        /// Same per-file substitution as OmniaTomTomAdapter_SetFileJsonConfig, without the
        /// PostgreSQL tokens, so any such tokens in these files are left in place.
        /// </summary>
        private void OmniaISUAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] arrayappsettings = Directory.GetFiles(strTargetDir, @"*settings.json", SearchOption.AllDirectories);

                foreach (string doc in arrayappsettings)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", doc));
                        ReplaceInFile(doc, DEFAULT_DB_SERVER_NAME, this.OSP.DBServerName);
                        if (string.IsNullOrEmpty(this.OSP.SqlServerInstanceName))
                            ReplaceInFile(doc, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, this.OSP.DBServerIP);
                        else
                        {
                            ReplaceInFile(doc, DEFAULT_DB_SERVER_IP, this.OSP.DBServerIP);
                            ReplaceInFile(doc, DEFAULT_DB_INSTANCE, this.OSP.SqlServerInstanceName);
                        }
                        ReplaceInFile(doc, DEFAULT_OMN_SERVER_NAME, this.OSP.OmniaDBName);
                        ReplaceInFile(doc, DEFAULT_MST_SERVER_NAME, this.OSP.MisticDBName);
                        Log(string.Format("End of the {0} file setting", doc));
                    }
                    catch (Exception ex)
                    {
                        string strInfo = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", doc, ex.ToString());
                        Log(strInfo);
                    }
                }
            }
            else
            {
                Log(String.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }
        /// <summary>
        /// Substitutes settings in the IsuRoutingAdapter and IsuVehicleAdapter folders
        /// independently. A missing folder only logs a warning for that one.
        /// </summary>
        private void OmniaISUAdapter_SetFileConfig()
        {
            //OmniaMicroservices
            string strOmniaDir = OSP.TargetDir + "Microservices";
            string strOmniaMicroservicesAdaptersDir = strOmniaDir + @"\Adapters";
            string strOmniaMicroservicesISURouting = strOmniaMicroservicesAdaptersDir + @"\IsuRoutingAdapter";
            string strOmniaMicroservicesISUVehicle = strOmniaMicroservicesAdaptersDir + @"\IsuVehicleAdapter";

            OmniaISUAdapter_SetFileJsonConfig(strOmniaMicroservicesISURouting);
            OmniaISUAdapter_SetFileJsonConfig(strOmniaMicroservicesISUVehicle);
        }
        /// <summary>
        /// Same commit order as the TomTomAdapter path: substitution, then service registration,
        /// then the restore from the recorded backup.
        /// </summary>
        public void OmniaISUAdapter_CommitActions()
        {
            OmniaISUAdapter_SetFileConfig();
            OmniaISUAdapter_RegisterWinServices();
            OmniaISUAdapter_UpdateActions();
        }
        /// <summary>
        /// Recursively deletes both ISU adapter folders under TargetDir\Microservices\Adapters. It
        /// is meant to run only after their settings are backed up and their services unregistered,
        /// as OmniaISUAdapter_UninstallActions does.
        /// </summary>
        public void OmniaISUAdapter_DeleteWorkingDirectories()
        {
            string strOmniaDir = OSP.TargetDir + @"\Microservices";
            string strOmniaMicroservicesAdaptersDir = strOmniaDir + @"\Adapters";
            string strOmniaMicroservicesDir_ISURouting = strOmniaMicroservicesAdaptersDir + @"\IsuRoutingAdapter";
            string strOmniaMicroservicesDir_ISUVehicle = strOmniaMicroservicesAdaptersDir + @"\IsuVehicleAdapter";

            DeletePathRecursively(strOmniaMicroservicesDir_ISURouting, true);
            DeletePathRecursively(strOmniaMicroservicesDir_ISUVehicle, true);
        }
        /// <summary>
        /// Same compare, log and copy steps as UpdateFileConfigJson, used for each ISU adapter
        /// restore.
        /// </summary>
        public void UpdateFileConfigJsonISUA(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults fileCompare = fileConfigParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        #region Log
                        //log
                        Log(fileCompare.GetStringInfo());
                        #endregion Log
                        //Notify Info Log
                        fileCompare.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        if (fileCompare != null)
                        {
                            fileCompare.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strInfoTargetDir = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfoTargetDir);
                }
            }
            else
            {
                string strInfoBackupDir = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfoBackupDir);
            }
        }

        #endregion Methods OmniaIsuAdapter

        #region OmniaISUAdapter

        /// <summary>
        /// Uninstall sequence for the ISU adapters. The backup must come before the folder
        /// deletion, or there would be nothing left to copy. Unregistering comes before deletion so
        /// the service entries are removed before their folders go.
        /// </summary>
        public void OmniaISUAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia ISUAdapter Uninstall actions START");
            //1- Backup action
            OmniaISUAdapter_BackupBeforeUninstall();

            //2- UnregisterServices
            OmniaISUAdapter_UnregisterWinServices();

            //3- Delete folders
            OmniaISUAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia ISUAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion OmniaISUAdapter

        /// <summary>
        /// Setup parameters shared by every step. Set once in the constructor and filled by Init
        /// from the registry.
        /// </summary>
        public OmniaSetupParameters OSP
        {
            get { return this._osp; }
        }
        #endregion Methods
    }
}
