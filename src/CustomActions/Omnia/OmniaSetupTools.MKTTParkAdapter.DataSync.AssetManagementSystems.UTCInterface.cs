/*
 * Installer custom actions for four Omnia microservice groups: the MKTTParkAdapter, the DataSync
 * core services (AssetManager, LockManager, OfflineManager), the ServiceRequestFaultAdapter and
 * UTCInterface. Each group follows the same cycle. Its zips are extracted under OSP.TargetDir,
 * placeholder tokens in every *settings.json are replaced with values held on OSP, and Windows
 * services are registered for any executables found. Settings from a previous backup are then
 * merged back in. On upgrade or uninstall, the group's folders are first copied under a backup
 * directory. That directory is saved to the registry so a later UpdateActions call can find it and
 * copy the old settings back.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region OmniaMKTTParkAdapter


        /// <summary>
        /// Replaces the installer's default placeholder tokens in every *settings.json under
        /// strTargetDir with the values configured on OSP. A failure in one file is logged and the
        /// loop moves on to the next file. Any replacements already made in the failing file stay
        /// in place.
        /// </summary>
        private void OmniaMKTTParkAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // A null path passes the empty-string test, but Directory.Exists returns false for
            // null, so it falls through to the warning branch instead of throwing.
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir) == true)
            {
                // The pattern matches any file name ending in "settings.json", such as
                // "appsettings.json", in the folder and every subfolder. A name like
                // "appsettings.Development.json" does not end that way and is not touched.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string strIniFile in files)
                {
                    // Each file has its own try block, so one unreadable or locked file does not
                    // stop the remaining files from being configured.
                    try
                    {
                        Log(string.Format("Set {0} file", strIniFile));

                        ReplaceInFile(strIniFile, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // The SQL Server address is written in one of two forms. With no named
                        // instance, the whole "ip\\instance" token is collapsed to the bare server
                        // IP. With an instance, the IP and instance tokens are replaced
                        // separately.
                        if (String.IsNullOrEmpty(OSP.SqlServerInstanceName) == true)
                        {
                            // The C# literal "\\\\" is two backslash characters, which is how a
                            // single backslash appears inside a JSON string. The file must
                            // therefore hold IP, two backslashes, then instance for this match to
                            // hit. In this branch an IP placeholder that appears on its own,
                            // without the instance after it, is left unchanged.
                            ReplaceInFile(strIniFile, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            // With a named instance the backslash between the tokens is kept, so
                            // "IP\\INSTANCE" becomes "serverIP\\instanceName" in the JSON text.
                            ReplaceInFile(strIniFile, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(strIniFile, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        ReplaceInFile(strIniFile, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(strIniFile, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        // PostgreSQL, Redis and message-broker endpoints are substituted the same
                        // way, one token at a time. Each ReplaceInFile call is a separate pass
                        // over the file.
                        ReplaceInFile(strIniFile, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(strIniFile, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(strIniFile, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);
                        ReplaceInFile(strIniFile, DEFAULT_REDIS_IP, OSP.RedisIP);

                        ReplaceInFile(strIniFile, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(strIniFile, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        Log(string.Format("End of the {0} file setting", strIniFile));
                    }
                    catch (Exception ex)
                    {
                        // ex.ToString() is logged here, so the stack trace is kept in the log, not
                        // just the message.
                        string strLogMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strIniFile, ex.ToString());
                        Log(strLogMsg);
                    }
                }

            }
            else
            {
                // A missing folder is only logged as a warning, so a package without this adapter
                // does not abort the install.
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }

        }

        /// <summary>
        /// Builds the adapter folder from OSP.TargetDir by plain concatenation. TargetDir is
        /// expected to end with a separator: "C:\Omnia\" gives
        /// "C:\Omnia\Microservices\Adapters\MKTTParkAdapter".
        /// </summary>
        private void OmniaMKTTParkAdapter_SetFileConfig()
        {

            string MicroservicesDir = OSP.TargetDir + "Microservices";
            string AdaptersDir = MicroservicesDir + "\\Adapters";
            string DataSyncDir = AdaptersDir + "\\MKTTParkAdapter";

            OmniaMKTTParkAdapter_SetFileJsonConfig(DataSyncDir);
        }

        /// <summary>
        /// Order matters. Placeholders are filled in the freshly extracted files first, then the
        /// services are registered, and the update step runs last so it works on files that are
        /// already configured.
        /// </summary>
        public void OmniaMKTTParkAdapter_CommitActions()
        {
            OmniaMKTTParkAdapter_SetFileConfig();
            OmniaMKTTParkAdapter_RegisterWinServices();
            OmniaMKTTParkAdapter_UpdateActions();
        }

        /// <summary>
        /// Removes the adapter's whole folder tree. Any settings kept must have been copied out
        /// beforehand, which is why the uninstall sequence backs up first.
        /// </summary>
        public void OmniaMKTTParkAdapter_DeleteWorkingDirectories()
        {
            string MicroservicesDir = OSP.TargetDir + "\\Microservices";
            string AdaptersDir = MicroservicesDir + "\\Adapters";
            string DataSyncDir = AdaptersDir + "\\MKTTParkAdapter";
            DeletePathRecursively(DataSyncDir, true);
        }

        /// <summary>
        /// Runs backup, service removal and folder deletion in that order. The backup has to copy
        /// the folder before DeleteWorkingDirectories removes it, and the service is unregistered
        /// before its files are deleted.
        /// </summary>
        public void OmniaMKTTParkAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia MKTTParkAdapter Uninstall actions START");

            OmniaMKTTParkAdapter_BackupBeforeUninstall();
            OmniaMKTTParkAdapter_UnregisterWinServices();
            OmniaMKTTParkAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia MKTTParkAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion



        #region OmniaDataSync

        /// <summary>
        /// Extracts the DataSync and StatusMapViewer zips next to themselves and returns false if
        /// any extraction failed or an exception occurred. When bShowMessageAndThrowException is
        /// true, a failure also shows a dialog and throws InstallException to stop the installer.
        /// </summary>
        public bool OmniaDataSync_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool res = true;
            // The existing services are unregistered before extraction begins, so their folders
            // are overwritten with no service still registered against them.
            OmniaDataSync_UnregisterWinServices();

            try
            {
                #region INIZIO PREPARAZIONE VARIABILI
                // The three Core zips live in Microservices\Core, while StatusMapViewer.zip sits
                // in Utils. Each zip is extracted into the folder it sits in.
                string strMicroservicesDir = OSP.TargetDir + "\\Microservices";
                string MicroservicesDir = OSP.TargetDir + "\\Microservices";
                string CoreMicroservicesDir = MicroservicesDir + "\\Core";
                string UtilsDir = OSP.TargetDir + "\\Utils";
                string strAssetManagerZFilename = CoreMicroservicesDir + "\\AssetManager.zip";
                string strLockManagerZFilename = CoreMicroservicesDir + "\\LockManager.zip";
                string strOfflineManagerZFilename = CoreMicroservicesDir + "\\OfflineManager.zip";
                string strStatusMapViewerZFilename = UtilsDir + "\\StatusMapViewer.zip";
                #endregion

                List<string> strFiles = new List<string>();
                strFiles.Add(strAssetManagerZFilename);
                strFiles.Add(strLockManagerZFilename);
                strFiles.Add(strOfflineManagerZFilename);
                strFiles.Add(strStatusMapViewerZFilename);

                foreach (string strFile in strFiles)
                {
                    // A zip that is not present is skipped and does not count as a failure. If
                    // none of the four exist, the method returns true.
                    if (File.Exists(strFile) == true)
                    {
                        // The destination is the zip's own directory, so Core\AssetManager.zip
                        // expands inside Core.
                        if (!base.UnZipFiles(strFile, Path.GetDirectoryName(strFile)))
                        {
                            res = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so any zips after the failing one are not extracted
                // in this call.
                res = false;
                string strLogMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strLogMessage);
            }

            // With the flag false, the caller only gets the boolean back and decides what to do.
            if (bShowMessageAndThrowException == true && res == false)
            {
                string txtHint = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(txtHint, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                // Throwing InstallException after the dialog makes the installer treat the step as
                // failed.
                throw new InstallException(txtHint);
            }

            return res;
        }

        /// <summary>
        /// Copies the three DataSync service folders from TargetDir\Microservices\Core into the
        /// same relative path under a new backup directory, and returns that directory. The backup
        /// path is stored on OSP and in the registry, which is where UpdateActions later reads it.
        /// </summary>
        public string OmniaDataSync_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            #region Backup

            string backupDir = GetBackupDir(iInstallationType);
            // The start time of the operation is written as zero-padded day/month/year with
            // 24-hour time. In .NET, "/" in a custom format becomes the current culture's date
            // separator.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = backupDir;
            // Persisting BackupDir here is what lets OmniaDataSync_UpdateActions find the backup
            // through GetBackupDirFromRegistry later on.
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            // The backup mirrors the installed layout, so
            // TargetDir\Microservices\Core\AssetManager maps to
            // backupDir\Microservices\Core\AssetManager.
            string strMicroservicesDirRoot = OSP.TargetDir + "Microservices" + "\\" + "Core";
            string strbackupMicroservicesDirRoot = backupDir + "\\" + "Microservices" + "\\" + "Core";

            string strDataSyncMSAssetManagerDirRoot = strMicroservicesDirRoot + "\\" + "AssetManager";
            string strDataSyncMSLockManagerDirRoot = strMicroservicesDirRoot + "\\" + "LockManager";
            string strDataSyncMSOfflineManagerDirRoot = strMicroservicesDirRoot + "\\" + "OfflineManager";

            string strDataSyncMSAssetManagerDir = strbackupMicroservicesDirRoot + "\\" + "AssetManager";
            string strDataSyncMSLockManagerDir = strbackupMicroservicesDirRoot + "\\" + "LockManager";
            string strDataSyncMSOfflineManagerDir = strbackupMicroservicesDirRoot + "\\" + "OfflineManager";

            CopyDirectory(strDataSyncMSAssetManagerDirRoot, strDataSyncMSAssetManagerDir);
            CopyDirectory(strDataSyncMSLockManagerDirRoot, strDataSyncMSLockManagerDir);
            CopyDirectory(strDataSyncMSOfflineManagerDirRoot, strDataSyncMSOfflineManagerDir);
            #endregion


            return backupDir;
        }

        /// <summary>
        /// Before uninstalling, backs up the DataSync folders unless GetInstallationType reports a
        /// new installation. It then moves this product's setup log files from its custom-actions
        /// folder into the backup.
        /// </summary>
        public void OmniaDataSync_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            // Passes false for bNewInstall, so the installation type is decided by
            // GetInstallationType's own checks and not forced to new.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);


            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string backupDir = OmniaDataSync_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                // bNewInstall is never changed after being set to false, so whenever a backup is
                // made the log files are moved as well.
                if (bNewInstall == false)
                {
                    string CustomActionsDir = OSP.TargetDir + "Installer\\" + "OmniaSetupDataSyncCustomActions";
                    // Matches any file whose name ends with "_" followed by the
                    // MS_DATA_SYNC_SETUP_PRODUCT_LOG value.
                    string fileSearchPattern = String.Format("*_{0}", MS_DATA_SYNC_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(CustomActionsDir, backupDir, fileSearchPattern, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Records the operation start time as the last product update in the registry, but only
        /// when the installation is not new.
        /// </summary>
        public void OmniaDataSync_SetUpdateInfo(bool bNewInstall)
        {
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

        /// <summary>
        /// Removes the three DataSync services by the same names RegisterWinServices uses, passing
        /// the Installer folder under TargetDir.
        /// </summary>
        private void OmniaDataSync_UnregisterWinServices()
        {
            Log(string.Format("Data Sync Services uninstall"));
            string installer = OSP.TargetDir + "Installer";

            //---------------------------------------------------------------------------------
            UnregisterService("AssetManager", installer);
            UnregisterService("LockManager", installer);
            UnregisterService("OfflineManager", installer);
        }

        /// <summary>
        /// Registers a Windows service for each DataSync executable that exists and applies default
        /// recovery options to it. A service whose .exe is missing is skipped with nothing logged.
        /// </summary>
        private void OmniaDataSync_RegisterWinServices()
        {
            Log(string.Format("Data Sync Services Install"));
            string installer = OSP.TargetDir + "Installer";
            string strTargetDir = OSP.TargetDir;
            string microservicesDir = strTargetDir + "Microservices";
            string coreMicroserviceDir = microservicesDir + "\\" + "Core";

            //---------------------------------------------------------------------------------
            //ASSET MANAGER
            string assetManagerMSDir = coreMicroserviceDir + "\\" + "AssetManager";
            string coreAssetManagerMSExecutable = assetManagerMSDir + "\\" + "AssetManager.exe";

            // Registering only when the executable is present keeps a partial package from
            // creating a service that points at a missing file.
            if(File.Exists(coreAssetManagerMSExecutable))
            {
                RegisterService("AssetManager", "Omnia Data Sync - AssetManager", "Omnia Microservice AssetManager Service", coreAssetManagerMSExecutable);
                // Recovery options are set by the same service name passed to RegisterService, so
                // both names must stay in step.
                RegisterService_SetRecoveryOptionsDefault("AssetManager");
            }


            //---------------------------------------------------------------------------------
            //LOCK MANAGER
            string lockManagerMSDir = coreMicroserviceDir + "\\" + "LockManager";
            string coreLockManagerMSExecutable = lockManagerMSDir + "\\" + "LockManager.exe";

            if (File.Exists(coreLockManagerMSExecutable))
            {
                RegisterService("LockManager", "Omnia Data Sync - LockManager", "Omnia Microservice LockManager Service", coreLockManagerMSExecutable);
                RegisterService_SetRecoveryOptionsDefault("LockManager");
            }

            //---------------------------------------------------------------------------------
            //OFFLINE MANAGER
            string offlineManagerMSDir = coreMicroserviceDir + "\\" + "OfflineManager";
            string coreOfflineManagerMSExecutable = offlineManagerMSDir + "\\" + "OfflineManager.exe";

            if (File.Exists(coreOfflineManagerMSExecutable))
            {
                RegisterService("OfflineManager", "Omnia Data Sync - OfflineManager", "Omnia Microservice OfflineManager Service", coreOfflineManagerMSExecutable);
                RegisterService_SetRecoveryOptionsDefault("OfflineManager");
            }
        }

        /// <summary>
        /// Compares the *settings.json files of a backup folder with those of the newly installed
        /// folder and copies the backed-up data into the target. Missing folders and exceptions are
        /// logged and never thrown.
        /// </summary>
        public void UpdateFileConfigJsonDS(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // The backup folder is checked first. When both folders are missing, only "Backup
            // directory NOT FOUND" is logged.
            if (Directory.Exists(strIniBackupDirectory) == true)
            {
                if (Directory.Exists(strIniTargetDirectory) == true)
                {
                    try
                    {
                        #region Compare Files for UNEXPECTED Data

                        // Compare receives the target folder, then the backup folder, then the
                        // filename filter. It returns a results object whose summary is written to
                        // the log.
                        FileConfigJsonDataParser FileConfigJsonDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults FileConfigJsonDataCompareResults = FileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(FileConfigJsonDataCompareResults.GetStringInfo());

                        // The handler is attached before the copy step, so log notifications
                        // raised during CopyBackupDirDataToTargetDirData reach
                        // HandleNotify_JsonLogEvent.
                        FileConfigJsonDataCompareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        if (FileConfigJsonDataCompareResults != null)
                            FileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged here, unlike the setting methods, which log
                        // the full exception text.
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string txtLogMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(txtLogMessage);
                }
            }
            else
            {
                string txtLogMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(txtLogMessage);
            }

        }

        /// <summary>
        /// Runs after installation. It removes an older DataSync service folder if one exists, then
        /// merges settings from the backup recorded in the registry into each of the three current
        /// DataSync services.
        /// </summary>
        public void OmniaDataSync_UpdateActions()
        {
            #region Actions

            Log("Update actions");

            string strDataSyncMicroserviceDir = OSP.TargetDir + "Microservices" + "\\" + "Core" + "\\" + "DataSync";

            // A Core\DataSync folder is removed during update. Its service is unregistered first,
            // then the whole folder is deleted.
            if (Directory.Exists(strDataSyncMicroserviceDir) == true)
            {
                string installer = OSP.TargetDir + "Installer";
                UnregisterService("DataSync", installer);

                DeletePathRecursively(strDataSyncMicroserviceDir, true);
            }


            //update config file
            bool bBackupDirFound = OSP.GetBackupDirFromRegistry();
            // When no backup directory is found in the registry, the run is treated as a new
            // installation and no settings are merged.
            if (bBackupDirFound == true)
            {
                // A registry entry that is present but blank is logged separately from a missing
                // entry.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strMicroservicesBackupDirRoot = OSP.BackupDir + "\\" + "Microservices" + "\\" + "Core";
                    string strMicroservicesTargetDirRoot = OSP.TargetDir + "Microservices" + "\\" + "Core";

                    string strDataSyncAssetMSTargetDir = strMicroservicesTargetDirRoot + "\\" + "AssetManager";
                    string strDataSyncLockMSTargetDir = strMicroservicesTargetDirRoot + "\\" + "LockManager";
                    string strDataSyncOfflineMSTargetDir = strMicroservicesTargetDirRoot + "\\" + "OfflineManager";

                    string strDataSyncAssetMSBackupDir = strMicroservicesBackupDirRoot + "\\" + "AssetManager";
                    string strDataSyncLockMSBackupDir = strMicroservicesBackupDirRoot + "\\" + "LockManager";
                    string strDataSyncOfflineMSBackupDir = strMicroservicesBackupDirRoot + "\\" + "OfflineManager";


                    // Each service is merged on its own, so a missing backup for one service does
                    // not block the other two.
                    UpdateFileConfigJsonDS(strDataSyncAssetMSTargetDir, strDataSyncAssetMSBackupDir, "*settings.json");
                    UpdateFileConfigJsonDS(strDataSyncLockMSTargetDir, strDataSyncLockMSBackupDir, "*settings.json");
                    UpdateFileConfigJsonDS(strDataSyncOfflineMSTargetDir, strDataSyncOfflineMSBackupDir, "*settings.json");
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

            #endregion
        }

        /// <summary>
        /// Does the same token replacement as the MKTTParkAdapter version, covering the SQL Server,
        /// named-instance, PostgreSQL, Redis and broker placeholders, for one DataSync service
        /// folder.
        /// </summary>
        private void OmniaDataSync_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir) == true)
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string strIniFile in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", strIniFile));

                        ReplaceInFile(strIniFile, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        if (String.IsNullOrEmpty(OSP.SqlServerInstanceName) == true)
                        {
                            // Without an instance name, the combined "ip\\instance" token, written
                            // in the file with an escaped JSON backslash, becomes just the server
                            // IP.
                            ReplaceInFile(strIniFile, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(strIniFile, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(strIniFile, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        ReplaceInFile(strIniFile, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(strIniFile, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        ReplaceInFile(strIniFile, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(strIniFile, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(strIniFile, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);
                        ReplaceInFile(strIniFile, DEFAULT_REDIS_IP, OSP.RedisIP);

                        ReplaceInFile(strIniFile, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(strIniFile, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        Log(string.Format("End of the {0} file setting", strIniFile));
                    }
                    catch (Exception ex)
                    {
                        string strLogMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strIniFile, ex.ToString());
                        Log(strLogMsg);
                    }
                }

            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }

        }

        /// <summary>
        /// Applies placeholder replacement to each of the three DataSync service folders under
        /// TargetDir\Microservices\Core. A missing folder only produces a warning.
        /// </summary>
        private void OmniaDataSync_SetFileConfig()
        {

            string MicroservicesDir = OSP.TargetDir + "Microservices";
            string coreMicroserviceDir = MicroservicesDir + "\\" + "Core";

            string DataSyncAssetManagerDir = coreMicroserviceDir + "\\" + "AssetManager";
            string DataSyncLockManagerDir = coreMicroserviceDir + "\\" + "LockManager";
            string DataSyncOfflineManagerDir = coreMicroserviceDir + "\\" + "OfflineManager";

            OmniaDataSync_SetFileJsonConfig(DataSyncAssetManagerDir);
            OmniaDataSync_SetFileJsonConfig(DataSyncLockManagerDir);
            OmniaDataSync_SetFileJsonConfig(DataSyncOfflineManagerDir);
        }

        /// <summary>
        /// Placeholder replacement comes before registration and the backup merge. That way
        /// whatever the merge copies from the backup is applied on top of the already-substituted
        /// files.
        /// </summary>
        public void OmniaDataSync_CommitActions()
        {
            OmniaDataSync_SetFileConfig();
            OmniaDataSync_RegisterWinServices();
            OmniaDataSync_UpdateActions();
        }

        /// <summary>
        /// Deletes the three DataSync service folders under Microservices\Core. The Core folder
        /// itself and any zip files in it are not removed here.
        /// </summary>
        public void OmniaDataSync_DeleteWorkingDirectories()
        {
            string MicroservicesDir = OSP.TargetDir + "\\Microservices";
            string strMicroservicesDirRoot = OSP.TargetDir + "\\Microservices";
            string strDataSyncAssetMSServiceDirRoot = strMicroservicesDirRoot + "\\" + "Core" + "\\" + "AssetManager";
            string strDataSyncLockMSServiceDirRoot = strMicroservicesDirRoot + "\\" + "Core" + "\\" + "LockManager";
            string strDataSyncOfflineMSServiceDirRoot = strMicroservicesDirRoot + "\\" + "Core" + "\\" + "OfflineManager";


            DeletePathRecursively(strDataSyncAssetMSServiceDirRoot, true);
            DeletePathRecursively(strDataSyncLockMSServiceDirRoot, true);
            DeletePathRecursively(strDataSyncOfflineMSServiceDirRoot, true);
        }

        /// <summary>
        /// Backs up, unregisters and deletes in that order, so the service folders are copied
        /// before they are removed.
        /// </summary>
        public void OmniaDataSync_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia DataSync Uninstall actions START");

            OmniaDataSync_BackupBeforeUninstall();
            OmniaDataSync_UnregisterWinServices();
            OmniaDataSync_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia DataSync Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion



        #region OmniaAssetManagementSystems

        /// <summary>
        /// Extracts ServiceRequestFaultAdapter.zip in Microservices\Adapters after unregistering
        /// its service. It uses the same return, dialog and exception rules as the DataSync
        /// version.
        /// </summary>
        public bool OmniaAssetManagementSystems_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool res = true;
            OmniaAssetManagementSystems_UnregisterWinServices();

            try
            {
                #region INIZIO PREPARAZIONE VARIABILI
                string strMicroservicesDir = OSP.TargetDir + "\\Microservices";
                string MicroservicesDir = OSP.TargetDir + "\\Microservices";
                string AdaptersMicroservicesDir = MicroservicesDir + "\\Adapters";
                string strServiceRequestFaultAdapterZFilename = AdaptersMicroservicesDir + "\\ServiceRequestFaultAdapter.zip";
                #endregion

                List<string> strFiles = new List<string>();
                // The list holds a single zip, but the loop shape is kept so other adapters could
                // be added as more entries.
                strFiles.Add(strServiceRequestFaultAdapterZFilename);

                foreach (string strFile in strFiles)
                {
                    if (File.Exists(strFile) == true)
                    {
                        if (!base.UnZipFiles(strFile, Path.GetDirectoryName(strFile)))
                        {
                            res = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                res = false;
                string strLogMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strLogMessage);
            }

            if (bShowMessageAndThrowException == true && res == false)
            {
                string txtHint = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(txtHint, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                throw new InstallException(txtHint);
            }

            return res;
        }

        /// <summary>
        /// Returns only the step count for the Microservices folder. The size result goes into a
        /// local preset to -1 and is thrown away.
        /// </summary>
        public void OmniaAssetManagementSystems_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaAssetManagementSystems_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// Resets iStep to zero, then lets GetDimAndStep fill lDim and iStep for the whole
        /// Microservices folder under strOmniaNetDirRoot, not just the adapter. strOmniaNetDirRoot
        /// must end with a separator for the path to join correctly.
        /// </summary>
        public void OmniaAssetManagementSystems_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            iStep = 0;

            string strMicroservicesDir = strOmniaNetDirRoot + "Microservices";

            GetDimAndStep(strMicroservicesDir, ref lDim, ref iStep);
        }

        /// <summary>
        /// Backs up the ServiceRequestFaultAdapter folder into backupDir\Microservices\Adapters. It
        /// records the backup directory and update time on OSP and stores the backup directory in
        /// the registry, just as the DataSync backup does.
        /// </summary>
        public string OmniaAssetManagementSystems_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            #region Backup

            string backupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = backupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strMicroservicesDirRoot = OSP.TargetDir + "Microservices";
            string strbackupMicroservicesDirRoot = backupDir + "\\" + "Microservices";

            string strServiceRequestFaultMSDirRoot = strMicroservicesDirRoot + "\\" + "Adapters" + "\\" + "ServiceRequestFaultAdapter";
            string strServiceRequestFaultMSDir = strbackupMicroservicesDirRoot + "\\" + "Adapters" + "\\" + "ServiceRequestFaultAdapter";

            // Only the adapter folder is copied here, not the rest of the Adapters folder.
            CopyDirectory(strServiceRequestFaultMSDirRoot, strServiceRequestFaultMSDir);
            #endregion


            return backupDir;
        }

        /// <summary>
        /// Backs up the adapter unless this is a new installation, then moves this product's setup
        /// logs from its custom-actions folder into the backup.
        /// </summary>
        public void OmniaAssetManagementSystems_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);


            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string backupDir = OmniaAssetManagementSystems_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                if (bNewInstall == false)
                {
                    string CustomActionsDir = OSP.TargetDir + "Installer\\" + "OmniaSetupAssetManagementSystemsCustomActions";
                    // The pattern picks up files ending in "_" plus the MS_AMS_SETUP_PRODUCT_LOG
                    // value.
                    string fileSearchPattern = String.Format("*_{0}", MS_AMS_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(CustomActionsDir, backupDir, fileSearchPattern, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Writes the operation start time as the last update in the registry, but only for
        /// installation types other than new.
        /// </summary>
        public void OmniaAssetManagementSystems_SetUpdateInfo(bool bNewInstall)
        {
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

        /// <summary>
        /// Unregisters the adapter service by the same name used when it is registered.
        /// </summary>
        private void OmniaAssetManagementSystems_UnregisterWinServices()
        {
            Log(string.Format("ServiceRequestFaultAdapter Services uninstall"));
            string installer = OSP.TargetDir + "Installer";

            //---------------------------------------------------------------------------------
            UnregisterService("ServiceRequestFaultAdapter", installer);
        }

        /// <summary>
        /// Registers the ServiceRequestFaultAdapter service only if its executable exists, then
        /// applies the default recovery options.
        /// </summary>
        private void OmniaAssetManagementSystems_RegisterWinServices()
        {
            Log(string.Format("ServiceRequestFaultAdapter Services Install"));
            string installer = OSP.TargetDir + "Installer";
            string strTargetDir = OSP.TargetDir;
            string microservicesDir = strTargetDir + "Microservices";
            string adapterMicroserviceDir = microservicesDir + "\\" + "Adapters";

            //---------------------------------------------------------------------------------
            //ASSET MANAGEMENT SYSTEM -> ServiceRequestFaultAdapter
            string serviceRequestFaultAdapterMSDir = adapterMicroserviceDir + "\\" + "ServiceRequestFaultAdapter";
            string serviceRequestFaultAdapterMSExecutable = serviceRequestFaultAdapterMSDir + "\\" + "ServiceRequestFaultAdapter.exe";

            if (File.Exists(serviceRequestFaultAdapterMSExecutable))
            {
                RegisterService("ServiceRequestFaultAdapter", "Omnia Microservice - ServiceRequestFaultAdapter", "Omnia Microservice ServiceRequestFaultAdapter Service", serviceRequestFaultAdapterMSExecutable);
                RegisterService_SetRecoveryOptionsDefault("ServiceRequestFaultAdapter");
            }
        }

        /// <summary>
        /// Same compare-and-copy flow as UpdateFileConfigJsonDS: backup folder checked first, then
        /// the target, with the comparison summary logged and backed-up data copied into the target
        /// files.
        /// </summary>
        public void UpdateFileConfigJsonServiceRequestFaultAdapter(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory) == true)
            {
                if (Directory.Exists(strIniTargetDirectory) == true)
                {
                    try
                    {
                        #region Compare Files for UNEXPECTED Data

                        FileConfigJsonDataParser FileConfigJsonDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults FileConfigJsonDataCompareResults = FileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(FileConfigJsonDataCompareResults.GetStringInfo());

                        // Subscribing before the copy lets the copy step's log notifications go
                        // through HandleNotify_JsonLogEvent.
                        FileConfigJsonDataCompareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        if (FileConfigJsonDataCompareResults != null)
                            FileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string txtLogMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(txtLogMessage);
                }
            }
            else
            {
                string txtLogMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(txtLogMessage);
            }

        }

        /// <summary>
        /// Reads the backup directory from the registry and, if it is set, merges the adapter's
        /// backed-up *settings.json data into the installed adapter folder. Otherwise it only logs.
        /// </summary>
        public void OmniaAssetManagementSystems_UpdateActions()
        {
            #region Actions

            Log("Update actions");

            //update config file
            bool bBackupDirFound = OSP.GetBackupDirFromRegistry();
            if (bBackupDirFound == true)
            {
                // A registry value that exists but is whitespace-only counts as "not defined", and
                // no merge is attempted.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strMicroservicesBackupDirRoot = OSP.BackupDir + "\\" + "Microservices" + "\\" + "Adapters";
                    string strMicroservicesTargetDirRoot = OSP.TargetDir + "Microservices" + "\\" + "Adapters";

                    string strServiceRequestFaultAdapterMSTargetDir = strMicroservicesTargetDirRoot + "\\" + "ServiceRequestFaultAdapter";
                    string strServiceRequestFaultAdapterMSBackupDir = strMicroservicesBackupDirRoot + "\\" + "ServiceRequestFaultAdapter";

                    UpdateFileConfigJsonServiceRequestFaultAdapter(strServiceRequestFaultAdapterMSTargetDir, strServiceRequestFaultAdapterMSBackupDir, "*settings.json");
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

            #endregion
        }

        /// <summary>
        /// For this adapter only one placeholder is replaced, the Omnia server REST interface IP.
        /// Every other token in its settings files is left as shipped.
        /// </summary>
        private void OmniaAssetManagementSystems_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir) == true)
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string strIniFile in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", strIniFile));

                        // The replacement is applied to every matching settings file in the folder
                        // tree, subfolders included.
                        ReplaceInFile(strIniFile, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                        Log(string.Format("End of the {0} file setting", strIniFile));
                    }
                    catch (Exception ex)
                    {
                        string strLogMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strIniFile, ex.ToString());
                        Log(strLogMsg);
                    }
                }

            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }

        }

        /// <summary>
        /// Points placeholder replacement at
        /// TargetDir\Microservices\Adapters\ServiceRequestFaultAdapter. This relies on TargetDir
        /// ending with a separator.
        /// </summary>
        private void OmniaAssetManagementSystems_SetFileConfig()
        {

            string AdaptersDir = OSP.TargetDir + "Microservices" + "\\" + "Adapters";
            string ServiceRequestFaultAdapterDir = AdaptersDir + "\\" + "ServiceRequestFaultAdapter";

            OmniaAssetManagementSystems_SetFileJsonConfig(ServiceRequestFaultAdapterDir);
        }

        /// <summary>
        /// Fills placeholders first, registers the service next, and merges backed-up settings
        /// last, as the other product groups do.
        /// </summary>
        public void OmniaAssetManagementSystems_CommitActions()
        {
            OmniaAssetManagementSystems_SetFileConfig();
            OmniaAssetManagementSystems_RegisterWinServices();
            OmniaAssetManagementSystems_UpdateActions();
        }

        /// <summary>
        /// Deletes only the ServiceRequestFaultAdapter folder tree under Microservices\Adapters.
        /// </summary>
        public void OmniaAssetManagementSystems_DeleteWorkingDirectories()
        {
            string MicroservicesDir = OSP.TargetDir + "\\Microservices";
            string strMicroservicesDirRoot = OSP.TargetDir + "\\Microservices";
            string strServiceRequestFaultAdapterMSServiceDirRoot = strMicroservicesDirRoot + "\\" + "Adapters" + "\\" + "ServiceRequestFaultAdapter";


            DeletePathRecursively(strServiceRequestFaultAdapterMSServiceDirRoot, true);
        }

        /// <summary>
        /// The backup runs before the folder is deleted, so the adapter's settings can be restored
        /// on a later update.
        /// </summary>
        public void OmniaAssetManagementSystems_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia AssetManagementSystems Uninstall actions START");

            OmniaAssetManagementSystems_BackupBeforeUninstall();
            OmniaAssetManagementSystems_UnregisterWinServices();
            OmniaAssetManagementSystems_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia AssetManagementSystems Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion


        #region OmniaUTCInterface

        /// <summary>
        /// Unregisters the UTCInterface service, then extracts Core\UTCInterface.zip into Core. It
        /// uses the same failure, dialog and exception rules as the other CheckUnzip methods.
        /// </summary>
        public bool OmniaUTCInterface_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool res = true;
            OmniaUTCInterface_UnregisterWinServices();

            try
            {
                #region INIZIO PREPARAZIONE VARIABILI
                string strMicroservicesDir = OSP.TargetDir + "\\Microservices";
                string MicroservicesDir = OSP.TargetDir + "\\Microservices";
                string CoreMicroservicesDir = MicroservicesDir + "\\Core";
                string strUTCInterfaceZFilename = CoreMicroservicesDir + "\\UTCInterface.zip";
                #endregion

                List<string> strFiles = new List<string>();
                // Only one zip is listed. If it is absent, the method returns true with nothing
                // extracted.
                strFiles.Add(strUTCInterfaceZFilename);

                foreach (string strFile in strFiles)
                {
                    if (File.Exists(strFile) == true)
                    {
                        if (!base.UnZipFiles(strFile, Path.GetDirectoryName(strFile)))
                        {
                            res = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                res = false;
                string strLogMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strLogMessage);
            }

            if (bShowMessageAndThrowException == true && res == false)
            {
                string txtHint = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(txtHint, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                throw new InstallException(txtHint);
            }

            return res;
        }

        /// <summary>
        /// Copies Microservices\Core\UTCInterface into the same relative path under the backup
        /// directory. It also stores the backup directory and update time on OSP and writes the
        /// directory to the registry for a later update step.
        /// </summary>
        public string OmniaUTCInterface_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            #region Backup

            string backupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = backupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strMicroservicesDirRoot = OSP.TargetDir + "Microservices" + "\\" + "Core";
            string strbackupMicroservicesDirRoot = backupDir + "\\" + "Microservices" + "\\" + "Core";

            string strUTCInterfaceMSDirRoot = strMicroservicesDirRoot + "\\" + "UTCInterface";
            string strUTCInterfaceMSDir = strbackupMicroservicesDirRoot + "\\" + "UTCInterface";

            CopyDirectory(strUTCInterfaceMSDirRoot, strUTCInterfaceMSDir);
            #endregion


            return backupDir;
        }

        /// <summary>
        /// Backs up UTCInterface unless this is a new installation. bNewInstall stays false, so
        /// after a backup the product's setup logs are always moved as well.
        /// </summary>
        public void OmniaUTCInterface_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);


            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string backupDir = OmniaUTCInterface_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                if (bNewInstall == false)
                {
                    // Log files are taken from the UTCInterface custom-actions folder and matched
                    // by "_" plus the MS_UTCI_SETUP_PRODUCT_LOG value.
                    string CustomActionsDir = OSP.TargetDir + "Installer\\" + "OmniaSetupUTCInterfaceCustomActions";
                    string fileSearchPattern = String.Format("*_{0}", MS_UTCI_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(CustomActionsDir, backupDir, fileSearchPattern, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Stores the last update time in the registry only when GetInstallationType does not
        /// report a new installation.
        /// </summary>
        public void OmniaUTCInterface_SetUpdateInfo(bool bNewInstall)
        {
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

        /// <summary>
        /// Removes the service named "UTCInterface", the same name RegisterWinServices registers.
        /// </summary>
        private void OmniaUTCInterface_UnregisterWinServices()
        {
            Log(string.Format("WorkFlow Manager Services uninstall"));
            string installer = OSP.TargetDir + "Installer";

            //---------------------------------------------------------------------------------
            UnregisterService("UTCInterface", installer);
        }

        /// <summary>
        /// Registers the UTCInterface service from Core\UTCInterface\UTCInterface.exe if that file
        /// exists, then applies the default recovery options under the same service name.
        /// </summary>
        private void OmniaUTCInterface_RegisterWinServices()
        {
            Log(string.Format("Data Sync Services Install"));
            string installer = OSP.TargetDir + "Installer";
            string strTargetDir = OSP.TargetDir;
            string microservicesDir = strTargetDir + "Microservices";
            string coreMicroserviceDir = microservicesDir + "\\" + "Core";

            //---------------------------------------------------------------------------------
            //UTCInterface
            string UTCInterfaceMSDir = coreMicroserviceDir + "\\" + "UTCInterface";
            string coreUTCInterfaceMSExecutable = UTCInterfaceMSDir + "\\" + "UTCInterface.exe";

            if (File.Exists(coreUTCInterfaceMSExecutable))
            {
                RegisterService("UTCInterface", "Omnia WorkFlow Manager - UTCInterface", "Omnia Microservice UTCInterface Service", coreUTCInterfaceMSExecutable);
                RegisterService_SetRecoveryOptionsDefault("UTCInterface");
            }
        }



        #endregion



    }
}
