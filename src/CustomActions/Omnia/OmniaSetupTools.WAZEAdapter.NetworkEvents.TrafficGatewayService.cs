/*
 * Installs, updates and uninstalls three groups of Windows-service microservices: the WAZE
 * adapters under Microservices\Adapters, the network-events services and the traffic gateway
 * service under Microservices\Core. Every group follows the same sequence. The backup step copies
 * the group's folders into a backup directory and records that directory in the registry. The
 * commit step fills placeholders in settings JSON files, registers a service for each executable
 * it finds and restores backed-up settings. The uninstall step backs up, unregisters the services
 * and deletes the folders. All steps share state through OSP (paths, connection values, BackupDir)
 * and _dtStartOperation, and restoring settings only works after an earlier backup has written
 * BackupDir to the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Configuration.Install;
using System.Data.Odbc;
using System.Windows.Forms;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Elvovia.Setup.ClassLibraries.CustomActions;


namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region Omnia - WAZE Adapter

        /// <summary>
        /// Creates the backup of the two current WAZE adapter folders and returns its path. The
        /// backup directory and the start time are stored on OSP, and the directory is written to
        /// the registry before any copying begins. That is how OmniaWAZEAdapter_UpdateActions, in
        /// the later install, finds the backup through GetBackupDirFromRegistry. Each source folder
        /// under the installed Microservices\Adapters tree is copied to the same relative path
        /// under the backup directory.
        /// </summary>
        public string OmniaWAZEAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);
            // The stamp uses two-digit day and month, a four-digit year and a 24-hour clock. It is
            // taken from _dtStartOperation, so it records when the operation started rather than
            // when this line runs.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            // TargetDir is joined without a separator, so it must already end with a backslash.
            // The backup side supplies its own leading backslash after strBackupDir.
            string strSourceDir1 = OSP.TargetDir + @"Microservices\Adapters";
            string strDestinationDir1 = strBackupDir + @"\Microservices\Adapters";

            string strSourceDir1_WazeEventAdapter = strSourceDir1 + @"\WazeEventAdapter";
            string strDestInDir1_WazeEventAdapter = strDestinationDir1 + @"\WazeEventAdapter";

            string strSourceDir1_WazeTravelTimeAdapter = strSourceDir1 + @"\WazeTravelTimeAdapter";
            string strDestInDir1_WazeTravelTimeAdapter = strDestinationDir1 + @"\WazeTravelTimeAdapter";



            // Only the two current adapter folders are copied. A legacy WAZEAdapter folder found
            // in an older backup is still handled by OmniaWAZEAdapter_UpdateActions.
            CopyDirectory(strSourceDir1_WazeEventAdapter, strDestInDir1_WazeEventAdapter);
            CopyDirectory(strSourceDir1_WazeTravelTimeAdapter, strDestInDir1_WazeTravelTimeAdapter);


            return strBackupDir;
        }

        /// <summary>
        /// Runs during uninstall. GetInstallationType is called with false, so the decision rests
        /// on what that method detects, and a new installation skips both the backup and the log
        /// move. Because bNewInstall stays false, the inner check always passes, and the setup logs
        /// are moved every time a backup is made.
        /// </summary>
        public void OmniaWAZEAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = this.OmniaWAZEAdapter_BackupResources(iInstallationType);
                Log("************* End Backup **************");
                if (!bNewInstall)
                {
                    // The pattern is an asterisk, then an underscore, then the product log name.
                    // It moves every file in the custom-actions log folder whose name ends that
                    // way into the root of the backup directory returned above.
                    string strSourceBackupDirSetupLog = OSP.TargetDir + @"Installer\" + "OmniaSetupWAZEAdapterCustomActions";
                    string strPattern = string.Format("*_{0}", MS_WAZE_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strSourceBackupDirSetupLog, strBackupDir, strPattern, true);
                }
            }
            else
                Log("New installation - no backup to be performed");
        }

        /// <summary>
        /// Records the run's start time as the last product update, and only for installations that
        /// are not new. A new install just logs. Unlike the backup methods, this one leaves
        /// BackupDir alone.
        /// </summary>
        public void OmniaWAZEAdapter_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
                Log("New installation - no update time will be inserted in the registry");

        }


        /// <summary>
        /// Removes all three WAZE services from the Installer directory context, including the
        /// older single WAZEAdapter service. It is called on uninstall and does not check whether
        /// the executables are still present.
        /// </summary>
        private void OmniaWAZEAdapter_UnregisterWinServices()
        {
            string LogTxt = string.Format("WAZEAdapter Services uninstall");
            Log(LogTxt);

            string strTargetDirInstaller = this.OSP.TargetDir + @"Installer";

            base.UnregisterService("WAZEAdapter", strTargetDirInstaller);
            base.UnregisterService("WazeEventAdapter", strTargetDirInstaller);
            base.UnregisterService("WazeTravelTimeAdapter", strTargetDirInstaller);
        }

        /// <summary>
        /// Registers each WAZE adapter service only when its executable exists under
        /// Microservices\Adapters. A missing executable is skipped without a log line, so a partial
        /// deployment registers only what was installed. Default recovery options are applied right
        /// after each registration, while the service name is known to exist.
        /// </summary>
        private void OmniaWAZEAdapter_RegisterWinServices()
        {
            string LogTxt = String.Format("WAZEAdapter Services Install");
            Log(LogTxt);

            string strTargetDirInstaller = OSP.TargetDir + @"Installer";
            string strTargetDir = OSP.TargetDir;

            string strMicroseriviceDir = strTargetDir + "Microservices";
            string strAdaptersDir = strMicroseriviceDir + @"\Adapters";

            string strDir_WazeEventAdapter = strAdaptersDir + @"\WazeEventAdapter";
            // The event adapter's executable is named WazeAdapter.exe, although its folder and
            // service are named WazeEventAdapter.
            string strFile_WazeEventAdapter = strDir_WazeEventAdapter + @"\WazeAdapter.exe";
            // The legacy WAZEAdapter service is removed only inside this branch. An install
            // without the event adapter executable therefore leaves any existing WAZEAdapter
            // service in place.
            if (System.IO.File.Exists(strFile_WazeEventAdapter))
            {
                //Remove the WAZEAdapter service if present
                base.UnregisterService("WAZEAdapter", strTargetDirInstaller);

                string strName_WazeEventAdapter = "WazeEventAdapter";
                string strDisplayName_WazeEventAdapter = "Omnia WAZEAdapter - WazeEventAdapter";
                string strDescription_WazeEventAdapter = "Omnia Microservice WazeEventAdapter Service";
                base.RegisterService(strName_WazeEventAdapter, strDisplayName_WazeEventAdapter, strDescription_WazeEventAdapter, strFile_WazeEventAdapter);
                base.RegisterService_SetRecoveryOptionsDefault(strName_WazeEventAdapter);
            }


            // The travel-time adapter has no legacy service to clear. It is handled independently
            // of the event adapter, so either service can be registered without the other.
            string strDir_WazeTravelTimeAdapter = strAdaptersDir + @"\WazeTravelTimeAdapter";
            string strFile_WazeTravelTimeAdapter = strDir_WazeTravelTimeAdapter + @"\WazeTravelTimeAdapter.exe";
            if (System.IO.File.Exists(strFile_WazeTravelTimeAdapter))
            {
                string strName_WazeTravelTimeAdapter = "WazeTravelTimeAdapter";
                string strDisplayName_WazeTravelTimeAdapter = "Omnia WAZEAdapter - WazeTravelTimeAdapter";
                string strDescription_WazeTravelTimeAdapter = "Omnia Microservice WazeTravelTimeAdapter Service";
                base.RegisterService(strName_WazeTravelTimeAdapter, strDisplayName_WazeTravelTimeAdapter, strDescription_WazeTravelTimeAdapter, strFile_WazeTravelTimeAdapter);
                base.RegisterService_SetRecoveryOptionsDefault(strName_WazeTravelTimeAdapter);
            }            
        }


        /// <summary>
        /// Restores settings from a backup folder into the matching installed folder, for the files
        /// that match strFilter. Both directories must exist. The backup is checked first, then the
        /// target, and if either is missing the method logs which one and changes nothing. The
        /// parser compares the two trees, the comparison summary is logged, and then the backed-up
        /// values are copied into the target files.
        /// </summary>
        public void UpdateFileConfigJsonWAZE(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser myFileConfigJsonDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults myFileConfigJsonDataCompareResults = myFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(myFileConfigJsonDataCompareResults.GetStringInfo());
                        // The handler is attached after the summary has been logged. Only
                        // notifications raised from this point on, such as those raised during the
                        // copy, reach HandleNotify_JsonLogEvent.
                        myFileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                        if (myFileConfigJsonDataCompareResults != null)
                        {
                            myFileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while comparing or copying is logged with its message only
                        // and is not rethrown, so the install goes on.
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {                    
                    string strLogMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strLogMessage);
                }
            }
            else
            {                
                string strLogMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strLogMessage);
            }
        }

        /// <summary>
        /// Runs at commit, after the new files are in place. If GetBackupDirFromRegistry returns
        /// false, the code treats it as a new installation. A BackupDir that is empty or only
        /// spaces is logged as undefined. In both cases nothing is restored.
        /// </summary>
        public void OmniaWAZEAdapter_UpdateActions()
        {
            Log("Update actions");
            if (OSP.GetBackupDirFromRegistry())
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    //Copy Of json Files

                    string strBackupDirMicroservices = OSP.BackupDir + @"\Microservices\Adapters";
                    string strTargetDirMicroservices = OSP.TargetDir + @"Microservices\Adapters";
                    // The wildcard matches names ending in settings.json, such as
                    // appsettings.json, but not appsettings.Development.json.
                    string strSearchFilter = "*settings.json";

                    //WazeEventAdapter
                    string strTargetDirMicroservices_WazeEventAdapter = strTargetDirMicroservices + @"\WazeEventAdapter";
                    string strBackupDirMicroservices_WazeEventAdapter = strBackupDirMicroservices + @"\WazeEventAdapter";
                    string strBackupDirMicroservices_WAZEAdapter = strBackupDirMicroservices + @"\WAZEAdapter";

                    // A backup made from the older layout holds a single WAZEAdapter folder. When
                    // that folder is present it takes priority: its settings are merged into the
                    // new WazeEventAdapter folder, and then it is deleted from the backup so a
                    // later update finds only the current folder name. When it is absent, the
                    // WazeEventAdapter backup is used instead.
                    if (Directory.Exists(strBackupDirMicroservices_WAZEAdapter))
                    {
                        Log(string.Format("Update from old directory {0}", strBackupDirMicroservices_WAZEAdapter));
                        UpdateFileConfigJsonWAZE(strTargetDirMicroservices_WazeEventAdapter, strBackupDirMicroservices_WAZEAdapter, strSearchFilter);
                        DeletePathRecursively(strBackupDirMicroservices_WAZEAdapter, true);
                    }
                    else
                        UpdateFileConfigJsonWAZE(strTargetDirMicroservices_WazeEventAdapter, strBackupDirMicroservices_WazeEventAdapter, strSearchFilter);


                    //WazeTravelTimeAdapter
                    string strTargetDirMicroservices_WazeTravelTimeAdapter = strTargetDirMicroservices + @"\WazeTravelTimeAdapter";
                    string strBackupDirMicroservices_WazeTravelTimeAdapter = strBackupDirMicroservices + @"\WazeTravelTimeAdapter";
                    // The travel-time adapter always restores from its own backup folder, because
                    // it has no legacy source.
                    UpdateFileConfigJsonWAZE(strTargetDirMicroservices_WazeTravelTimeAdapter, strBackupDirMicroservices_WazeTravelTimeAdapter, strSearchFilter);

                }
                else
                    Log("Backup directory not defined");
            }
            else
                Log("New installation - no update action will be performed");

        }


        #region Set json configuration files for WAZE Adapter

        /// <summary>
        /// Replaces installer placeholders in every file matching *settings.json anywhere under
        /// strTargetDir with the values held on OSP. A null path passes the empty-string test, but
        /// Directory.Exists returns false for null, so null, empty and missing folders all end in
        /// the warning. Each file has its own try block: an error in one file is logged with its
        /// full exception text, including the stack trace, and the remaining files are still
        /// processed.
        /// </summary>
        private void OmniaWAZEAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string strFileName in files)
                {
                    try
                    {
                        
                        Log(string.Format("Set {0} file", strFileName));

                        ////ALL
                        base.ReplaceInFile(strFileName, this.DEFAULT_DB_SERVER_NAME, this.OSP.DBServerName);
                        // The order of the database replacements matters. With no named SQL Server
                        // instance, the combined placeholder of IP, backslash and instance is
                        // replaced by the IP alone. The verbatim @"\\" is two backslash
                        // characters, which is how JSON escapes one backslash, so a value written
                        // as IP\\INSTANCE in the file collapses to just the configured IP. With a
                        // named instance, the IP and instance placeholders are replaced separately
                        // and the escaped backslash between them stays.
                        if (string.IsNullOrEmpty(this.OSP.SqlServerInstanceName))
                            base.ReplaceInFile(strFileName, this.DEFAULT_DB_SERVER_IP + @"\\" + this.DEFAULT_DB_INSTANCE, this.OSP.DBServerIP);
                        else
                        {
                            base.ReplaceInFile(strFileName, this.DEFAULT_DB_SERVER_IP, this.OSP.DBServerIP);
                            base.ReplaceInFile(strFileName, this.DEFAULT_DB_INSTANCE, this.OSP.SqlServerInstanceName);
                        }
                        
                        // Each remaining call swaps one DEFAULT_ placeholder for an OSP value.
                        // This set covers the OMN and MST database names, the PostgreSQL IP, port
                        // and database name, Redis and the REST interface IP.
                        base.ReplaceInFile(strFileName, this.DEFAULT_OMN_SERVER_NAME, this.OSP.OmniaDBName);
                        base.ReplaceInFile(strFileName, this.DEFAULT_MST_SERVER_NAME, this.OSP.MisticDBName);
                        base.ReplaceInFile(strFileName, this.DEFAULT_NEO_SERVER_IP, this.OSP.PostGreSQLServerIP);
                        base.ReplaceInFile(strFileName, this.DEFAULT_NEO_SERVER_PORT, this.OSP.PostGreSQLServerPort);
                        base.ReplaceInFile(strFileName, this.DEFAULT_NEO_SERVER_NAME, this.OSP.PostGreSQLDBName);
                        base.ReplaceInFile(strFileName, this.DEFAULT_REDIS_IP, this.OSP.RedisIP);                       
                        base.ReplaceInFile(strFileName, this.DEFAULT_OMNIASERVER_RESTIF_IP, this.OSP.OmniaServerRestInterfaceIP);


                        Log(string.Format("End of the {0} file setting", strFileName));

                    }
                    catch (Exception ex)
                    {
                        string strLogMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strFileName, ex.ToString());
                        Log(strLogMessage);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Runs the placeholder substitution on the two current WAZE adapter folders under
        /// Microservices\Adapters. The legacy WAZEAdapter folder is not processed.
        /// </summary>
        private void OmniaWAZEAdapter_SetFileConfig()
        {
            string strTargetDir = OSP.TargetDir + "Microservices";
            string strAdaptersDir = strTargetDir + @"\Adapters";

            string strDir_WazeEventAdapter = strAdaptersDir + @"\WazeEventAdapter";
            string strDir_WazeTravelTimeAdapter = strAdaptersDir + @"\WazeTravelTimeAdapter";


            OmniaWAZEAdapter_SetFileJsonConfig(strDir_WazeEventAdapter);
            OmniaWAZEAdapter_SetFileJsonConfig(strDir_WazeTravelTimeAdapter);
        }


        #endregion

        /// <summary>
        /// The commit order matters. Placeholders are filled in first, then services are registered
        /// for whatever executables exist, and backed-up settings are restored last. As a result,
        /// the values copied from the backup are applied on top of the substituted defaults rather
        /// than being overwritten by them.
        /// </summary>
        public void OmniaWAZEAdapter_CommitActions()
        {
            OmniaWAZEAdapter_SetFileConfig();
            OmniaWAZEAdapter_RegisterWinServices();
            OmniaWAZEAdapter_UpdateActions();
        }


        /// <summary>
        /// Deletes the legacy WAZEAdapter folder as well as the two current adapter folders, so an
        /// uninstall also clears what the older layout left behind.
        /// </summary>
        public void OmniaWAZEAdapter_DeleteWorkingDirectories()
        {
            string strTargetDir = OSP.TargetDir + @"\Microservices";
            string strAdapterDir = strTargetDir + @"\Adapters";

            string strTargetDir_WAZEAdapter = strAdapterDir + @"\WAZEAdapter";
            string strTargetDir_WazeEventAdapter = strAdapterDir + @"\WazeEventAdapter";
            string strTargetDir_WazeTravelTimeAdapter = strAdapterDir + @"\WazeTravelTimeAdapter";


            DeletePathRecursively(strTargetDir_WAZEAdapter, true);
            DeletePathRecursively(strTargetDir_WazeEventAdapter, true);
            DeletePathRecursively(strTargetDir_WazeTravelTimeAdapter, true);
        }

        /// <summary>
        /// The backup runs first because the later steps remove the files it copies. Services are
        /// unregistered before their folders are deleted.
        /// </summary>
        public void OmniaWAZEAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia WAZEAdapter Uninstall actions START");
            this.OmniaWAZEAdapter_BackupBeforeUninstall();
            this.OmniaWAZEAdapter_UnregisterWinServices();
            this.OmniaWAZEAdapter_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia WAZEAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion

        #region Omnia -- NetworkEvents


        /// <summary>
        /// Extracts the network-events zip archives deployed under the target directory and reports
        /// whether every attempted extraction succeeded. The services are unregistered first, and
        /// the commit step registers them again from the extracted executables. A missing zip is
        /// skipped and does not affect the result. A failed extraction sets the result to false,
        /// but the loop goes on. An exception stops the loop and also sets it to false.
        /// </summary>
        public bool OmniaNetworkEvents_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRet = true;

            OmniaNetworkEvents_UnregisterWinServices();

            try
            {
                string strTargetDirMicroservices = OSP.TargetDir + @"\Microservices";
                // Both variables hold the same Microservices path. The two service archives sit in
                // its Core subfolder, and the utility archive sits in the separate Utils folder.
                string strTargetDirMicroservicesCore = OSP.TargetDir + @"\Microservices";
                string strTargetDirMicroservicesCoreEventUpdateNotification = strTargetDirMicroservicesCore + @"\Core";
                string strTargetDirUtils = OSP.TargetDir + @"\Utils";

                //Windows Services
                string strFileName_ZipFile_EventUpdateNotification = strTargetDirMicroservicesCoreEventUpdateNotification + @"\EventUpdateNotification.zip";
                string strFileName_ZipFile_PathsManager = strTargetDirMicroservicesCoreEventUpdateNotification + @"\PathsManager.zip";
                //Utils
                string strFileName_ZipFile_OfflinePathDataManager = strTargetDirUtils + @"\OfflinePathDataManager.zip";


                List<string> lFileNameZip = new List<string>();
                lFileNameZip.Add(strFileName_ZipFile_EventUpdateNotification);
                lFileNameZip.Add(strFileName_ZipFile_PathsManager);
                lFileNameZip.Add(strFileName_ZipFile_OfflinePathDataManager);

                foreach (string strFileName in lFileNameZip)
                {
                    if (File.Exists(strFileName))
                    {
                        // Path.GetDirectoryName returns the folder that holds the zip, so
                        // Core\PathsManager.zip, for example, is extracted into Core, next to the
                        // archive.
                        if (!base.UnZipFiles(strFileName, Path.GetDirectoryName(strFileName), null, false))
                        {
                            bRet = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                string strLogMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strLogMessage);
            }

            // When the caller asks for it, a failure shows a blocking error box and then throws
            // InstallException. The System.Configuration.Install framework reports that exception
            // as a failed installation. Otherwise the caller receives false and decides for
            // itself.
            if (bShowMessageAndThrowException && !bRet)
            {
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                throw new InstallException(strMessage);
            }

            return bRet;
        }



        #region NetworkEvents - Backup

        /// <summary>
        /// Returns only the step count. A dimension variable is created and then discarded, so the
        /// step count comes from the same walk that the two-value overload performs.
        /// </summary>
        public void OmniaNetworkEvents_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaNetworkEvents_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// iStep is reset to zero before GetDimAndStep walks the Microservices folder under the
        /// given root, and lDim is passed through unchanged. The root is joined without a
        /// separator, so it must end with a backslash.
        /// </summary>
        public void OmniaNetworkEvents_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {

            iStep = 0;

            string strSourceDir1 = strOmniaNetDirRoot + "Microservices";

            GetDimAndStep(strSourceDir1, ref lDim, ref iStep);
        }

        /// <summary>
        /// Works like the WAZE backup, but for the EventUpdateNotification and PathsManager folders
        /// under Microservices\Core. The registry entry is again written before copying. The
        /// Utils\OfflinePathDataManager folder is not included, although CheckUnzip extracts it and
        /// uninstall deletes it.
        /// </summary>
        public string OmniaNetworkEvents_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            string strSourceDir1 = OSP.TargetDir + @"Microservices\Core";
            string strDestinationDir1 = strBackupDir + @"\Microservices\Core";

            string strSourceDir1_EventUpdateNotification = strSourceDir1 + @"\EventUpdateNotification";
            string strSourceDir1_PathsManager = strSourceDir1 + @"\PathsManager";

            string strDestInDir1_EventUpdateNotification = strDestinationDir1 + @"\EventUpdateNotification";
            string strDestInDir1_PathsManager = strDestinationDir1 + @"\PathsManager";


            CopyDirectory(strSourceDir1_EventUpdateNotification, strDestInDir1_EventUpdateNotification);
            CopyDirectory(strSourceDir1_PathsManager, strDestInDir1_PathsManager);

            return strBackupDir;
        }

        /// <summary>
        /// Runs during uninstall with the same rule as the WAZE version: a non-new installation is
        /// backed up, and its network-events setup logs are moved into the backup root every time
        /// the backup runs.
        /// </summary>
        public void OmniaNetworkEvents_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = this.OmniaNetworkEvents_BackupResources(iInstallationType);
                Log("************* End Backup **************");
                if (!bNewInstall)
                {
                    string strSourceBackupDirSetupLog = OSP.TargetDir + @"Installer\" + "OmniaSetupNetworkEventsCustomActions";
                    string strPattern = string.Format("*_{0}", MS_NET_EVENTS_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strSourceBackupDirSetupLog, strBackupDir, strPattern, true);
                }
            }
            else
                Log("New installation - no backup to be performed");

        }

        /// <summary>
        /// Only installations that are not new get the start time recorded as the last product
        /// update. A new install just logs.
        /// </summary>
        public void OmniaNetworkEvents_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
                Log("New installation - no update time will be inserted in the registry");

        }

        #endregion

        #region NetworkEvents - Install/Update

        /// <summary>
        /// Removes both network-events services. It is called from CheckUnzip before extraction and
        /// again during uninstall.
        /// </summary>
        private void OmniaNetworkEvents_UnregisterWinServices()
        {
            string LogTxt = string.Format("NetworkEvents Services uninstall");
            Log(LogTxt);

            string strTargetDirInstaller = this.OSP.TargetDir + @"Installer";

            base.UnregisterService("EventUpdateNotification", strTargetDirInstaller);
            base.UnregisterService("PathsManager", strTargetDirInstaller);
        }

        /// <summary>
        /// Registers each Core service only when its executable exists and applies default recovery
        /// options right after it. Unlike the WAZE version, there is no legacy service to remove
        /// first.
        /// </summary>
        private void OmniaNetworkEvents_RegisterWinServices()
        {
            string LogTxt = String.Format("NetworkEvents Services Install");
            Log(LogTxt);

            string strTargetDirInstaller = OSP.TargetDir + @"Installer";
            string strTargetDir = OSP.TargetDir;

            string strMicroseriviceDir = strTargetDir + "Microservices";
            string strCoreDir = strMicroseriviceDir + @"\Core";

            string strDir_EventUpdateNotification = strCoreDir + @"\EventUpdateNotification";
            string strFile_EventUpdateNotification = strDir_EventUpdateNotification + @"\EventUpdateNotification.exe";
            if (System.IO.File.Exists(strFile_EventUpdateNotification))
            {
                string strName_EventUpdateNotification = "EventUpdateNotification";
                string strDisplayName_EventUpdateNotification = "Omnia Network Events - EventUpdateNotification";
                string strDescription_EventUpdateNotification = "Omnia Microservice EventUpdateNotification Service";
                base.RegisterService(strName_EventUpdateNotification, strDisplayName_EventUpdateNotification, strDescription_EventUpdateNotification, strFile_EventUpdateNotification);
                base.RegisterService_SetRecoveryOptionsDefault(strName_EventUpdateNotification);
            }


            string strDir_PathsManager = strCoreDir + @"\PathsManager";
            string strFile_PathsManager = strDir_PathsManager + @"\PathsManager.exe";
            if (System.IO.File.Exists(strFile_PathsManager))
            {
                string strName_PathsManager = "PathsManager";
                string strDisplayName_PathsManager = "Omnia Network Events - PathsManager";
                string strDescription_PathsManager = "Omnia Microservice PathsManager Service";
                base.RegisterService(strName_PathsManager, strDisplayName_PathsManager, strDescription_PathsManager, strFile_PathsManager);
                base.RegisterService_SetRecoveryOptionsDefault(strName_PathsManager);
            }
            
        }


        /// <summary>
        /// Behaves the same as UpdateFileConfigJsonWAZE. Both folders must exist, the backup check
        /// comes first, and comparison or copy errors are logged and not rethrown.
        /// </summary>
        public void UpdateFileConfigJsonNE(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser myFileConfigJsonDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults myFileConfigJsonDataCompareResults = myFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(myFileConfigJsonDataCompareResults.GetStringInfo());
                        myFileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                        if (myFileConfigJsonDataCompareResults != null)
                        {
                            myFileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {                    
                    string strLogMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strLogMessage);
                }
            }
            else
            {                
                string strLogMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strLogMessage);
            }
        }

        /// <summary>
        /// Restores settings for both Core services from the backup's Microservices\Core tree. A
        /// false registry read or a blank BackupDir stops it with a log line. Each service is
        /// restored on its own, so a missing backup folder for one does not block the other.
        /// </summary>
        public void OmniaNetworkEvents_UpdateActions()
        {
            Log("Update actions");
            if (OSP.GetBackupDirFromRegistry())
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    //Copy Of json Files

                    string strBackupDirMicroservices = OSP.BackupDir + @"\Microservices\Core";
                    string strTargetDirMicroservices = OSP.TargetDir + @"Microservices\Core";
                    string strSearchFilter = "*settings.json";

                    //EventUpdateNotification
                    string strTargetDirMicroservices_EventUpdateNotification = strTargetDirMicroservices + @"\EventUpdateNotification";
                    string strBackupDirMicroservices_EventUpdateNotification = strBackupDirMicroservices + @"\EventUpdateNotification";
                    UpdateFileConfigJsonNE(strTargetDirMicroservices_EventUpdateNotification, strBackupDirMicroservices_EventUpdateNotification, strSearchFilter);


                    //PathsManager
                    string strTargetDirMicroservices_PathsManager = strTargetDirMicroservices + @"\PathsManager";
                    string strBackupDirMicroservices_PathsManager = strBackupDirMicroservices + @"\PathsManager";
                    UpdateFileConfigJsonNE(strTargetDirMicroservices_PathsManager, strBackupDirMicroservices_PathsManager, strSearchFilter);

                }
                else
                    Log("Backup directory not defined");
            }
            else
                Log("New installation - no update action will be performed");

        }


        #region Set json configuration files for NetworkEvents

        /// <summary>
        /// Has the same structure and error handling as the WAZE version but a different set of
        /// replacements. It fills the SQL Server name, IP and instance, the MST database name,
        /// Redis, the broker type and IP, and the REST interface IP. The OMN database and
        /// PostgreSQL values are not replaced here.
        /// </summary>
        private void OmniaNetworkEvents_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string strFileName in files)
                {
                    try
                    {
                        
                        Log(string.Format("Set {0} file", strFileName));

                        ////ALL
                        base.ReplaceInFile(strFileName, this.DEFAULT_DB_SERVER_NAME, this.OSP.DBServerName);
                        // The same ordering rule applies as in the WAZE version. The combined
                        // IP-and-instance placeholder is replaced as one unit when no instance
                        // name is set, and its parts are replaced separately otherwise.
                        if (string.IsNullOrEmpty(this.OSP.SqlServerInstanceName))
                            base.ReplaceInFile(strFileName, this.DEFAULT_DB_SERVER_IP + @"\\" + this.DEFAULT_DB_INSTANCE, this.OSP.DBServerIP);
                        else
                        {
                            base.ReplaceInFile(strFileName, this.DEFAULT_DB_SERVER_IP, this.OSP.DBServerIP);
                            base.ReplaceInFile(strFileName, this.DEFAULT_DB_INSTANCE, this.OSP.SqlServerInstanceName);
                        }

                        base.ReplaceInFile(strFileName, this.DEFAULT_MST_SERVER_NAME, this.OSP.MisticDBName);
                        
                        base.ReplaceInFile(strFileName, this.DEFAULT_REDIS_IP, this.OSP.RedisIP);
                        
                        base.ReplaceInFile(strFileName, this.DEFAULT_BRK_SERVER_TYPE, this.OSP.BrokerServerType);
                        base.ReplaceInFile(strFileName, this.DEFAULT_BRK_SERVER_IP, this.OSP.BrokerServerIP);
                        
                        base.ReplaceInFile(strFileName, this.DEFAULT_OMNIASERVER_RESTIF_IP, this.OSP.OmniaServerRestInterfaceIP);


                        Log(string.Format("End of the {0} file setting", strFileName));

                    }
                    catch (Exception ex)
                    {
                        string strLogMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strFileName, ex.ToString());
                        Log(strLogMessage);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Runs the substitution on both Core service folders. Utils\OfflinePathDataManager is not
        /// processed.
        /// </summary>
        private void OmniaNetworkEvents_SetFileConfig()
        {
            string strTargetDir = OSP.TargetDir + "Microservices";
            string strCoreDir = strTargetDir + @"\Core";

            string strDir_EventUpdateNotification = strCoreDir + @"\EventUpdateNotification";
            string strDir_PathsManager = strCoreDir + @"\PathsManager";


            OmniaNetworkEvents_SetFileJsonConfig(strDir_EventUpdateNotification);
            OmniaNetworkEvents_SetFileJsonConfig(strDir_PathsManager);
        }


        #endregion

        /// <summary>
        /// Uses the same commit order as the WAZE group, so the restored backup values are applied
        /// after the placeholders have been filled.
        /// </summary>
        public void OmniaNetworkEvents_CommitActions()
        {
            OmniaNetworkEvents_SetFileConfig();
            OmniaNetworkEvents_RegisterWinServices();
            OmniaNetworkEvents_UpdateActions();
        }


        /// <summary>
        /// Deletes the two Core service folders and the Utils\OfflinePathDataManager folder that
        /// CheckUnzip extracts.
        /// </summary>
        public void OmniaNetworkEvents_DeleteWorkingDirectories()
        {
            string strTargetDir = OSP.TargetDir + @"\Microservices";

            string strTargetDirMicroservicesCore = OSP.TargetDir + @"\Microservices";
            string strTargetPathEventUpdateNotification = strTargetDirMicroservicesCore + @"\Core\EventUpdateNotification";
            string strTargetPathPathsManager = strTargetDirMicroservicesCore + @"\Core\PathsManager";


            DeletePathRecursively(strTargetPathEventUpdateNotification, true);
            DeletePathRecursively(strTargetPathPathsManager, true);


            string strTargetDirUtils = OSP.TargetDir + @"\Utils";
            string strTargetPathOfflinePathDataManager = strTargetDirUtils + @"\OfflinePathDataManager";

            DeletePathRecursively(strTargetPathOfflinePathDataManager, true);
        }

        /// <summary>
        /// The backup runs before the folders are removed, and the services are unregistered before
        /// their folders are deleted.
        /// </summary>
        public void OmniaNetworkEvents_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia NetworkEvents Uninstall actions START");
            this.OmniaNetworkEvents_BackupBeforeUninstall();
            this.OmniaNetworkEvents_UnregisterWinServices();
            this.OmniaNetworkEvents_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia NetworkEvents Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #endregion

        #region Omnia - TrafficGatewayService

        /// <summary>
        /// Follows the network-events logic with a single archive, TrafficGatewayService.zip in
        /// Microservices\Core. The service is unregistered first. The result stays true when the
        /// archive is absent, and becomes false when extraction fails or throws.
        /// </summary>
        public bool OmniaTrafficGatewayService_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRet = true;

            OmniaTrafficGatewayService_UnregisterWinServices();

            try
            {
                string strTargetDirMicroservices = OSP.TargetDir + @"\Microservices";
                string strTargetDirMicroservicesCore = OSP.TargetDir + @"\Microservices";
                string strTargetDirMicroservicesCoreTrafficGatewayService = strTargetDirMicroservicesCore + @"\Core";

                //Windows Services
                string strFileName_ZipFile_TrafficGatewayService = strTargetDirMicroservicesCoreTrafficGatewayService + @"\TrafficGatewayService.zip";


                List<string> lFileNameZip = new List<string>();
                lFileNameZip.Add(strFileName_ZipFile_TrafficGatewayService);

                foreach (string strFileName in lFileNameZip)
                {
                    if (File.Exists(strFileName))
                    {
                        if (!base.UnZipFiles(strFileName, Path.GetDirectoryName(strFileName), null, false))
                        {
                            bRet = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                string strLogMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strLogMessage);
            }

            if (bShowMessageAndThrowException && !bRet)
            {
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                throw new InstallException(strMessage);
            }

            return bRet;
        }

        #region TrafficGatewayService - Backup

        /// <summary>
        /// Backs up only the TrafficGatewayService folder under Microservices\Core. BackupDir is
        /// stored and written to the registry before the copy, as in the other groups.
        /// </summary>
        public string OmniaTrafficGatewayService_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            string strSourceDir1 = OSP.TargetDir + @"Microservices\Core";
            string strDestinationDir1 = strBackupDir + @"\Microservices\Core";

            string strSourceDir1_TrafficGatewayService = strSourceDir1 + @"\TrafficGatewayService";
            string strDestInDir1_TrafficGatewayService = strDestinationDir1 + @"\TrafficGatewayService";

            CopyDirectory(strSourceDir1_TrafficGatewayService, strDestInDir1_TrafficGatewayService);

            return strBackupDir;
        }

        /// <summary>
        /// Runs during uninstall. A non-new installation is backed up, and its setup logs matching
        /// the traffic gateway log name are moved into the backup root.
        /// </summary>
        public void OmniaTrafficGatewayService_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = this.OmniaTrafficGatewayService_BackupResources(iInstallationType);
                Log("************* End Backup **************");
                if (!bNewInstall)
                {
                    string strSourceBackupDirSetupLog = OSP.TargetDir + @"Installer\" + "OmniaSetupTrafficGatewayServiceCustomActions";
                    string strPattern = string.Format("*_{0}", MS_TGS_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strSourceBackupDirSetupLog, strBackupDir, strPattern, true);
                }
            }
            else
                Log("New installation - no backup to be performed");
        }

        #endregion

        /// <summary>
        /// Only installations that are not new get the start time written to the registry as the
        /// last product update.
        /// </summary>
        public void OmniaTrafficGatewayService_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
                Log("New installation - no update time will be inserted in the registry");

        }


        #region TrafficGatewayService - Install/Update

        /// <summary>
        /// Removes the single traffic gateway service. It is called from CheckUnzip before
        /// extraction.
        /// </summary>
        private void OmniaTrafficGatewayService_UnregisterWinServices()
        {
            string LogTxt = string.Format("Traffic Gateway Service uninstall");
            Log(LogTxt);

            string strTargetDirInstaller = this.OSP.TargetDir + @"Installer";

            base.UnregisterService("TrafficGatewayService", strTargetDirInstaller);
        }

        /// <summary>
        /// Registers the service only when TrafficGatewayService.exe exists, then applies default
        /// recovery options.
        /// </summary>
        private void OmniaTrafficGatewayService_RegisterWinServices()
        {
            string LogTxt = String.Format("Traffic Gateway Service Install");
            Log(LogTxt);

            string strTargetDirInstaller = OSP.TargetDir + @"Installer";
            string strTargetDir = OSP.TargetDir;

            string strMicroseriviceDir = strTargetDir + "Microservices";
            string strCoreDir = strMicroseriviceDir + @"\Core";

            string strDir_TrafficGatewayService = strCoreDir + @"\TrafficGatewayService";
            string strFile_TrafficGatewayService = strDir_TrafficGatewayService + @"\TrafficGatewayService.exe";
            if (System.IO.File.Exists(strFile_TrafficGatewayService))
            {
                string strName_TrafficGatewayService = "TrafficGatewayService";
                string strDisplayName_TrafficGatewayService = "Omnia Microservice - TrafficGatewayService";
                string strDescription_TrafficGatewayService = "Omnia Microservice TrafficGateway Service";
                base.RegisterService(strName_TrafficGatewayService, strDisplayName_TrafficGatewayService, strDescription_TrafficGatewayService, strFile_TrafficGatewayService);
                base.RegisterService_SetRecoveryOptionsDefault(strName_TrafficGatewayService);
            }
        }

        /// <summary>
        /// Behaves the same as the other two restore methods. Both folders must exist, the backup
        /// check comes first, and failures are logged and not rethrown.
        /// </summary>
        public void UpdateFileConfigJsonTGS(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser myFileConfigJsonDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults myFileConfigJsonDataCompareResults = myFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(myFileConfigJsonDataCompareResults.GetStringInfo());
                        myFileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                        if (myFileConfigJsonDataCompareResults != null)
                        {
                            myFileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strLogMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strLogMessage);
                }
            }
            else
            {                
                string strLogMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strLogMessage);
            }
        }


        /// <summary>
        /// Restores the settings of the single TrafficGatewayService folder from the backup's
        /// Microservices\Core tree. A false registry read or a blank BackupDir stops it with a log
        /// line.
        /// </summary>
        public void OmniaTrafficGatewayService_UpdateActions()
        {
            Log("Update actions");
            if (OSP.GetBackupDirFromRegistry())
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    //Copy Of json Files

                    string strBackupDirMicroservices = OSP.BackupDir + @"\Microservices\Core";
                    string strTargetDirMicroservices = OSP.TargetDir + @"Microservices\Core";
                    string strSearchFilter = "*settings.json";

                    //TrafficGatewayService
                    string strTargetDirMicroservices_TrafficGatewayService = strTargetDirMicroservices + @"\TrafficGatewayService";
                    string strBackupDirMicroservices_TrafficGatewayService = strBackupDirMicroservices + @"\TrafficGatewayService";
                    UpdateFileConfigJsonTGS(strTargetDirMicroservices_TrafficGatewayService, strBackupDirMicroservices_TrafficGatewayService, strSearchFilter);

                }
                else
                    Log("Backup directory not defined");
            }
            else
                Log("New installation - no update action will be performed");

        }

        #region Set json configuration files for TrafficGatewayService

        /// <summary>
        /// Has the same structure and error handling as the other groups. Its replacements cover
        /// the SQL Server name, IP and instance, the OMN and MST database names, the broker type
        /// and IP, and the KST IP and port. Redis and the REST interface are not replaced here.
        /// </summary>
        private void OmniaTrafficGatewayService_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string strFileName in files)
                {
                    try
                    {
                        
                        Log(string.Format("Set {0} file", strFileName));

                        ////ALL
                        base.ReplaceInFile(strFileName, this.DEFAULT_DB_SERVER_NAME, this.OSP.DBServerName);
                        // The same ordering rule applies. Without an instance name, the escaped
                        // IP-backslash-instance placeholder becomes the IP alone; with one, its
                        // two parts are replaced separately.
                        if (string.IsNullOrEmpty(this.OSP.SqlServerInstanceName))
                            base.ReplaceInFile(strFileName, this.DEFAULT_DB_SERVER_IP + @"\\" + this.DEFAULT_DB_INSTANCE, this.OSP.DBServerIP);
                        else
                        {
                            base.ReplaceInFile(strFileName, this.DEFAULT_DB_SERVER_IP, this.OSP.DBServerIP);
                            base.ReplaceInFile(strFileName, this.DEFAULT_DB_INSTANCE, this.OSP.SqlServerInstanceName);
                        }

                        base.ReplaceInFile(strFileName, this.DEFAULT_OMN_SERVER_NAME, this.OSP.OmniaDBName);
                        base.ReplaceInFile(strFileName, this.DEFAULT_MST_SERVER_NAME, this.OSP.MisticDBName);
                        base.ReplaceInFile(strFileName, this.DEFAULT_BRK_SERVER_TYPE, this.OSP.BrokerServerType);
                        base.ReplaceInFile(strFileName, this.DEFAULT_BRK_SERVER_IP, this.OSP.BrokerServerIP);
                        base.ReplaceInFile(strFileName, this.DEFAULT_KST_SERVER_IP, this.OSP.KstServerIP);
                        base.ReplaceInFile(strFileName, this.DEFAULT_KST_SERVER_PORT, this.OSP.KstServerPort);
                        

                        Log(string.Format("End of the {0} file setting", strFileName));

                    }
                    catch (Exception ex)
                    {
                        string strLogMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strFileName, ex.ToString());
                        Log(strLogMessage);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        #endregion

        #endregion

        #endregion


    }
}
