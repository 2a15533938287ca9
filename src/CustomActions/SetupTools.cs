/*
 * Base class of the setup custom actions. It keeps the product's registry key names and the start
 * time of the run, and provides helpers for files, zip extraction, Windows services, network
 * checks, local accounts, drive mapping, DSN creation and SQL Server connections. Most helpers
 * catch their own exceptions, record them with SetErrorInfo and log the resulting prefix string,
 * returning false, null or nothing instead of throwing, so callers decide from return values
 * whether to go on. Service operations use a WinServiceManager built for each call, whose events
 * feed the log window. Command-line work goes through RunWindowsTool, which starts the tool
 * hidden, captures its output and treats exit code 0 as success.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Text;

namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    /// <summary>
    /// Base class of the setup custom actions: file, service, network and Windows host helpers
    /// </summary>
    public class SetupTools : ErrorInfoSupport
    {
        /// <summary>
        /// The adapter custom actions compare only against NEW_INSTALLATION; any other value takes
        /// their backup and update-date paths.
        /// </summary>
        public enum InstallationType
        {
            NONE,
            NEW_INSTALLATION,
            PRODUCT_UPDATE,
            UNINSTALL
        }

        protected string _strSubkeyProductInfo;
        protected string _strSubkeyValueBackupDirProductInfo;
        /// <summary>
        /// Taken once in the constructor, so every timestamp a derived action writes during the
        /// run, such as LastProductUpdateDate, carries the same instant rather than the time of
        /// each step.
        /// </summary>
        protected DateTime _dtStartOperation;
        /// <summary>
        /// Created on first use of WSM and reused for the rest of the instance's life.
        /// </summary>
        private WebSiteManager _wsm;

        #region Constructors
        public SetupTools(string strSubkeyProductInfo,
                          string strSubkeyValueBackupDirProductInfo,
                          string strFileLog)
        {
            _strSubkeyProductInfo = strSubkeyProductInfo;
            _strSubkeyValueBackupDirProductInfo = strSubkeyValueBackupDirProductInfo;
            // The same log file is handed to WebSiteManager when WSM is first used.
            _strFileLog = strFileLog;
            _dtStartOperation = DateTime.Now;
        }
        #endregion Constructors

        // registry subkey of the product (setup parameters) and value name of its backup dir
        public string SubkeyProductInfo
        {
            get { return _strSubkeyProductInfo; }
        }
        public string SubkeyValueBackupDirProductInfo
        {
            get { return _strSubkeyValueBackupDirProductInfo; }
        }

        // IIS manager
        public WebSiteManager WSM
        {
            get
            {
                if (_wsm == null)
                {
                    _wsm = new WebSiteManager(_strFileLog);
                }
                return _wsm;
            }
        }

        #region Files and directories

        /// <summary>
        /// Reads the file with FileDataCompareResultsBase.ReadText, which also reports its
        /// encoding, and rewrites it in that encoding only when the search text occurs, so an
        /// untouched file is not rewritten. Matching and replacing are ordinal and case-sensitive,
        /// every occurrence is replaced, and a null replacement counts as empty. Errors are
        /// recorded and logged, not thrown.
        /// </summary>
        public void ReplaceInFile(string strFilePath, string strSearch, string strReplace)
        {
            try
            {
                Encoding encoding;
                string strContent = FileDataCompareResultsBase.ReadText(strFilePath, out encoding);
                if (strContent.Contains(strSearch))
                {
                    File.WriteAllText(strFilePath, strContent.Replace(strSearch, strReplace ?? string.Empty), encoding);
                }
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_REPLACE_IN_FILE, ex, string.Format("File: {0} Search: {1}", strFilePath, strSearch));
                Log(LastErrorCodePrefixString);
            }
        }

        /// <summary>
        /// Copies files at this level first, overwriting existing ones, then each subfolder through
        /// a recursive call. A missing source logs a warning and returns without creating the
        /// destination. A failure inside a subfolder is caught by that recursive call, so the
        /// parent continues with its other subfolders, while a failure among its own files ends the
        /// copy at that level.
        /// </summary>
        public void CopyDirectory(string strSourceDir, string strDestDir)
        {
            if (!Directory.Exists(strSourceDir))
            {
                Log(string.Format("#WARNING: Copy directory - source directory not found: {0}", strSourceDir));
                return;
            }
            try
            {
                Log(string.Format("Copy directory: {0} to: {1}", strSourceDir, strDestDir));
                Directory.CreateDirectory(strDestDir);
                foreach (string strFile in Directory.GetFiles(strSourceDir))
                {
                    File.Copy(strFile, Path.Combine(strDestDir, Path.GetFileName(strFile)), true);
                }
                foreach (string strDir in Directory.GetDirectories(strSourceDir))
                {
                    CopyDirectory(strDir, Path.Combine(strDestDir, Path.GetFileName(strDir)));
                }
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_COPY_DIR, ex, strSourceDir);
                Log(LastErrorCodePrefixString);
            }
        }

        /// <summary>
        /// Overwrites an existing destination. Failures are recorded under the backup-file error
        /// code and logged.
        /// </summary>
        public void CopyFile(string strSourceFile, string strDestFile)
        {
            try
            {
                Log(string.Format("Copy file: {0} to: {1}", strSourceFile, strDestFile));
                File.Copy(strSourceFile, strDestFile, true);
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_BACKUP_FILE, ex, strSourceFile);
                Log(LastErrorCodePrefixString);
            }
        }

        /// <summary>
        /// Accepts either a file or a folder path. With bDeleteRootDir false the folder itself
        /// stays and only its files and subfolders are removed. A path that is neither does nothing
        /// and logs nothing. The first exception ends the method, and whatever remains is left in
        /// place.
        /// </summary>
        public void DeletePathRecursively(string strPath, bool bDeleteRootDir = true)
        {
            try
            {
                if (File.Exists(strPath))
                {
                    Log(string.Format("Delete file: {0}", strPath));
                    File.Delete(strPath);
                }
                else if (Directory.Exists(strPath))
                {
                    Log(string.Format("Delete directory: {0}", strPath));
                    if (bDeleteRootDir)
                    {
                        Directory.Delete(strPath, true);
                    }
                    else
                    {
                        foreach (string strFile in Directory.GetFiles(strPath)) File.Delete(strFile);
                        foreach (string strDir in Directory.GetDirectories(strPath)) Directory.Delete(strDir, true);
                    }
                }
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_DELETE_FILE_AND_DIR, ex, strPath);
                Log(LastErrorCodePrefixString);
            }
        }

        public void DeleteWorkingDirectories(List<string> listPathToDelete)
        {
            foreach (string strPath in listPathToDelete)
            {
                // Each path is tried in turn, because a failure is caught and logged inside
                // DeletePathRecursively.
                DeletePathRecursively(strPath, true);
            }
        }

        /// <summary>
        /// Creates the destination first, then moves each file matching the pattern. With
        /// bOverwrite true, a file of the same name at the destination is deleted before the move.
        /// With it false, such a file makes File.Move throw, which ends the loop and is logged,
        /// leaving the later files in place. A missing source folder does nothing.
        /// </summary>
        public void MoveFileTypeFromDirectory(string strSourceDir, string strDestDir, string strSearchPattern, bool bOverwrite)
        {
            try
            {
                if (Directory.Exists(strSourceDir))
                {
                    Directory.CreateDirectory(strDestDir);
                    foreach (string strFile in Directory.GetFiles(strSourceDir, strSearchPattern))
                    {
                        string strDestFile = Path.Combine(strDestDir, Path.GetFileName(strFile));
                        if (File.Exists(strDestFile) && bOverwrite)
                        {
                            File.Delete(strDestFile);
                        }
                        Log(string.Format("Move file: {0} to: {1}", strFile, strDestDir));
                        File.Move(strFile, strDestFile);
                    }
                }
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_MOVE_FILE_TYPE, ex, string.Format("{0}\\{1} -> {2}", strSourceDir, strSearchPattern, strDestDir));
                Log(LastErrorCodePrefixString);
            }
        }

        // Scompatta lo zip nella directory: i file uguali (stessa dimensione e data) sono riscritti solo con bOverwrite
        public bool UnZipFiles(string strZipFile, string strTargetDir, string strPassword = null, bool bOverwrite = false)
        {
            bool bRet = true;
            try
            {
                Log(string.Format("Unzip file: {0} to: {1}", strZipFile, strTargetDir));
                using (ZipArchive archive = ZipFile.OpenRead(strZipFile))
                {
                    string strRoot = Path.GetFullPath(strTargetDir);
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Each entry's target is resolved to an absolute path under the full form
                        // of the target folder.
                        string strDest = Path.GetFullPath(Path.Combine(strRoot, entry.FullName));
                        // Entry names ending in a slash are folders, so they are only created.
                        if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                        {
                            Directory.CreateDirectory(strDest);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(strDest));
                        FileInfo fi = new FileInfo(strDest);
                        // A file is written when bOverwrite is set or when it is missing, or
                        // differs in length or last-write time. For example, a 1200-byte entry
                        // over an existing 1200-byte file with the same time is skipped unless
                        // bOverwrite is true.
                        if (bOverwrite || !fi.Exists || fi.Length != entry.Length || fi.LastWriteTime != entry.LastWriteTime.DateTime)
                        {
                            entry.ExtractToFile(strDest, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including an unreadable archive, makes the whole call false;
                // files already extracted stay on disk.
                bRet = false;
                SetErrorInfo(ERROR_UNZIP_FILE, ex, strZipFile);
                Log(LastErrorCodePrefixString);
            }
            return bRet;
        }

        #endregion Files and directories

        #region Windows services

        public void RegisterService(string strServiceName, string strDisplayName, string strDescription, string strExePath)
        {
            WinServiceManager wsm = GetWinServiceManager(strServiceName, strDisplayName, strDescription, strExePath);
            // A failed registration is recorded and sent to the log window by
            // CheckWinServiceResult. Nothing is thrown, and the outcome is not returned to the
            // caller.
            CheckWinServiceResult(wsm, wsm.RegisterService(), ERROR_REGISTER_SERVICE);
        }

        public void RegisterServiceAndStart(string strServiceName, string strDisplayName, string strDescription, string strExePath)
        {
            WinServiceManager wsm = GetWinServiceManager(strServiceName, strDisplayName, strDescription, strExePath);
            // StartService is called, with 30000, only after a successful registration.
            if (CheckWinServiceResult(wsm, wsm.RegisterService(), ERROR_REGISTER_SERVICE))
            {
                CheckWinServiceResult(wsm, wsm.StartService(30000), ERROR_START_WIN_SERVICES);
            }
        }

        public void RegisterService_SetRecoveryOptionsDefault(string strServiceName)
        {
            WinServiceManager wsm = GetWinServiceManager(strServiceName, "", "", "");
            int iExitCode = wsm.RegisterService_SetRecoveryOptionsDefault();
            // A nonzero exit code with no error recorded in the manager gets its own message
            // carrying the exit code. Otherwise, CheckWinServiceResult records the manager's error
            // when the code is nonzero and does nothing on 0.
            if (iExitCode != 0 && wsm.LastErrorCode == NO_ERROR)
            {
                SetErrorInfo(ERROR_REGISTER_SERVICE, string.Format("{0} - set recovery options exit code: {1}", strServiceName, iExitCode));
                Log(LastErrorCodePrefixString);
            }
            else
            {
                CheckWinServiceResult(wsm, iExitCode == 0, ERROR_REGISTER_SERVICE);
            }
        }

        public void UnregisterService(string strServiceName, string strLogDir)
        {
            WinServiceManager wsm = GetWinServiceManager(strServiceName, "", "", "");
            // The unregistration log is written to <strLogDir>\<service name>.InstallLog.
            CheckWinServiceResult(wsm, wsm.UnregisterService(Path.Combine(strLogDir, strServiceName + ".InstallLog")), ERROR_UNREGISTER_SERVICE);
        }

        private WinServiceManager GetWinServiceManager(string strServiceName, string strDisplayName, string strDescription, string strExePath)
        {
            WinServiceManager wsm = new WinServiceManager(strServiceName, strDisplayName, strDescription, strExePath);
            wsm.SetEventHandler(HandleWinServiceManagerEvent);
            return wsm;
        }

        // gli eventi del manager finiscono nel log; gli errori li scrive CheckWinServiceResult
        private void HandleWinServiceManagerEvent(object sender, NotifyGuiEventArgs e)
        {
            if (e.actionInfo.ActionType != "error" && e.actionInfo.StatusMessage != string.Empty)
            {
                FireLogWindowTraceEvent(e.actionInfo.StatusMessage, "Normal");
            }
        }

        /// <summary>
        /// Returns bResult unchanged so callers can chain steps on it. On failure the error is
        /// stored under the service name, and the manager's error text goes to the log window as an
        /// Error entry.
        /// </summary>
        private bool CheckWinServiceResult(WinServiceManager wsm, bool bResult, int iError)
        {
            if (!bResult)
            {
                SetErrorInfo(iError, wsm.WinServiceName);
                FireLogWindowTraceEvent(wsm.LastErrorCodeString, "Error");
            }
            return bResult;
        }

        #endregion Windows services

        #region Network

        public bool CheckIfIpAddressOnTheNetwork(string strHostName, string strIpAddress)
        {
            bool bRet = false;
            try
            {
                using (Ping ping = new Ping())
                {
                    // Sends a single echo with a 2000 ms timeout; any status other than Success, a
                    // timeout included, gives false. The host name appears only in the error text.
                    bRet = ping.Send(strIpAddress, 2000).Status == IPStatus.Success;
                }
                if (!bRet)
                {
                    SetErrorInfo(ERROR_CHECKING_IP_ADDRESS, string.Format("{0} ({1}) - ping test failed", strIpAddress, strHostName));
                    Log(LastErrorCodePrefixString);
                }
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_CHECKING_IP_ADDRESS, ex, strIpAddress);
                Log(LastErrorCodePrefixString);
            }
            return bRet;
        }

        public bool CheckIfHostnameAndIpAddressIsMy(string strHostName, string strIpAddress)
        {
            try
            {
                // The argument, trimmed, must match either the full name from Dns.GetHostName or
                // its part before the first dot, ignoring case. For a machine whose name carries a
                // domain suffix, passing only the first label also passes.
                string strMyHostName = Dns.GetHostName();
                if (!string.Equals(strHostName.Trim(), strMyHostName, StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(strHostName.Trim(), strMyHostName.Split('.')[0], StringComparison.OrdinalIgnoreCase))
                {
                    SetErrorInfo(ERROR_CHECKING_HOSTNAME, string.Format("{0} (this machine: {1})", strHostName, strMyHostName));
                    Log(LastErrorCodePrefixString);
                    return false;
                }
                // The address must parse and equal a unicast address of one of the local
                // interfaces, loopback included. A malformed string throws and is caught below,
                // returning false.
                IPAddress ip = IPAddress.Parse(strIpAddress.Trim());
                bool bMy = NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(ni => ni.GetIPProperties().UnicastAddresses)
                    .Any(ua => ua.Address.Equals(ip));
                if (!bMy)
                {
                    SetErrorInfo(ERROR_CHECKING_IP_ADDRESS, string.Format("{0} is not an address of this machine", strIpAddress));
                    Log(LastErrorCodePrefixString);
                }
                return bMy;
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_CHECKING_IP_ADDRESS, ex, strIpAddress);
                Log(LastErrorCodePrefixString);
                return false;
            }
        }

        #endregion Network

        #region Windows host: accounts, network drives, DSN, database

        // Esegue un tool a riga di comando di Windows (net, appcmd, odbcconf): true se exit code 0,
        // altrimenti strOutput e' l'output del tool o l'errore di avvio
        internal static bool RunWindowsTool(string strFileName, string strArguments, out string strOutput)
        {
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = strFileName;
                    process.StartInfo.Arguments = strArguments;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.Start();
                    // Both output streams are read to the end before waiting for exit, then joined
                    // and trimmed. If the process cannot start, the catch returns the tool name
                    // with the exception message instead.
                    strOutput = (process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd()).Trim();
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                strOutput = string.Format("{0}: {1}", strFileName, ex.Message);
                return false;
            }
        }

        private bool RunWindowsTool(string strFileName, string strArguments, int iError, string strInfo)
        {
            string strOutput;
            if (RunWindowsTool(strFileName, strArguments, out strOutput))
            {
                // On failure the tool's output is logged under iError, with strInfo naming the
                // account, drive or DSN concerned.
                return true;
            }
            SetErrorInfo(iError, string.Format("{0} - {1}", strInfo, strOutput));
            Log(LastErrorCodePrefixString);
            return false;
        }

        public bool CreateLocalWindowsAccount(string strUserName, string strPassword, string strDescription)
        {
            Log(string.Format("Create local windows account: {0}", strUserName));
            // The account is created with no expiry. Name, password and comment are each wrapped
            // in double quotes on the net user command line.
            return RunWindowsTool("net", string.Format("user \"{0}\" \"{1}\" /add /comment:\"{2}\" /expires:never", strUserName, strPassword, strDescription),
                                  ERROR_CREATE_USER_ACCOUNT, strUserName);
        }

        public bool CreateLocalWindowsAccountAccessRuleFullControl(string strAccount, string strPath)
        {
            try
            {
                Log(string.Format("Add full control access rule: {0} Path: {1}", strAccount, strPath));
                DirectoryInfo di = new DirectoryInfo(strPath);
                DirectorySecurity security = di.GetAccessControl();
                // Full control is granted to the account and inherited by subfolders and files.
                // The rule is added to the folder's existing ACL rather than replacing it.
                security.AddAccessRule(new FileSystemAccessRule(strAccount, FileSystemRights.FullControl,
                                                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                                PropagationFlags.None, AccessControlType.Allow));
                di.SetAccessControl(security);
                return true;
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_ADD_USER_ACCESS_RULES, ex, strAccount);
                Log(LastErrorCodePrefixString);
                return false;
            }
        }

        public void MapNetworkDrive(string strUncPath, string strDriveLetter, string strUser, string strPassword)
        {
            Log(string.Format("Map network drive: {0} to: {1}", strUncPath, strDriveLetter));
            // Credentials are added only when a user name is given, password first and then /user.
            // /persistent:yes asks net use to restore the mapping at later logons.
            string strCredentials = strUser != string.Empty ? string.Format(" \"{0}\" /user:\"{1}\"", strPassword, strUser) : string.Empty;
            RunWindowsTool("net", string.Format("use {0} \"{1}\"{2} /persistent:yes", strDriveLetter, strUncPath, strCredentials),
                           ERROR_MAP_NETWORK_DRIVE, string.Format("{0} {1}", strDriveLetter, strUncPath));
        }

        public void UnMapNetworkDrive(string strUncPath, string strDriveLetter)
        {
            Log(string.Format("Unmap network drive: {0} from: {1}", strUncPath, strDriveLetter));
            // Only the drive letter is used to remove the mapping, and /y answers the confirmation
            // prompt. The UNC path appears only in the log and error text.
            RunWindowsTool("net", string.Format("use {0} /delete /y", strDriveLetter),
                           ERROR_UNMAP_NETWORK_DRIVE, string.Format("{0} {1}", strDriveLetter, strUncPath));
        }

        // DSN di sistema verso SQL Server, dopo il test di connessione (al db se gia' presente, altrimenti al master)
        public bool CreateDSN(string strDSN, string strDB, string strServerName, string strServerIP, string strInstanceName,
                              string strUser, string strPassword, bool bDbAlreadyPresent)
        {
            Log(string.Format("Create DSN: {0} DB: {1}", strDSN, strDB));
            // The IP takes precedence over the name when present, and a named instance is appended
            // after a backslash. With an empty IP, a server name and instance INST, the Data
            // Source becomes <server name>\INST.
            string strServer = string.IsNullOrEmpty(strServerIP) ? strServerName : strServerIP;
            if (!string.IsNullOrEmpty(strInstanceName))
            {
                strServer = string.Format("{0}\\{1}", strServer, strInstanceName);
            }
            // The test connection targets strDB only when bDbAlreadyPresent is set, otherwise
            // master, so the DSN can be created before its database exists.
            string strConnectionString = string.Format("Data Source = {0}; Initial Catalog = {1}; User Id = {2}; Password = {3}",
                                                       strServer, bDbAlreadyPresent ? strDB : "master", strUser, strPassword);
            // Opened only as a connectivity test and closed at once. GetConnectionOpen returns
            // null on failure.
            SqlConnection conn = GetConnectionOpen(strConnectionString, false);
            if (conn == null)
            {
                SetErrorInfo(ERROR_CREATE_DSN_TO_DB, LastException, string.Format("{0} Server: {1}", strDSN, strServer));
                Log(LastErrorCodePrefixString);
                return false;
            }
            conn.Close();
            // Doubled braces are string.Format escapes for literal braces. odbcconf creates a
            // system DSN with the SQL Server driver, using the same server text as the test and
            // the database strDB.
            return RunWindowsTool("odbcconf", string.Format("/a {{CONFIGSYSDSN \"SQL Server\" \"DSN={0}|SERVER={1}|DATABASE={2}\"}}", strDSN, strServer, strDB),
                                  ERROR_CREATE_DSN_TO_DB, strDSN);
        }

        /// <summary>
        /// The caller owns the returned connection and must close it. On failure the error names
        /// the catalog and data source parsed from the connection string, and bErrorIfNotExecuted
        /// only decides whether it is also logged.
        /// </summary>
        public SqlConnection GetConnectionOpen(string strConnectionString, bool bErrorIfNotExecuted)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(strConnectionString);
                conn.Open();
            }
            catch (Exception ex)
            {
                conn = null;
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(strConnectionString);
                SetErrorInfo(ERROR_DB_OPEN, ex, string.Format("{0} Server: {1}", builder.InitialCatalog, builder.DataSource));
                if (bErrorIfNotExecuted)
                {
                    Log(LastErrorCodePrefixString);
                }
            }
            return conn;
        }

        #endregion Windows host: accounts, network drives, DSN, database
    }
}
