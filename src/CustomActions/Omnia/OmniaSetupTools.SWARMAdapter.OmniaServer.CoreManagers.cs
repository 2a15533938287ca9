/*
 * Installer custom actions for three parts of the Omnia platform: the SWARM adapter microservice,
 * the OmniaServer Windows service and the core manager microservices. Each part follows the same
 * cycle. Delivered zip payloads are extracted and Windows services are stopped, unregistered or
 * registered. Installed folders are copied into a backup directory, and after an update their
 * configuration is merged or copied from that backup back into the new install. The backup path
 * links these phases: the backup methods store it on OSP and in the registry, and the update
 * actions read it back with GetBackupDirFromRegistry. Settings files are also filled by replacing
 * DEFAULT_* placeholders with values held on OSP.
 */
namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    using System;
    using System.Configuration.Install;
    using System.Windows.Forms;
    using System.IO;
    using System.Collections.Generic;
    using Elvovia.Setup.ClassLibraries.FileIniParser;
    using Elvovia.Setup.ClassLibraries.FileConfigParser;
    using Elvovia.Setup.ClassLibraries.FileJsonParser;

    /// <summary>
    /// Omnia Setup Tools
    /// </summary>
    public partial class OmniaSetupTools : SetupTools
    {
        #region private methods

        /// <summary>
        /// Set .json config files (STM adapter)
        /// </summary>
        /// <param name="strTargetDir">Target Directory</param>
        private void OmniaSWARMAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // An empty or nonexistent target skips the whole method with only a warning, and
            // nothing is thrown. Directory.Exists also returns false for null, so a null path
            // takes the same warning branch.
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                // The pattern matches any file whose name ends in "settings.json", such as
                // appsettings.json, in the target folder and every subfolder. A name like
                // appsettings.Development.json does not end that way and is not matched.
                string[] strJsonFilenamesArray = Directory.GetFiles(strTargetDir, @"*settings.json", SearchOption.AllDirectories);

                foreach (string item in strJsonFilenamesArray)
                {
                    // The try sits inside the loop, so an error on one file is logged and the
                    // remaining files are still processed.
                    try
                    {
                        Log(string.Format("Set {0} file", item));

                        //Default values
                        ReplaceInFile(item, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        // Two placeholder layouts are handled. With no named SQL instance, the
                        // combined IP-and-instance token is replaced by the bare server IP. With a
                        // named instance, the IP and instance placeholders are replaced
                        // separately, so the file keeps an IP, backslash, instance form filled
                        // with the real values.
                        if (String.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            // @"\\" is a verbatim string, so it holds two backslash characters,
                            // which is how a single backslash is written inside a JSON string. The
                            // token is therefore the IP placeholder, an escaped backslash and the
                            // instance placeholder exactly as they appear in the file text. It is
                            // replaced as a whole, so no separator or instance placeholder is left
                            // behind.
                            ReplaceInFile(item, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            // Named-instance case: the IP and instance placeholders are replaced
                            // independently, and the escaped backslash between them stays in the
                            // file.
                            ReplaceInFile(item, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);

                            ReplaceInFile(item, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // The remaining replacements do not depend on the SQL instance setting and
                        // run for every matched file: the Omnia and Mistic database names, then
                        // the PostgreSQL IP, port and database name.
                        ReplaceInFile(item, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);

                        ReplaceInFile(item, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);
                        ReplaceInFile(item,DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(item, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(item, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        Log(string.Format("End of the {0} file setting", item));
                    }
                    catch (Exception ex)
                    {
                        // ex.ToString() is logged rather than ex.Message, so the entry includes
                        // the exception type and stack trace.
                        string strMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", item, ex.ToString());
                        Log(strMsg);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Motor swarm adapter
        /// </summary>
        private void OmniaSWARMAdapter_SetFileConfig()
        {
            //SWARM Adapter=>Microservices\Adapters\SwarmAdapter
            string strMicroserviceWorkingDir = OSP.TargetDir + @"Microservices";
            // TargetDir is joined to "Microservices" without a separator, so it must already end
            // with one. For example, a TargetDir of D:\Omnia\ yields
            // D:\Omnia\Microservices\Adapters\SwarmAdapter.
            string strAdapterDir = strMicroserviceWorkingDir + @"\Adapters";
            string strSWARADDir = strAdapterDir + @"\SwarmAdapter";
            // Only the SwarmAdapter subtree is scanned, so settings files of other folders under
            // Adapters are left untouched.
            OmniaSWARMAdapter_SetFileJsonConfig(strSWARADDir);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Custom actions for commit
        /// </summary>
        public void OmniaSWARMAdapter_CommitActions()
        {
            // Placeholders are filled first, then services are registered, then
            // OmniaSWARMAdapter_UpdateActions runs. Every later step therefore works on settings
            // files that already hold this installation's values.
            OmniaSWARMAdapter_SetFileConfig();
            OmniaSWARMAdapter_RegisterWinServices();
            OmniaSWARMAdapter_UpdateActions();
        }

        /// <summary>
        /// Delete working directories.
        /// </summary>
        public void OmniaSWARMAdapter_DeleteWorkingDirectories()
        {
            //SWARM Adapter=>Microservices\Adapters\SwarmAdapter
            string strMicroserviceWorkingDir = OSP.TargetDir + @"\Microservices";
            string strAdapterDir = strMicroserviceWorkingDir + @"\Adapters";
            string strSWARADDir = strAdapterDir + @"\SwarmAdapter";
            // Removes the whole SwarmAdapter folder, including its filled settings files.
            // OmniaSWARMAdapter_UninstallActions takes the backup before calling this.
            DeletePathRecursively(strSWARADDir, true);
        }

        /// <summary>
        /// Uninstall services
        /// </summary> 
        public void OmniaSWARMAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia SWARMAdapter Uninstall actions START");
            // The backup runs first, while the adapter folder still exists. The folder is deleted
            // last, after the services have been unregistered.
            OmniaSWARMAdapter_BackupBeforeUninstall();
            OmniaSWARMAdapter_UnregisterWinServices();
            OmniaSWARMAdapter_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia SWARMAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        /// <summary>
        /// Check and Unzip  resources in installation directory.
        /// </summary>
        public bool OmniaSetupOmniaServerCheckUnzip(bool bShowMessageAndThrowException)
        {
            // Starts true, so a missing archive counts as success. It only turns false on a failed
            // extraction or an exception.
            bool bRet = true;
            // Unregister application(s) if present
            try
            {
                // Stopping and unregistering the OmniaServer service happen inside the try. A
                // failure there is logged and reported as a false result rather than propagating.
                OmniaSetupOmniaServerUnregisterService();

                string strFile = "";                
                string strFileNameDestDir = "";                
                List<string> filenameList = new List<string>();
                // The list holds a single entry, OmniaServer.zip in the target root. It is
                // extracted into the folder that contains it, which is TargetDir itself.
                strFile = OSP.TargetDir + @"\OmniaServer.zip";
                strFileNameDestDir = OSP.TargetDir;
                filenameList.Add(strFile);
                //--------
                foreach (string fileNameItem in filenameList)
                {
                    // bRet is part of the condition, so once an extraction fails no further
                    // archive in the list is attempted. An archive that is absent is skipped
                    // without changing the result.
                    if ((File.Exists(fileNameItem)) && (bRet))
                    {
                        bRet = UnZipFiles(fileNameItem, Path.GetDirectoryName(fileNameItem), null/*no password*/, false/*oberwrite*/);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged here, without the stack trace.
                bRet = false;                
                string strMsg1 = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);                
                Log(strMsg1);                
            }
            // With the flag set, a failure shows a modal error box and then throws
            // InstallException. The caller therefore only receives false when the flag is clear.
            if ((bShowMessageAndThrowException) && (!bRet))
            {
                string strMsg2 = string.Format(" Unzip OmniaServer failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMsg2,
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);

                throw new InstallException(strMsg2);
            }

            return bRet;
        }

        /// <summary>
        /// Return the step for backup resources
        /// </summary>
        public void OmniaServerBackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            // lDim is set to -1 and discarded after the call. Callers of this wrapper only receive
            // the step count.
            long lDim = -1;
            OmniaServerBackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// Return the Dim and step for backup resources
        /// </summary>
        public void OmniaServerBackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // The step is reset before the helper runs, so whatever value the caller passed in is
            // discarded. The count is derived only from TargetDir\OmniaServer.
            iStep = 0;

            //OmniaServer
            string strOmniaServerDir = OSP.TargetDir + @"\OmniaServer";

            GetDimAndStep(strOmniaServerDir, ref lDim, ref iStep);
        }

        /// <summary>
        /// Backup resources
        /// </summary>
        public string OmniaServerBackupResources(InstallationType iInstallationType)
        {
            string strOmniaNetDirRoot = OSP.TargetDir;
            string strBackupDir = GetBackupDir(iInstallationType);
            // _dtStartOperation is formatted as day/month/four-digit year and 24-hour time. In a
            // .NET custom format the "/" and ":" are replaced by the current culture's date and
            // time separators, so the stored text can differ between machines.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            int iStep = 0;
            // The step count is taken from the current OmniaServer folder before anything is
            // copied, and it is handed to the opening progress event.
            OmniaServerBackupResources_GetStep(strOmniaNetDirRoot, ref iStep);

            // The backup location is recorded on OSP and in the registry before any file is
            // copied. OmniaServerUpdateActions later reads it back with GetBackupDirFromRegistry
            // to find the saved configuration.
            OSP.BackupDir = strBackupDir;            
            OSP.SetBackupDirInRegistry();
            
            //--------------------------------------------------------
            // Start of the backup action            
            //--------------------------------------------------------
            FireProgressBarEvent("progress_bar", "OmniaServerBackupResources", iStep, -1);
            // The progress bar is opened with the step count just before this line and closed
            // after the copy with -1 in the step slot.
            Log("---------------------------------------------------------------------------------------");

            //OmniaServer
            string strOmniaNetDirRootOld = OSP.TargetDir;
            string strOmniaServerSrcDir = OSP.TargetDir + @"\OmniaServer";
            string strOmniaNetBackupDir = strBackupDir + @"\OmniaServer";
            // Mirrors TargetDir\OmniaServer into the OmniaServer folder under the backup
            // directory. OmniaServerUpdateActions expects exactly this layout when it compares and
            // copies configuration files.
            CopyDirectory(strOmniaServerSrcDir, strOmniaNetBackupDir);
                        
            // End of the backup action
            FireProgressBarEvent("progress_bar", "OmniaServerBackupResources", -1/*default*/, -1);

            // The caller receives the same directory that was written to the registry.
            return strBackupDir;
        }

        /// <summary>
        /// Backup resources before unistall
        /// </summary>
        public void OmniaServerBackupBeforeUninstall()
        {
            bool bNewInstall = false;

            // bNewInstall is false here, so the installation type depends only on
            // GetInstallationType's own detection.
            InstallationType iInstallationType = GetInstallationType(bNewInstall); ;

            // For NEW_INSTALLATION the method only logs. No backup directory is chosen, recorded
            // or written.
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {                
                string strBackupDir = GetBackupDir(iInstallationType);
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

                // The path is recorded before the copy, as in OmniaServerBackupResources, so the
                // commit-time update actions can locate this backup.
                OSP.BackupDir = strBackupDir;
                OSP.SetBackupDirInRegistry();

                //--------------------------------------------------------
                // Start of the backup action            
                //--------------------------------------------------------
                Log("---------------------------------------------------------------------------------------");

                //OmniaServer
                string strOmniaNetDirRootOld = OSP.TargetDir;
                string strOmniaServerSrcDir = OSP.TargetDir + @"\OmniaServer";
                string strOmniaNetBackupDir = strBackupDir + @"\OmniaServer";
                // Same copy and target layout as OmniaServerBackupResources, but without the step
                // calculation or progress bar events.
                CopyDirectory(strOmniaServerSrcDir, strOmniaNetBackupDir);

                Log("************* End Backup **************");

                if (!bNewInstall)
                {
                    // Move OmniaSetupOmniaServer log file under backup folder
                    string strSourceLogPath = OSP.TargetDir + @"Installer\OmniaSetupOmniaServerCustomActions";
                    // The pattern "*_" followed by OMNIASRV_SETUP_PRODUCT_LOG matches any file
                    // named with some prefix, an underscore and that log name. Matching files are
                    // moved, with overwrite, from the OmniaServer custom-action log folder into
                    // the backup directory. The source path joins TargetDir and "Installer"
                    // without a separator, so TargetDir must end with one.
                    string strFilename = string.Format(@"*_{0}", OMNIASRV_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strSourceLogPath, strBackupDir, strFilename, true/*Overwrite*/);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        ///<summary>
        ///Set Update Info
        ///</summary>
        /// <param name="bNewInstall">Forces new installation</param>
        public void OmniaServerSetUpdateInfo(bool bNewInstall)
        {
            // The bNewInstall argument is passed straight to GetInstallationType. Only a result
            // other than NEW_INSTALLATION stamps LastProductUpdateDate and writes it to the
            // registry.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Uses the same culture-dependent day/month/year and 24-hour format as the backup
                // methods.
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        /// <summary>
        /// Unregister service(s)
        /// </summary>
        public void OmniaSetupOmniaServerUnregisterService()
        {
            // The service is stopped first through OmniaServerStopService, which catches its own
            // errors. The unregister call below therefore still runs even when stopping failed.
            Log(string.Format("OmniaServer uninstall services"));
            
            string strTargetOmniaNet = OSP.TargetDir;
            // UnregisterService receives TargetDir\Installer along with the service name.
            string strInstallerDir = strTargetOmniaNet + @"\Installer";

            //Stop Omnia Server ----------
            OmniaServerStopService();

            // OmniaServer
            UnregisterService("OmniaServer", strInstallerDir);     
        
            return;
        }

        /// <summary>
        /// Stop service(s)
        /// </summary>
        private void OmniaServerStopService()
        {
            // Stop failures never reach the caller. A false result that carries an error code is
            // logged, and any exception is logged, so the unzip and uninstall flows that call this
            // continue.
            Log(string.Format("OmniaServer stop services"));

            // OmniaServer
            WinServiceManager wsmOmniaServer = new WinServiceManager("OmniaServer");
            // The timeout argument is 30000 ms. The log entry uses the manager's prefixed error
            // string rather than the raw code.
            try
            {
                // false also if not installed or already stopped: error only if the stop failed
                if (!wsmOmniaServer.StopServiceWithCheck(30000/*30 sec.*/) && wsmOmniaServer.LastErrorCode != NO_ERROR)
                    Log(wsmOmniaServer.LastErrorCodePrefixString);
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: OmniaServer stop services - Error Details: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Register service(s)
        /// </summary>
        private void OmniaSetupOmniaServerRegisterService()
        {
            Log(string.Format("OmniaServer Install services"));

            string strTargetOmniaNet = OSP.TargetDir;
            string strInstallerDir = strTargetOmniaNet + @"\Installer";
            string strOmniaServerDir = OSP.TargetDir + @"\OmniaServer";
            string strOmniaServerPath = strOmniaServerDir + @"\OmniaServer.exe";
            if (File.Exists(strOmniaServerPath))
            {
            }

            return;
        }               

        /// <summary>
        /// Compare files
        /// </summary>
        public void OmniaServerUpdateFileIni(string strIniTargetDirectory, string strIniBackupDirectory)
        {
            try
            {
                // SkipInvalidLines is switched on in the configuration before the parser is
                // constructed from it, so the setting is already in place when Compare runs.
                FileIniDataParserBaseConfiguration iniConfBase = new FileIniDataParserDefaultConfiguration();
                iniConfBase.SkipInvalidLines = true;
                FileIniDataParser iniParser = new FileIniDataParser(iniConfBase);

                // Compare files
                FileIniDataCompareResults results = iniParser.Compare(strIniTargetDirectory, strIniBackupDirectory);
                // Compare takes the target directory first and the backup directory second. The
                // summary is logged before the handler is attached, so only notifications raised
                // after that point reach HandleNotifyIniLogEvent.
                Log(results.GetStringInfo());

                // Notify Event
                results.NotifyLogEvent += new NotifyIniLogEventHandler(HandleNotifyIniLogEvent);

                if (results != null)
                {
                    // The copy runs last, after the handler subscription, so its log notifications
                    // are routed through HandleNotifyIniLogEvent.
                    results.CopyBackupDirDataToTargetDirData();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing, comparing or copying are caught and logged with
                // ex.Message only, so the caller carries on.
                Log(string.Format("###ERROR: Comparing .ini files - Error Details: {0}", ex.Message));
            }
        }        

        /// <summary>
        /// Compare files
        /// </summary>
        /// <param name="strIniTargetDirectory"></param>
        /// <param name="strIniBackupDirectory"></param>
        public void OmniaServerUpdateFileConfig(string strIniTargetDirectory, string strIniBackupDirectory)
        {
            try
            {
                // Same sequence as the .ini variant, using the .config parser and
                // HandleNotifyConfigLogEvent: compare target against backup, log the summary,
                // attach the handler, then copy.
                FileConfigDataParser configParser = new FileConfigDataParser();

                // Compare files
                FileConfigDataCompareResults results = configParser.Compare(strIniTargetDirectory, strIniBackupDirectory);
                Log(results.GetStringInfo());

                // Notify Event
                results.NotifyLogEvent += new NotifyConfigLogEventHandler(HandleNotifyConfigLogEvent);

                if (results != null)
                {
                    results.CopyBackupDirDataToTargetDirData();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so OmniaServerUpdateActions still goes on to
                // copy the connection files after a failed comparison.
                Log(string.Format("###ERROR: Comparing .config files - Error Details: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Compare and Copy configuration files after update
        /// </summary>
        public void OmniaServerUpdateActions()
        {
            Log("Update actions");
            // A false result means no backup path was found in the registry. That case is logged
            // as a new installation and nothing is restored.
            bool bRet = OSP.GetBackupDirFromRegistry();
            if (bRet)
            {
                // Trim makes a value of only spaces count as undefined as well.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    //files that must be updated and copied:
                    //
                    //OmniaServer\OmniaServer.exe.config
                    string strConfigOmniaSrcPath = OSP.BackupDir + @"\OmniaServer";
                    // The destination joins TargetDir and "OmniaServer" without a separator,
                    // relying on TargetDir ending in one. The source adds its own backslash after
                    // BackupDir.
                    string strConfigOmniaDestPath = OSP.TargetDir + @"OmniaServer";
                    // Both folders must exist. If either is missing, the method ends without a log
                    // entry.
                    if (Directory.Exists(strConfigOmniaSrcPath))
                    {
                        if (Directory.Exists(strConfigOmniaDestPath))
                        {
                            // "Out of date" comparison and copy IN -> OLD
                            OmniaServerUpdateFileConfig(strConfigOmniaDestPath, strConfigOmniaSrcPath);
                            //--------------------
                            //ConnectionStrings
                            //--------------------
                            string[] strConnStrFileNamesArray = {"commandsrv.ini","SGMtcp.ini","spxtcp.dat",
                                                                  "Utatcp.ini","vehiclesrv.ini"};
                            // These five connection files are copied whole from the backup folder
                            // to the installed folder with CopyFile, rather than being compared
                            // and merged like the .config files.
                            foreach (string item in strConnStrFileNamesArray)
                            {
                                string strConfigOmniaSrcPathOmniaServer = strConfigOmniaSrcPath + @"\" + item;
                                string strConfigOmniaDestPathOmniaServer = strConfigOmniaDestPath + @"\" + item;
                                //
                                CopyFile(strConfigOmniaSrcPathOmniaServer, strConfigOmniaDestPathOmniaServer);                                
                            }
                        }                        
                    }                    
                }
                else
                {
                    Log("Backup directory not defined");
                }
            }
            else
            {
                Log("New installation - no update action to be performed");
            }
        }

        /// <summary>
        /// Custom actions for commit
        /// </summary>
        public void OmniaSetupOmniaServerCommitActions()
        {
            // Only the configuration restore runs at commit for OmniaServer. It depends on a
            // backup path recorded earlier in the registry.
            OmniaServerUpdateActions();
        }

        /// <summary>
        /// Delete working directories.
        /// </summary>
        public void OmniaServerDeleteWorkingDirectories()
        {
            //OmniaServer
            string strOmniaServerDir = OSP.TargetDir + @"\OmniaServer"; 
            // Removes only TargetDir\OmniaServer. The Installer folder and its logs are not
            // touched here.
            DeletePathRecursively(strOmniaServerDir, true);            
        }

        /// <summary>
        /// Delete working directories and uninstall services
        /// </summary>
        public void OmniaSetupOmniaServerUninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - OmniaServer Uninstall actions START");
            // The backup comes first, while the folder is intact. The service is then stopped, so
            // its executable is not running when the folder is removed.
            OmniaServerBackupBeforeUninstall();
            OmniaServerStopService();
            OmniaServerDeleteWorkingDirectories();
            Log("OMNIA Platform Installer - OmniaServer Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        /// <summary>
        /// Check and Unzip  resources in installation directory.
        /// </summary>
        public bool OmniaCoreManagers_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Starts true. Missing archives leave it unchanged, and any single failed extraction
            // sets it to false.
            bool bRet = true;

            // Unregister application(s) if present
            OmniaCoreManagers_UnregisterWinServices();

            // The services are unregistered above, outside this try. An exception there propagates
            // to the caller instead of becoming a false result; only the extraction work below is
            // guarded.
            try
            {
                //zip actions on each microservice path
                string strMicroserviceWorkingDir = OSP.TargetDir + @"\Microservices";
                // Twelve archives are looked for under Microservices\Core and two under Utils.
                // Each is extracted into the folder that contains it.
                string strCoreDir = strMicroserviceWorkingDir + @"\Core";                
                string strUtilsDir = OSP.TargetDir + @"\Utils";
                //
                //the following Microservice could have a zip to be decompressed
                string strAlarmManager_zip = strCoreDir + @"\AlarmManager.zip";
                string strApiGateway_zip = strCoreDir + @"\ApiGateway.zip";
                string strDiagnosticManager_zip = strCoreDir + @"\DiagnosticManager.zip";
                string strMeasurementManager_zip = strCoreDir + @"\MeasurementManager.zip";
                string strOperativeStatusManager_zip = strCoreDir + @"\OperativeStatusManager.zip";
                //----
                string strDynamicContentManager_zip = strCoreDir + @"\DynamicContentManager.zip";
                string strNotificationManager_zip = strCoreDir + @"\NotificationManager.zip";
                string strTrafficDataExporterManager_zip = strCoreDir + @"\TrafficDataExporterManager.zip";
                string strDiagnosticGateway_zip = strCoreDir + @"\DiagnosticGateway.zip";
                string strExportExcelManager_zip = strCoreDir + @"\ExportExcelManager.zip";
                string strProfilerManager_zip = strCoreDir + @"\ProfilerManager.zip";
                string strTrafficEventManager_zip = strCoreDir + @"\TrafficEventManager.zip";
                //
                string strPasswordEncrypter_zip = strUtilsDir + @"\PasswordEncrypter.zip";
                string strUsersDataAlign_zip = strUtilsDir + @"\UsersDataAlign.zip";
                //
                //--------
                List<string> filenameList = new List<string>();
                //Core
                filenameList.Add(strAlarmManager_zip);
                filenameList.Add(strApiGateway_zip);
                filenameList.Add(strDiagnosticManager_zip);
                filenameList.Add(strMeasurementManager_zip);
                filenameList.Add(strOperativeStatusManager_zip);
                //Utils
                filenameList.Add(strPasswordEncrypter_zip);
                filenameList.Add(strUsersDataAlign_zip);
                //
                filenameList.Add(strDynamicContentManager_zip);
                filenameList.Add(strNotificationManager_zip);
                filenameList.Add(strTrafficDataExporterManager_zip);
                filenameList.Add(strDiagnosticGateway_zip);
                filenameList.Add(strExportExcelManager_zip);
                filenameList.Add(strProfilerManager_zip);
                filenameList.Add(strTrafficEventManager_zip);
                //--------
                foreach (string fileNameItem in filenameList)
                {
                    // Every listed archive is attempted regardless of earlier failures. For
                    // example, if three archives are present and the second fails, the first and
                    // third are still extracted and the result is false, or an exception when the
                    // flag is set.
                    if (File.Exists(fileNameItem))
                    {
                        if (!UnZipFiles(fileNameItem, Path.GetDirectoryName(fileNameItem), null/*no password*/, false/*oberwrite*/))
                        {
                            bRet = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRet = false;                
                string strMsg1 = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);                
                Log(strMsg1);                
            }
            if ((bShowMessageAndThrowException) && (!bRet))
            {
                
                // Reports a failure the same way as the OmniaServer variant: a modal error box
                // followed by InstallException.
                string strMsg2 = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                
                MessageBox.Show(strMsg2,
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);

                throw new InstallException(strMsg2);
            }

            return bRet;
        }

        /// <summary>
        /// Backup resources
        /// </summary>
        public string OmniaCoreManagers_BackupResources(InstallationType iInstallationType)
        {
            // Chooses the backup directory and records it on OSP and in the registry before
            // copying, as OmniaServerBackupResources does, but without step counting or progress
            // events.
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");            

            OSP.BackupDir = strBackupDir;            
            OSP.SetBackupDirInRegistry();

            //--------------------------------------------------------
            // Start of the backup action            
            //--------------------------------------------------------            
            Log("---------------------------------------------------------------------------------------");

            //Microservices-------------
            string strCoreWorkingDir = OSP.TargetDir + @"Microservices\Core";
            // The source side relies on TargetDir ending in a separator, while the backup side
            // adds its own. This produces Microservices\Core\<manager> under the backup directory,
            // the layout OmniaCoreManagers_UpdateActions reads back.
            string strCoreBackupDir = strBackupDir + @"\Microservices\Core";
            //
            string strAlarmMgr_SrcDir = strCoreWorkingDir + @"\AlarmManager";
            string strApiGateway_SrcDir = strCoreWorkingDir + @"\ApiGateway";
            string strDiagMgr_SrcDir = strCoreWorkingDir + @"\DiagnosticManager";
            string strMeasureMgr_SrcDir = strCoreWorkingDir + @"\MeasurementManager";
            string strOperativeStatusMgr_SrcDir = strCoreWorkingDir + @"\OperativeStatusManager";
            //           
            string strDynamicContentMgr_SrcDir = strCoreWorkingDir + @"\DynamicContentManager";
            string strNotificationMgr_SrcDir = strCoreWorkingDir + @"\NotificationManager";
            string strTrafficDataExporterMgr_SrcDir = strCoreWorkingDir + @"\TrafficDataExporterManager";
            string strDiagnosticGateway_SrcDir = strCoreWorkingDir + @"\DiagnosticGateway";
            string strExportExcelMgr_SrcDir = strCoreWorkingDir + @"\ExportExcelManager";
            string strProfilerMgr_SrcDir = strCoreWorkingDir + @"\ProfilerManager";
            string strTrafficEventMgr_SrcDir = strCoreWorkingDir + @"\TrafficEventManager";
            //           
            string strAlarmMgr_BackupDir = strCoreBackupDir + @"\AlarmManager";
            string strApiGateway_BackupDir = strCoreBackupDir + @"\ApiGateway";
            string strDiagMgr_BackupDir = strCoreBackupDir + @"\DiagnosticManager";
            string strMeasureMgr_BackupDir = strCoreBackupDir + @"\MeasurementManager";
            string strOperativeStatusMgr_BackupDir = strCoreBackupDir + @"\OperativeStatusManager";
            //
            string strDynamicContentMgr_BackupDir = strCoreBackupDir + @"\DynamicContentManager";
            string strNotificationMgr_BackupDir = strCoreBackupDir + @"\NotificationManager";
            string strTrafficDataExporterMgr_BackupDir = strCoreBackupDir + @"\TrafficDataExporterManager";
            string strDiagnosticGateway_BackupDir = strCoreBackupDir + @"\DiagnosticGateway";
            string strExportExcelMgr_BackupDir = strCoreBackupDir + @"\ExportExcelManager";
            string strProfilerMgr_BackupDir = strCoreBackupDir + @"\ProfilerManager";
            string strTrafficEventMgr_BackupDir = strCoreBackupDir + @"\TrafficEventManager";
            
            // Twelve manager folders are copied. The two Utils tools extracted by
            // OmniaCoreManagers_CheckUnzip are not part of this backup.
            CopyDirectory(strAlarmMgr_SrcDir, strAlarmMgr_BackupDir);                   
            CopyDirectory(strApiGateway_SrcDir, strApiGateway_BackupDir);
            CopyDirectory(strDiagMgr_SrcDir, strDiagMgr_BackupDir);
            CopyDirectory(strMeasureMgr_SrcDir, strMeasureMgr_BackupDir);            
            CopyDirectory(strOperativeStatusMgr_SrcDir, strOperativeStatusMgr_BackupDir);                        
            CopyDirectory(strDynamicContentMgr_SrcDir, strDynamicContentMgr_BackupDir);
            CopyDirectory(strNotificationMgr_SrcDir, strNotificationMgr_BackupDir);
            CopyDirectory(strTrafficDataExporterMgr_SrcDir, strTrafficDataExporterMgr_BackupDir);
            CopyDirectory(strDiagnosticGateway_SrcDir, strDiagnosticGateway_BackupDir);
            CopyDirectory(strExportExcelMgr_SrcDir, strExportExcelMgr_BackupDir);
            CopyDirectory(strProfilerMgr_SrcDir, strProfilerMgr_BackupDir);
            CopyDirectory(strTrafficEventMgr_SrcDir, strTrafficEventMgr_BackupDir);
            //------------

            return strBackupDir;
        }

        /// <summary>
        /// Backup resources before unistall
        /// </summary>
        public void OmniaCoreManagers_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
                        
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {                
                // Delegates to OmniaCoreManagers_BackupResources, which also stores the path on
                // OSP and in the registry. The returned path is reused for the log move below.
                string strBackupDir = OmniaCoreManagers_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                if (!bNewInstall)
                {
                    // Move OmniaSetupCoreManagers log file under backup folder
                    string strSourceLogPath = OSP.TargetDir + @"Installer\OmniaSetupCoreManagersCustomActions";
                    // Moves every file matching "*_" plus MS_CORE_MANAGERS_SETUP_PRODUCT_LOG from
                    // the core managers' custom-action log folder into the backup, overwriting
                    // files of the same name there.
                    string strFilename = string.Format(@"*_{0}", MS_CORE_MANAGERS_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strSourceLogPath, strBackupDir, strFilename, true/*Overwrite*/);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        ///<summary>
        ///Set Update Info
        ///</summary>
        /// <param name="bNewInstall">Forces new installation</param>
        public void OmniaCoreManagers_SetUpdateInfo(bool bNewInstall)
        {
            // Same logic as OmniaServerSetUpdateInfo; both stamp and persist the same OSP value.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        #region "Microservices"

        /// <summary>
        /// Unregister Omnia Microservices service(s)
        /// </summary>
        private void OmniaCoreManagers_UnregisterWinServices()
        {
            Log(string.Format("Core Managers Microservices uninstall"));
            //
            string strTargetOmniaNet = OSP.TargetDir;
            // These twelve service names must match those passed to RegisterService in
            // OmniaCoreManagers_RegisterWinServices. A service registered under any other name
            // would not be removed by this method.
            string strInstallerDir = strTargetOmniaNet + @"Installer";
            //Microservices

            //----- Core --------------------
            //Alarm Manager
            UnregisterService("AlarmManager", strInstallerDir);
            //ApiGateway
            UnregisterService("ApiGateway", strInstallerDir);
            //DiagnosticManager
            UnregisterService("DiagnosticManager", strInstallerDir);
            //MeasurementManager
            UnregisterService("MeasurementManager", strInstallerDir);            
            //Operative Status Manager
            UnregisterService("OperativeStatusManager", strInstallerDir); 
            //DynamicContentManager
            UnregisterService("DynamicContentManager", strInstallerDir); 
            //NotificationManager
            UnregisterService("NotificationManager", strInstallerDir); 
            //TrafficDataExporterManager
            UnregisterService("TrafficDataExporterManager", strInstallerDir);
            //DiagnosticGateway
            UnregisterService("DiagnosticGateway", strInstallerDir); 
            //ExportExcelManager
            UnregisterService("ExportExcelManager", strInstallerDir);
            //ProfilerManager
            UnregisterService("ProfilerManager", strInstallerDir); 
            //TrafficEventManager
            UnregisterService("TrafficEventManager", strInstallerDir);
        }

        /// <summary>
        /// Register Omnia Managers Microservice(s)
        /// </summary>        
        private void OmniaCoreManagers_RegisterWinServices()
        {
            Log(string.Format("Omnia Core Managers Services Install"));

            string strTargetOmniaNet = OSP.TargetDir;
            // Each manager is registered only when its executable exists under
            // TargetDir\Microservices\Core\<name>. Absent managers are skipped without a log
            // entry, and the service name equals the folder and executable name.
            string strInstallerDir = strTargetOmniaNet + @"Installer";

            //Common path source
            string strOmniaNetDirRoot = OSP.TargetDir;
            string strMicroserviceWorkingDir = strOmniaNetDirRoot + @"Microservices";
            string strCoreDir = strMicroserviceWorkingDir + @"\Core";
            
            //AlarmManager ------------------
            string strTargetAlarmManagerDir = strCoreDir + @"\AlarmManager";
            string strAlarmManagerPath = strTargetAlarmManagerDir + @"\AlarmManager.exe";
            if (File.Exists(strAlarmManagerPath))
            {
                // The arguments are service name, display name, description and executable path.
                // Recovery defaults are applied right after, because they target the service by
                // name and so require it to be registered.
                RegisterService("AlarmManager", @"Omnia Core Managers - Alarm Manager",
                    @"Omnia Microservice for alarms management", strAlarmManagerPath);
                RegisterService_SetRecoveryOptionsDefault("AlarmManager");
            }

            //ApiGateway -----------------
            string strTargetApiGatewayDir = strCoreDir + @"\ApiGateway";
            string strApiGatewayPath = strTargetApiGatewayDir + @"\ApiGateway.exe";
            if (File.Exists(strApiGatewayPath))
            {
                RegisterService("ApiGateway", @"Omnia Core Managers - ApiGateway",
                    @"Omnia Microservice for API Gateway", strApiGatewayPath);
                RegisterService_SetRecoveryOptionsDefault("ApiGateway");
            }

            //DiagnosticManager -----------------
            string strTargetDiagnosticManagerDir = strCoreDir + @"\DiagnosticManager";
            string strDiagnosticManagerPath = strTargetDiagnosticManagerDir + @"\DiagnosticManager.exe";
            if (File.Exists(strDiagnosticManagerPath))
            {
                RegisterService("DiagnosticManager", @"Omnia Core Managers - Diagnostic Manager",
                    @"Omnia Microservice for diagnostic management", strDiagnosticManagerPath);
                RegisterService_SetRecoveryOptionsDefault("DiagnosticManager");
            }

            //MeasurementManager -----------------
            string strTargetMeasurementManagerDir = strCoreDir + @"\MeasurementManager";
            string strMeasurementManagerPath = strTargetMeasurementManagerDir + @"\MeasurementManager.exe";
            if (File.Exists(strMeasurementManagerPath))
            {
                RegisterService("MeasurementManager", @"Omnia Core Managers - Measurement Manager",
                    @"Omnia Microservice Measurement Manager", strMeasurementManagerPath);
                RegisterService_SetRecoveryOptionsDefault("MeasurementManager");
            }

            //OperativeStatusManager -----------------
            string strTargetOperativeStatusManagerDir = strCoreDir + @"\OperativeStatusManager";
            string strOperativeStatusManagerPath = strTargetOperativeStatusManagerDir + @"\OperativeStatusManager.exe";
            if (File.Exists(strOperativeStatusManagerPath))
            {
                RegisterService("OperativeStatusManager", @"Omnia Core Managers - OperativeStatus Manager",
                    @"Omnia Microservice Operative Status Manager", strOperativeStatusManagerPath);
                RegisterService_SetRecoveryOptionsDefault("OperativeStatusManager");
            }

            //DynamicContentManager -------------------
            string strTargetDynamicContentManagerDir = strCoreDir + @"\DynamicContentManager";
            string strDynamicContentManagerPath = strTargetDynamicContentManagerDir + @"\DynamicContentManager.exe";
            if (File.Exists(strDynamicContentManagerPath))
            {
                RegisterService("DynamicContentManager", @"Omnia Core Managers - DynamicContent Manager",
                    @"Omnia Microservice Dynamic Content Manager", strDynamicContentManagerPath);
                RegisterService_SetRecoveryOptionsDefault("DynamicContentManager");
            }

            //NotificationManager ------------------
            string strTargetNotificationManagerDir = strCoreDir + @"\NotificationManager";
            string strNotificationManagerPath = strTargetNotificationManagerDir + @"\NotificationManager.exe";
            if (File.Exists(strNotificationManagerPath))
            {
                RegisterService("NotificationManager", @"Omnia Core Managers - Notification Manager",
                    @"Omnia Microservice Notification Manager", strNotificationManagerPath);
                RegisterService_SetRecoveryOptionsDefault("NotificationManager");
            }

            //TrafficDataExporterManager -------------------
            string strTargetTrafficDataExporterManagerDir = strCoreDir + @"\TrafficDataExporterManager";
            string strTrafficDataExporterManagerPath = strTargetTrafficDataExporterManagerDir + @"\TrafficDataExporterManager.exe";
            if (File.Exists(strTrafficDataExporterManagerPath))
            {
                RegisterService("TrafficDataExporterManager", @"Omnia Core Managers - TrafficDataExporter Manager",
                    @"Omnia Microservice Traffic Data Exporter Manager", strTrafficDataExporterManagerPath);
                RegisterService_SetRecoveryOptionsDefault("TrafficDataExporterManager");
            }

            //DiagnosticGateway ------------------
            string strTargetDiagnosticGatewayDir = strCoreDir + @"\DiagnosticGateway";
            string strDiagnosticGatewayPath = strTargetDiagnosticGatewayDir + @"\DiagnosticGateway.exe";
            if (File.Exists(strDiagnosticGatewayPath))
            {
                RegisterService("DiagnosticGateway", @"Omnia Core Managers - Diagnostic Gateway",
                    @"Omnia Microservice Diagnostic Gateway", strDiagnosticGatewayPath);
                RegisterService_SetRecoveryOptionsDefault("DiagnosticGateway");
            }

            //ExportExcelManager -------------------
            string strTargetExportExcelManagerDir = strCoreDir + @"\ExportExcelManager";
            string strExportExcelManagerPath = strTargetExportExcelManagerDir + @"\ExportExcelManager.exe";
            if (File.Exists(strExportExcelManagerPath))
            {
                RegisterService("ExportExcelManager", @"Omnia Core Managers - Export Excel Manager",
                    @"Omnia Microservice Export Excel Manager", strExportExcelManagerPath);
                RegisterService_SetRecoveryOptionsDefault("ExportExcelManager");
            }

            //ProfilerManager -------------------
            string strTargetProfilerManagerDir = strCoreDir + @"\ProfilerManager";
            string strProfilerManagerPath = strTargetProfilerManagerDir + @"\ProfilerManager.exe";
            if (File.Exists(strProfilerManagerPath))
            {
                RegisterService("ProfilerManager", @"Omnia Core Managers - Profiler Manager",
                    @"Omnia Microservice Profiler Manager", strProfilerManagerPath);
                RegisterService_SetRecoveryOptionsDefault("ProfilerManager");
            }

            //TrafficEventManager ------------------
            string strTargetTrafficEventManagerDir = strCoreDir + @"\TrafficEventManager";
            string strTrafficEventManagerPath = strTargetTrafficEventManagerDir + @"\TrafficEventManager.exe";
            if (File.Exists(strTrafficEventManagerPath))
            {
                RegisterService("TrafficEventManager", @"Omnia Core Managers - TrafficEvent Manager",
                    @"Omnia Microservice TrafficEvent Manager", strTrafficEventManagerPath);
                RegisterService_SetRecoveryOptionsDefault("TrafficEventManager");
            }
            

        }
        #endregion

        /// <summary>
        /// Compare files .json
        /// </summary>
        /// <param name="strIniTargetDirectory"></param>
        /// <param name="strIniBackupDirectory"></param>
        public void UpdateFileConfigJsonCM(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // The backup folder is checked before the target folder. Whichever is missing first is
            // logged, and the method returns without throwing.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser configJsonParser = new FileConfigJsonDataParser();

                        // Compare files
                        FileConfigJsonDataCompareResults results = configJsonParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        // strFilter is handed to Compare, and OmniaCoreManagers_UpdateActions
                        // always passes "*settings.json". The summary is logged before the handler
                        // is attached.
                        Log(results.GetStringInfo());

                        // Notify Event
                        results.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (results != null)
                        {
                            // As in the .ini and .config variants, the copy runs after
                            // HandleNotify_JsonLogEvent is attached.
                            results.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strMsg = string.Format(@"Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strMsg);
                }
            }
            else
            {
                string strMsg = string.Format(@"Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strMsg);
            }
        }

        /// <summary>
        /// Compare and Copy configuration files after update
        /// </summary>
        public void OmniaCoreManagers_UpdateActions()
        {
            Log("Update actions");
            // Same gating as OmniaServerUpdateActions: a missing registry entry means nothing is
            // restored, and a blank path is logged as undefined.
            bool bRet = OSP.GetBackupDirFromRegistry();
            if (bRet)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    //Microservices-------------
                    string strCoreBackupDir = OSP.BackupDir + @"\Microservices\Core";
                    string strCoreWorkingDir = OSP.TargetDir + @"Microservices\Core";
                    //
                    string strAlarmMgr_InstallDir = strCoreWorkingDir + @"\AlarmManager";
                    string strApiGateway_InstallDir = strCoreWorkingDir + @"\ApiGateway";
                    string strDiagMgr_InstallDir = strCoreWorkingDir + @"\DiagnosticManager";
                    string strMeasureMgr_InstallDir = strCoreWorkingDir + @"\MeasurementManager";
                    string strOperativeStatusMgr_InstallDir = strCoreWorkingDir + @"\OperativeStatusManager";
                    //                    
                    string strDynamicContentMgr_InstallDir = strCoreWorkingDir + @"\DynamicContentManager";
                    string strNotificationMgr_InstallDir = strCoreWorkingDir + @"\NotificationManager";
                    string strTrafficDataExporterMgr_InstallDir = strCoreWorkingDir + @"\TrafficDataExporterManager";
                    string strDiagnosticGateway_InstallDir = strCoreWorkingDir + @"\DiagnosticGateway";
                    string strExportExcelMgr_InstallDir = strCoreWorkingDir + @"\ExportExcelManager";
                    string strProfilerMgr_InstallDir = strCoreWorkingDir + @"\ProfilerManager";
                    string strTrafficEventMgr_InstallDir = strCoreWorkingDir + @"\TrafficEventManager";

                    //           
                    string strAlarmMgr_BackupDir = strCoreBackupDir + @"\AlarmManager";
                    string strApiGateway_BackupDir = strCoreBackupDir + @"\ApiGateway";
                    string strDiagMgr_BackupDir = strCoreBackupDir + @"\DiagnosticManager";
                    string strMeasureMgr_BackupDir = strCoreBackupDir + @"\MeasurementManager";
                    string strOperativeStatusMgr_BackupDir = strCoreBackupDir + @"\OperativeStatusManager";
                    //
                    string strDynamicContentMgr_BackupDir = strCoreBackupDir + @"\DynamicContentManager";
                    string strNotificationMgr_BackupDir = strCoreBackupDir + @"\NotificationManager";
                    string strTrafficDataExporterMgr_BackupDir = strCoreBackupDir + @"\TrafficDataExporterManager";
                    string strDiagnosticGateway_BackupDir = strCoreBackupDir + @"\DiagnosticGateway";
                    string strExportExcelMgr_BackupDir = strCoreBackupDir + @"\ExportExcelManager";
                    string strProfilerMgr_BackupDir = strCoreBackupDir + @"\ProfilerManager";
                    string strTrafficEventMgr_BackupDir = strCoreBackupDir + @"\TrafficEventManager";
                       
                    //----------------------------------------------------
                    // Json files manager
                    //----------------------------------------------------
                    UpdateFileConfigJsonCM(strAlarmMgr_InstallDir, strAlarmMgr_BackupDir, @"*settings.json");
                    // Each call is independent. A manager whose install or backup folder is
                    // missing only logs, and the remaining managers are still processed.
                    UpdateFileConfigJsonCM(strApiGateway_InstallDir, strApiGateway_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strDiagMgr_InstallDir, strDiagMgr_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strMeasureMgr_InstallDir, strMeasureMgr_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strNotificationMgr_InstallDir, strNotificationMgr_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strOperativeStatusMgr_InstallDir, strOperativeStatusMgr_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strDynamicContentMgr_InstallDir, strDynamicContentMgr_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strTrafficDataExporterMgr_InstallDir, strTrafficDataExporterMgr_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strDiagnosticGateway_InstallDir, strDiagnosticGateway_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strExportExcelMgr_InstallDir, strExportExcelMgr_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strProfilerMgr_InstallDir, strProfilerMgr_BackupDir, @"*settings.json");
                    UpdateFileConfigJsonCM(strTrafficEventMgr_InstallDir, strTrafficEventMgr_BackupDir, @"*settings.json");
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
        /// Set .json config files (Core Manager)
        /// </summary>
        /// <param name="strTargetDir">Target Directory</param>
        private void OmniaCoreManagers_SetFileJsonConfig(string strTargetDir)
        {
            // Works like OmniaSWARMAdapter_SetFileJsonConfig on every *settings.json under the
            // target, with the same per-file error handling and SQL instance logic. It adds four
            // further replacements at the end.
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                string[] strJsonFilenamesArray = Directory.GetFiles(strTargetDir, @"*settings.json", SearchOption.AllDirectories);

                foreach (string item in strJsonFilenamesArray)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", item));

                        //Default values
                        ReplaceInFile(item, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        if (String.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            // The same combined IP, escaped backslash and instance token as in the
                            // SWARM adapter variant. It is replaced whole when no named instance
                            // is configured.
                            ReplaceInFile(item, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(item, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);

                            ReplaceInFile(item, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        ReplaceInFile(item, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);

                        ReplaceInFile(item, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);
                        ReplaceInFile(item,DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(item, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(item, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);
                        // Extra placeholders handled only for the core managers: the Redis IP, the
                        // broker server type and IP, and the OmniaServer REST interface IP.
                        ReplaceInFile(item, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(item, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(item, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                        ReplaceInFile(item, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                        Log(string.Format("End of the {0} file setting", item));
                    }
                    catch (Exception ex)
                    {
                        // The full exception text is logged, and the loop moves on to the next
                        // settings file.
                        string strMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", item, ex.ToString());
                        Log(strMsg);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }
        #endregion
    }
}
