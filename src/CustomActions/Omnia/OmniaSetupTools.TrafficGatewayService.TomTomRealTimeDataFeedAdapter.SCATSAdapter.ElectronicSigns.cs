/*
 * Runs the install, commit, update and uninstall steps for groups of microservices that run as
 * Windows services: TrafficGatewayService and the electronic-signs services under
 * Microservices\Core, and the TomTom feed and SCATS adapters under Microservices\Adapters. Most
 * groups follow the same pattern. CheckUnzip unregisters the group's services and extracts its zip
 * archives in place. CommitActions fills placeholders in each *settings.json, registers each
 * service whose executable exists, then merges settings from the backup directory recorded in the
 * registry. UninstallActions backs up the folders, unregisters the services and deletes the
 * folders. State is shared through OSP (paths, server values, registry access) and
 * _dtStartOperation (the update timestamp); BackupResources stores the backup directory in the
 * registry and UpdateActions reads it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration.Install;
using System.IO.Compression;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using System.Windows.Forms;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    ///================================================================================
    /// <summary>
    /// OmniaSetupTools
    /// </summary>
    ///================================================================================
    public partial class OmniaSetupTools : SetupTools
    {
        /// <summary>
        /// Configuration
        /// </summary>
        #region Configuration

        #region OmniaTrafficGatewayServiceActions
        /// <summary>
        /// sets file config
        /// </summary>
        private void OmniaTrafficGatewayService_SetFileConfig()
        {
            // Builds TargetDir + Microservices\Core\TrafficGatewayService. For example, with
            // TargetDir "D:\Inst\" the settings files are searched under
            // "D:\Inst\Microservices\Core\TrafficGatewayService".
            string strOmniaDir = OSP.TargetDir + "Microservices";
            string strOmniaLegacyDir = strOmniaDir + "\\Core";
            string strOmniaTomTomRealTimeDataFeedAdapter = strOmniaLegacyDir + "\\TrafficGatewayService";
            //config json
            OmniaTrafficGatewayService_SetFileJsonConfig(strOmniaTomTomRealTimeDataFeedAdapter);
        }

        /// <summary>
        /// OmniaTrafficGatewayService_CommitActions
        /// </summary>
        public void OmniaTrafficGatewayService_CommitActions()
        {
            // Order matters. Placeholders in the freshly extracted settings files are filled
            // first, the services are registered next, and only then are values from the backup
            // merged into the target files, so the merge works on files that are already
            // substituted.
            OmniaTrafficGatewayService_SetFileConfig();
            OmniaTrafficGatewayService_RegisterWinServices();
            OmniaTrafficGatewayService_UpdateActions();
        }
        #endregion

        #region TrafficGatewayService Uninstall  Actions
        /// <summary>
        /// OmniaTrafficGatewayService_DeleteWorkingDirectories
        /// </summary>
        public void OmniaTrafficGatewayService_DeleteWorkingDirectories()
        {
            string strOmniaDir = OSP.TargetDir + "\\Microservices";
            string strOmniaLegacyDir = OSP.TargetDir + "\\Microservices";
            string strOmniaLegacyDir_TrafficGatewayService = strOmniaLegacyDir + "\\Core\\TrafficGatewayService";
            // Deletion is recursive, so every file left in the TrafficGatewayService folder,
            // settings included, is removed with it.
            DeletePathRecursively(strOmniaLegacyDir_TrafficGatewayService);
        }

        /// <summary>
        /// OmniaTrafficGatewayService_UninstallActions
        /// </summary>
        public void OmniaTrafficGatewayService_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia TrafficGatewayService Uninstall actions START");

            // The backup must run before deletion, because it copies the working folder into the
            // backup directory; deleting first would leave nothing to copy. The service is
            // unregistered before its folder is removed.
            OmniaTrafficGatewayService_BackupBeforeUninstall();
            OmniaTrafficGatewayService_UnregisterWinServices();
            OmniaTrafficGatewayService_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia TrafficGatewayService Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion
        #endregion

        #region OmniaTomTomRealTimeDataFeedAdapter Actions
        /// <summary>
        /// OmniaTomTomRealTimeDataFeedAdapter_CheckUnzip
        /// </summary>
        public bool OmniaTomTomRealTimeDataFeedAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // bResult starts true and turns false only on a failed extraction or an exception. An
            // archive that does not exist is skipped and does not count as a failure, so a rerun
            // after the zip is gone still returns true.
            bool bResult = true;
            string strName;

            // The service is unregistered before the archive is unpacked. The call sits outside
            // the try block, so an exception thrown here reaches the caller instead of becoming a
            // false result.
            OmniaTomTomRealTimeDataFeedAdapter_UnregisterWinServices();
            try
            {
                string strOmniaDir = OSP.TargetDir + "\\Microservices";
                string strOmniaLegacyDir = strOmniaDir + "\\Adapters";
                string strOmniaTomTomRealTimeDataFeedAdapter = strOmniaLegacyDir + "\\TomTomRealTimeDataFeedAdapter.zip";
                //Files
                List<string> files = new List<string>();
                // One archive is listed for this adapter; the same loop shape handles the
                // multi-archive groups further down.
                files.Add(strOmniaTomTomRealTimeDataFeedAdapter);

                //Unzip files
                foreach (string strFile in files)
                {
                    // Each archive is extracted into the folder that holds it.
                    // Adapters\TomTomRealTimeDataFeedAdapter.zip therefore unpacks into Adapters,
                    // which is where RegisterWinServices looks for
                    // TomTomRealTimeDataFeedAdapter\TomTomRealTimeDataFeedAdapter.exe.
                    if (File.Exists(strFile))
                        if (!UnZipFiles(strFile, Path.GetDirectoryName(strFile)))
                        {
                            bResult = false;
                        }
                }

            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, not the stack trace, and the method still goes on to
                // the flag check below.
                bResult = false;
                strName = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strName);
            }

            // With the flag set, a failure shows an error box and then throws InstallException, so
            // a false return reaches the caller only when no message was requested. A success
            // returns true either way.
            if (bShowMessageAndThrowException && !bResult)
            {
                strName = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strName, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new InstallException(strName);
            }
            return bResult;
        }

        /// <summary>
        /// OmniaTomTomRealTimeDataFeedAdapter_BackupResources
        /// </summary>
        /// <returns>strBackupDir</returns>
        public string OmniaTomTomRealTimeDataFeedAdapter_BackupResources(InstallationType iInstallationType)
        {
            // The backup location is stored in OSP and the registry before anything is copied, so
            // a later UpdateActions can find it through GetBackupDirFromRegistry. Only
            // SetBackupDirInRegistry is called here, whereas SetUpdateInfo calls
            // SetLastProductUpdateInRegistry.
            string strBackupDir = GetBackupDir(iInstallationType);
            // The stamp is day/month/year with 24-hour time. It is taken from _dtStartOperation,
            // so every method here that stamps the date uses the same operation start time.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            // Mirrors the Adapters layout inside the backup directory. TargetDir +
            // Microservices\Adapters\TomTomRealTimeDataFeedAdapter is copied to
            // backupDir\Microservices\Adapters\TomTomRealTimeDataFeedAdapter, the same relative
            // path that UpdateActions rebuilds as its source.
            string strMisticAdapterDir = OSP.TargetDir + "Microservices\\Adapters";
            string strMisticAdapterBackUpDir = strBackupDir + "\\Microservices\\Adapters";

            // OmniaTomTomRealTimeDataFeedAdapter
            string strDirToCopy = strMisticAdapterDir + "\\TomTomRealTimeDataFeedAdapter";
            string strDestDirToCopy = strMisticAdapterBackUpDir + "\\TomTomRealTimeDataFeedAdapter";
            CopyDirectory(strDirToCopy, strDestDirToCopy);

            // The directory is returned so BackupBeforeUninstall can move the setup logs into it.
            return strBackupDir;
        }

        /// <summary>
        /// OmniaTomTomRealTimeDataFeedAdapter_BackupBeforeUninstall
        /// </summary>
        public void OmniaTomTomRealTimeDataFeedAdapter_BackupBeforeUninstall()
        {
            // bNewInstall is false and never changes. So whenever GetInstallationType reports an
            // existing installation, the log move below always runs after the backup.
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Only an existing installation has files to back up. NEW_INSTALLATION just logs and
            // returns without touching the registry.
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaTomTomRealTimeDataFeedAdapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                if (!bNewInstall)
                {
                    //Move Log file
                    string strLogDir = OSP.TargetDir + "Installer\\OmniaSetupTomTomRealTimeDataFeedAdapterCustomActions";
                    // Moves files named "*_" plus the product log name from the adapter's
                    // custom-action log folder into the backup directory, keeping the old setup
                    // logs next to the backed-up files.
                    string strFilter = string.Format("*_{0}", MS_TTRDA_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strLogDir, strBackupDir, strFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// OmniaTomTomRealTimeDataFeedAdapter_SetUpdateInfo
        /// </summary>
        public void OmniaTomTomRealTimeDataFeedAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // Here the caller's flag is passed to GetInstallationType. Only when it reports
            // something other than NEW_INSTALLATION is the start time written to OSP and the
            // registry.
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
        /// OmniaTomTomRealTimeDataFeedAdapter_UnregisterWinServices
        /// </summary>
        private void OmniaTomTomRealTimeDataFeedAdapter_UnregisterWinServices()
        {
            // The service name must match the one RegisterWinServices uses,
            // "TomTomRealTimeDataFeedAdapter", for the registered service to be the one removed.
            // The Installer folder under TargetDir is passed as the setup log directory.
            Log(string.Format("TomTomRealTimeDataFeedAdapter  Microservices uninstall"));

            string strSetupLogDir = OSP.TargetDir + "Installer";
            UnregisterService("TomTomRealTimeDataFeedAdapter", strSetupLogDir);
        }

        /// <summary>
        /// OmniaTomTomRealTimeDataFeedAdapter_RegisterWinService
        /// </summary>
        private void OmniaTomTomRealTimeDataFeedAdapter_RegisterWinServices()
        {
            Log(string.Format("Omnia Core Managers Services Install"));

            string strSetupLogDir = OSP.TargetDir + "Installer";
            //Microservice directory
            string strOmniaDir = OSP.TargetDir;
            string strOmniaMicroservice = strOmniaDir + "Microservices";
            string strOmniaAdapters = strOmniaMicroservice + "\\Adapters";
            string strTomTomRealTimeDataFeedAdapter = strOmniaAdapters + "\\TomTomRealTimeDataFeedAdapter";
            string strTomTomRealTimeDataFeedAdapterExe = strTomTomRealTimeDataFeedAdapter + "\\TomTomRealTimeDataFeedAdapter.exe";
            // Registration happens only if the executable exists, so a missing or not yet
            // extracted adapter is skipped without error. When it exists, the default recovery
            // options are applied straight after, under the same service name.
            if (File.Exists(strTomTomRealTimeDataFeedAdapterExe))
            {
                RegisterService("TomTomRealTimeDataFeedAdapter", "Omnia Microservice - TomTom RealTime Data Feed Adapter", "Omnia Microservice for TomTomRealTimeDataFeedAdapter service", strTomTomRealTimeDataFeedAdapterExe);
                RegisterService_SetRecoveryOptionsDefault("TomTomRealTimeDataFeedAdapter");
            }
        }

        /// <summary>
        /// UpdateFileConfigJsonTTRTF
        /// </summary>
        public void UpdateFileConfigJsonTTRTF(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Nothing is merged unless both folders exist. The backup folder is checked first,
            // then the target; each missing case is only logged, never thrown.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        // Compare looks at the files matching strFilter in the target and backup
                        // folders. Its summary is logged, and CopyBackupDirDataToTargetDirData is
                        // then called to bring the backup data into the target files.
                        FileConfigJsonDataParser configJsonParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults result = configJsonParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(result.GetStringInfo());
                        // The handler is attached after Compare and GetStringInfo have run, so
                        // only notifications raised from here on, during the copy, reach the
                        // installer log through HandleNotify_JsonLogEvent.
                        result.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        if (result != null)
                        {
                            result.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while comparing or copying is logged with its message and
                        // swallowed, so the calling update step carries on.
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }

                }
                else
                {
                    string strName = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strName);
                }
            }
            else
            {
                string strName = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strName);
            }

        }

        /// <summary>
        /// OmniaTomTomRealTimeDataFeedAdapter_UpdateActions
        /// </summary>
        public void OmniaTomTomRealTimeDataFeedAdapter_UpdateActions()
        {
            Log("Update actions");

            // Riprendo il backup dalla chiave di registro
            bool bBackupRet = OSP.GetBackupDirFromRegistry();

            // When GetBackupDirFromRegistry returns false, the case is logged as a new
            // installation and no merge is attempted, since no backup location was ever recorded.
            if (bBackupRet)
            {
                // A recorded but blank BackupDir (after Trim) is handled separately from a missing
                // one. Without this check, "" + "\\Microservices\\Adapters" would point the source
                // at a rooted "\Microservices\Adapters".
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // Source and target share the relative path
                    // Microservices\Adapters\TomTomRealTimeDataFeedAdapter, matching the layout
                    // that BackupResources wrote.
                    string strSourceDir = OSP.BackupDir + "\\Microservices\\Adapters";
                    string strTargetDir = OSP.TargetDir + "Microservices\\Adapters";

                    /*************** TomTomRealTimeDataFeedAdapter ***************/
                    string strTomTomRealTimeDataFeedAdapterTargetDir = strTargetDir + "\\" + "TomTomRealTimeDataFeedAdapter";
                    string strTomTomRealTimeDataFeedAdapterSourceDir = strSourceDir + "\\" + "TomTomRealTimeDataFeedAdapter";

                    // Only files matching *settings.json take part, the same pattern that
                    // SetFileJsonConfig edits, so restored values land in the files that got
                    // placeholder values.
                    UpdateFileConfigJsonTTRTF(strTomTomRealTimeDataFeedAdapterTargetDir, strTomTomRealTimeDataFeedAdapterSourceDir, "*settings.json");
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
        /// OmniaTomTomRealTimeDataFeedAdapter_SetFileJsonConfig
        /// </summary>
        /// <param name="strTargetDir"></param>
        private void OmniaTomTomRealTimeDataFeedAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // An empty path, or one that does not exist, only logs a warning. AllDirectories makes
            // GetFiles also return matching files in subfolders, for example both appsettings.json
            // and conf\appsettings.json.
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

                foreach (string filePath in files)
                {
                    // Each file has its own try block, so a file that cannot be read or written is
                    // logged and the remaining files are still processed.
                    try
                    {
                        Log(string.Format("Set {0} file", filePath));

                        // Replacements run in a fixed order on the same file. The server name goes
                        // first; then the IP and instance are replaced either as one combined
                        // token or as two separate tokens.
                        ReplaceInFile(filePath, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            ReplaceInFile(filePath, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(filePath, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(filePath, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // The two database-name placeholders are filled next. Then the three
                        // DEFAULT_NEO_ placeholders receive the PostGreSQL server IP, port and
                        // database name from OSP, inserted as they stand.
                        ReplaceInFile(filePath, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(filePath, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        ReplaceInFile(filePath, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(filePath, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(filePath, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        Log(string.Format("End of the {0} file setting", filePath));
                    }
                    catch (Exception ex)
                    {
                        // ex.ToString() logs the full exception with its stack trace, unlike the
                        // message-only logging in CheckUnzip.
                        string strName = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", filePath, ex.ToString());
                        Log(strName);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// sets file config
        /// </summary>
        private void OmniaTomTomRealTimeDataFeedAdapter_SetFileConfig()
        {
            // Resolves TargetDir + Microservices\Adapters\TomTomRealTimeDataFeedAdapter, the
            // folder produced by extracting the adapter archive, and fills the placeholders in its
            // settings files.
            string strOmniaDir = OSP.TargetDir + "Microservices";
            string strOmniaAdapters = strOmniaDir + "\\Adapters";
            string strOmniaTomTomRealTimeDataFeedAdapter = strOmniaAdapters + "\\TomTomRealTimeDataFeedAdapter";
            //config json
            OmniaTomTomRealTimeDataFeedAdapter_SetFileJsonConfig(strOmniaTomTomRealTimeDataFeedAdapter);
        }

        /// <summary>
        /// OmniaTomTomRealTimeDataFeedAdapter_CommitActions
        /// </summary>
        public void OmniaTomTomRealTimeDataFeedAdapter_CommitActions()
        {
            // Placeholders are filled before the service is registered and before backup values
            // are merged. The merge therefore runs on files that already hold the current server
            // values.
            OmniaTomTomRealTimeDataFeedAdapter_SetFileConfig();
            OmniaTomTomRealTimeDataFeedAdapter_RegisterWinServices();
            OmniaTomTomRealTimeDataFeedAdapter_UpdateActions();
        }

        /// <summary>
        /// OmniaTomTomRealTimeDataFeedAdapter_DeleteWorkingDirectories
        /// </summary>
        public void OmniaTomTomRealTimeDataFeedAdapter_DeleteWorkingDirectories()
        {
            string strOmniaDir = OSP.TargetDir + "\\Microservices";
            string strOmniaAdapterDir = OSP.TargetDir + "\\Microservices";
            string strOmniaLegacyDir_OmniaTomTomRealTimeDataFeedAdapter = strOmniaAdapterDir + "\\Adapters\\TomTomRealTimeDataFeedAdapter";
            // Removes the adapter folder and everything beneath it, settings included.
            // BackupBeforeUninstall has to run first if a copy is to survive.
            DeletePathRecursively(strOmniaLegacyDir_OmniaTomTomRealTimeDataFeedAdapter);
        }

        /// <summary>
        /// OmniaTomTomRealTimeDataFeedAdapter_UninstallActions
        /// </summary>
        public void OmniaTomTomRealTimeDataFeedAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia TomTomRealTimeDataFeedAdapter Uninstall actions START");

            // The backup runs first because deletion is the last step; unregistering comes before
            // deletion so the service no longer points at the folder being removed.
            OmniaTomTomRealTimeDataFeedAdapter_BackupBeforeUninstall();
            OmniaTomTomRealTimeDataFeedAdapter_UnregisterWinServices();
            OmniaTomTomRealTimeDataFeedAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia TomTomRealTimeDataFeedAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region OmniaSCATSAdapter Actions
        /// <summary>
        /// OmniaSCATSAdapter_CheckUnzip
        /// </summary>
        public bool OmniaSCATSAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Same flow as the TomTom check, applied to two archives: bResult falls to false on
            // any failed extraction or on an exception.
            bool bResult = true;
            string strName;

            // Both the ScatsAdapter and ScatsProxy services are unregistered before their archives
            // are unpacked.
            OmniaSCATSAdapter_UnregisterWinServices();
            try
            {
                string strOmniaDir = OSP.TargetDir + "\\Microservices";
                string strOmniaLegacyDir = OSP.TargetDir + "\\Microservices";
                string strOmniaScatsAdapterDir = strOmniaLegacyDir + "\\Adapters";
                string strOmniaScatsAdapter = strOmniaScatsAdapterDir + "\\ScatsAdapter.zip";
                string strOmniaScatsProxy = strOmniaScatsAdapterDir + "\\ScatsProxy.zip";
                //Files
                List<string> files = new List<string>();
                // Archives are tried in list order, ScatsAdapter then ScatsProxy. A false result
                // from the first does not stop the second, but an exception does, leaving
                // ScatsProxy.zip unextracted.
                files.Add(strOmniaScatsAdapter);
                files.Add(strOmniaScatsProxy);

                //Unzip files
                foreach (string strFile in files)
                {
                    // A missing archive is skipped, so extracting only one of the two still
                    // returns true.
                    if (File.Exists(strFile))
                        if (!UnZipFiles(strFile, Path.GetDirectoryName(strFile)))
                        {
                            bResult = false;
                        }
                }

            }
            catch (Exception ex)
            {
                bResult = false;
                strName = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strName);
            }

            // The error box and the InstallException share the same text; the throw replaces the
            // false return whenever the caller set the flag.
            if (bShowMessageAndThrowException && !bResult)
            {
                strName = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strName, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new InstallException(strName);
            }
            return bResult;
        }

        /// <summary>
        /// OmniaSCATSAdapter_BackupResources_GetStep
        /// </summary>
        /// <param name="strOmniaDirRoot"></param>
        /// <param name="iStep"></param>
        public void OmniaSCATSAdapter_BackupResources_GetStep(string strOmniaDirRoot, ref int iStep)
        {
            // lDim starts at -1 and is dropped after the call, so this wrapper serves callers that
            // want only the step count.
            long lDim = -1;
            OmniaSCATSAdapter_BackupResources_GetDimAndStep(strOmniaDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// OmniaSCATSAdapter_BackupResources_GetDimAndStep
        /// </summary>
        /// <param name="strOmniaDirRoot"></param>
        /// <param name="lDim"></param>
        /// <param name="iStep"></param>
        public void OmniaSCATSAdapter_BackupResources_GetDimAndStep(string strOmniaDirRoot, ref long lDim, ref int iStep)
        {
            // iStep is reset to 0 so a caller's earlier value never carries in. The measured
            // folder is the root plus Microservices as a whole: "C:\Inst\" gives
            // "C:\Inst\Microservices".
            iStep = 0;

            string strOmniaDir = strOmniaDirRoot + "Microservices";
            string strOmniaLegacyDir = strOmniaDir + "\\Adapters";

            GetDimAndStep(strOmniaDir, ref lDim, ref iStep);
        }

        /// <summary>
        /// OmniaSCATSAdapter_BackupResources
        /// </summary>
        /// <returns>strBackupDir</returns>
        public string OmniaSCATSAdapter_BackupResources(InstallationType iInstallationType)
        {
            // Same registry bookkeeping as the TomTom backup: BackupDir and the date are set on
            // OSP, and the directory is stored in the registry before copying.
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            string strMisticAdapterDir = OSP.TargetDir + "Microservices\\Adapters";
            // Both adapter folders are copied side by side under backupDir\Microservices\Adapters,
            // keeping their names so UpdateActions finds them again.
            string strMisticAdapterBackUpDir = strBackupDir + "\\Microservices\\Adapters";

            // OmniaScatsAdapter
            string strDirToCopy = strMisticAdapterDir + "\\ScatsAdapter";
            string strDestDirToCopy = strMisticAdapterBackUpDir + "\\ScatsAdapter";
            CopyDirectory(strDirToCopy, strDestDirToCopy);

            // OmniaScatsProxy
            string strDirToCopySP = strMisticAdapterDir + "\\ScatsProxy";
            string strDestDirToCopySP = strMisticAdapterBackUpDir + "\\ScatsProxy";
            // The proxy is copied after the adapter; each copy uses its own source and destination
            // pair.
            CopyDirectory(strDirToCopySP, strDestDirToCopySP);

            return strBackupDir;
        }

        /// <summary>
        /// OmniaSCATSAdapter_BackupBeforeUninstall
        /// </summary>
        public void OmniaSCATSAdapter_BackupBeforeUninstall()
        {
            // bNewInstall stays false, so after a backup the SCATS setup logs are always moved
            // into the backup directory.
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaSCATSAdapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                if (!bNewInstall)
                {
                    //Move Log file
                    string strLogDir = OSP.TargetDir + "Installer\\OmniaSetupScatsAdapterCustomActions";
                    // Selects files ending in "_" plus the SCATS product log name inside the
                    // adapter's custom-action log folder.
                    string strFilter = string.Format("*_{0}", MS_SCATS_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strLogDir, strBackupDir, strFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// OmniaSCATSAdapter_SetUpdateInfo
        /// </summary>
        public void OmniaSCATSAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // The start time reaches the registry only for an existing installation, as reported
            // by GetInstallationType from the caller's flag.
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
        /// OmniaSCATSAdapter_UnregisterWinServices
        /// </summary>
        private void OmniaSCATSAdapter_UnregisterWinServices()
        {
            // Unregisters the two service names that RegisterWinServices creates, ScatsAdapter and
            // ScatsProxy, with the Installer folder as the setup log directory for both.
            Log(string.Format("ScatsAdapter service uninstall"));

            string strSetupLogDir = OSP.TargetDir + "Installer";
            UnregisterService("ScatsAdapter", strSetupLogDir);
            UnregisterService("ScatsProxy", strSetupLogDir);
        }

        /// <summary>
        /// OmniaSCATSAdapter_RegisterWinService
        /// </summary>
        private void OmniaSCATSAdapter_RegisterWinServices()
        {
            Log(string.Format("ScatsAdapter service Install"));

            string strSetupLogDir = OSP.TargetDir + "Installer";
            //Microservice directory
            string strOmniaDir = OSP.TargetDir;
            string strOmniaMicroservice = strOmniaDir + "Microservices";
            string strOmniaMicroserviceAdapters = strOmniaMicroservice + "\\Adapters";
            string strScatsAdapter = strOmniaMicroserviceAdapters + "\\ScatsAdapter";
            string strScatsAdapterExe = strScatsAdapter + "\\ScatsAdapter.exe";
            // Each of the two services is registered on its own, only when its executable exists,
            // so one missing archive does not block the other.
            if (File.Exists(strScatsAdapterExe))
            {
                RegisterService("ScatsAdapter", "Omnia Microservice - ScatsAdapter", "Omnia Microservice ScatsAdapter Service", strScatsAdapterExe);
                RegisterService_SetRecoveryOptionsDefault("ScatsAdapter");
            }

            string strScatsProxy = strOmniaMicroserviceAdapters + "\\ScatsProxy";
            string strScatsProxyExe = strScatsProxy + "\\ScatsProxy.exe";
            if (File.Exists(strScatsProxyExe))
            {
                RegisterService("ScatsProxy", "Omnia Microservice - ScatsProxy", "Omnia Microservice ScatsProxy Service", strScatsProxyExe);
                RegisterService_SetRecoveryOptionsDefault("ScatsProxy");
            }
        }

        /// <summary>
        /// HandleNotifyScatsAdapter_JsonLogEvent
        /// </summary>
        private void HandleNotifyScatsAdapter_JsonLogEvent(object sender, NotifyConfigJsonLogEventArgs e)
        {
            // Writes the text carried by a configuration-merge notification to the installer log.
            Log(e.strLog);
        }

        /// <summary>
        /// UpdateFileConfigJsonSA
        /// </summary>
        public void UpdateFileConfigJsonSA(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Same merge as the TomTom variant: the backup folder is checked first, then the
            // target, and a missing one is only logged.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser configJsonParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults result = configJsonParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(result.GetStringInfo());
                        // Attached after Compare and the summary log, so only later notifications
                        // raised during the copy are logged.
                        result.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        if (result != null)
                        {
                            result.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged by message and swallowed, so a failure for
                        // ScatsAdapter still lets UpdateActions go on to ScatsProxy.
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }

                }
                else
                {
                    string strName = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strName);
                }
            }
            else
            {
                string strName = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strName);
            }

        }

        /// <summary>
        /// OmniaSCATSAdapter_UpdateActions
        /// </summary>
        public void OmniaSCATSAdapter_UpdateActions()
        {
            Log("Update actions");

            // Riprendo il backup dalla chiave di registro
            bool bBackupRet = OSP.GetBackupDirFromRegistry();

            // No recorded backup location is logged as a new installation, and neither adapter is
            // merged.
            if (bBackupRet)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // Both merges read from the backup's Microservices\Adapters tree, matching the
                    // paths written by OmniaSCATSAdapter_BackupResources.
                    string strSourceDir = OSP.BackupDir + "\\Microservices\\Adapters";
                    string strTargetDir = OSP.TargetDir + "Microservices\\Adapters";

                    /*************** ScatsAdapter ***************/
                    string strAVTargetDir = strTargetDir + "\\" + "ScatsAdapter";
                    string strAVSourceDir = strSourceDir + "\\" + "ScatsAdapter";

                    // Two merges run, one per folder, and each checks its own backup and target
                    // folders; a missing ScatsProxy backup is only logged and does not affect
                    // ScatsAdapter.
                    UpdateFileConfigJsonSA(strAVTargetDir, strAVSourceDir, "*settings.json");

                    /*************** ScatsProxy ***************/
                    string strASMTargetDir = strTargetDir + "\\" + "ScatsProxy";
                    string strASMSourceDir = strSourceDir + "\\" + "ScatsProxy";

                    UpdateFileConfigJsonSA(strASMTargetDir, strASMSourceDir, "*settings.json");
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
        /// OmniaSCATSAdapter_SetFileJsonConfig
        /// </summary>
        private void OmniaSCATSAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // Same search as the TomTom variant, but with a different set of placeholders: Redis
            // IP, broker type and IP, SCATS server IP and port, and the REST interface IP. No
            // database tokens are replaced.
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

                foreach (string filePath in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", filePath));

                        // Each replacement runs on the whole file in turn. If one placeholder's
                        // text contained another's, the earlier swap would change what the later
                        // one finds.
                        ReplaceInFile(filePath, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(filePath, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(filePath, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                        ReplaceInFile(filePath, DEFAULT_SCATS_SERVER_IP, OSP.ScatsServerIP);
                        ReplaceInFile(filePath, DEFAULT_SCATS_SERVER_PORT, OSP.ScatsServerPort);
                        ReplaceInFile(filePath, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                        Log(string.Format("End of the {0} file setting", filePath));
                    }
                    catch (Exception ex)
                    {
                        // The full exception, stack trace included, is logged for the failing
                        // file; the loop continues with the next file.
                        string strName = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", filePath, ex.ToString());
                        Log(strName);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// sets file config
        /// </summary>
        private void OmniaSCATSAdapter_SetFileConfig()
        {
            // Placeholders are filled in ScatsAdapter first, then ScatsProxy. Each call checks its
            // own folder, so a missing one only logs a warning.
            string strOmniaDir = OSP.TargetDir + "Microservices";
            string strOmniaAdaptersDir = strOmniaDir + "\\Adapters";
            string strOmniaScatsAdapter = strOmniaAdaptersDir + "\\ScatsAdapter";
            //config json
            OmniaSCATSAdapter_SetFileJsonConfig(strOmniaScatsAdapter);
            string strOmniaScatsProxy = strOmniaAdaptersDir + "\\ScatsProxy";
            //config json
            OmniaSCATSAdapter_SetFileJsonConfig(strOmniaScatsProxy);
        }

        /// <summary>
        /// OmniaSCATSAdapter_CommitActions
        /// </summary>
        public void OmniaSCATSAdapter_CommitActions()
        {
            // Placeholders first, then service registration, then the backup merge, the same order
            // as the other groups.
            OmniaSCATSAdapter_SetFileConfig();
            OmniaSCATSAdapter_RegisterWinServices();
            OmniaSCATSAdapter_UpdateActions();
        }

        /// <summary>
        /// OmniaSCATSAdapter_DeleteWorkingDirectories
        /// </summary>
        public void OmniaSCATSAdapter_DeleteWorkingDirectories()
        {
            string strOmniaDir = OSP.TargetDir + "\\Microservices";
            string strOmniaAdapterDir = OSP.TargetDir + "\\Microservices";
            string strOmniaLegacyDir_OmniaScatsAdapter = strOmniaAdapterDir + "\\Adapters\\ScatsAdapter";
            // Both adapter folders are removed recursively, ScatsAdapter before ScatsProxy;
            // backups must already exist if their settings are to be kept.
            DeletePathRecursively(strOmniaLegacyDir_OmniaScatsAdapter);
            string strOmniaLegacyDir_OmniaScatsProxy = strOmniaAdapterDir + "\\Adapters\\ScatsProxy";
            DeletePathRecursively(strOmniaLegacyDir_OmniaScatsProxy);
        }

        /// <summary>
        /// OmniaSCATSAdapter_UninstallActions
        /// </summary>
        public void OmniaSCATSAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia ScatsAdapter Uninstall actions START");

            // The backup must precede deletion, and unregistering precedes deletion so neither
            // service still points at a removed folder.
            OmniaSCATSAdapter_BackupBeforeUninstall();
            OmniaSCATSAdapter_UnregisterWinServices();
            OmniaSCATSAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia ScatsAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region ElectronicSigns Actions
        /// <summary>
        /// OmniaElectronicSigns_CheckUnzip
        /// </summary>
        public bool OmniaElectronicSigns_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Three archives are handled, one per electronic-signs service, all located in
            // Microservices\Core.
            bool bResult = true;
            string strName;

            // The three services are unregistered before extraction, outside the try block, so an
            // exception here reaches the caller.
            OmniaElectronicSigns_UnregisterWinServices();
            try
            {
                string strOmniaDir = OSP.TargetDir + "\\Microservices";
                string strOmniaLegacyDir = OSP.TargetDir + "\\Microservices";
                // The three Core path variables all hold the same folder, so every archive
                // resolves to Microservices\Core\<name>.zip.
                string strOmniaLegacyDir_ASM = strOmniaLegacyDir +  "\\Core";
                string strOmniaLegacyDir_VOHM = strOmniaLegacyDir +  "\\Core";
                string strOmniaLegacyDir_DND = strOmniaLegacyDir +  "\\Core";
                string strOmniaLegacyDir_EMM = strOmniaLegacyDir_ASM + "\\EmpathMessageManager.zip";
                string strOmniaLegacyDir_EMT = strOmniaLegacyDir_VOHM + "\\EmpathMessageTasks.zip";
                string strOmniaLegacyDir_MEN = strOmniaLegacyDir_DND + "\\MessageExpirationNotificator.zip";
                List<string> files = new List<string>();
                files.Add(strOmniaLegacyDir_EMM);
                files.Add(strOmniaLegacyDir_EMT);
                files.Add(strOmniaLegacyDir_MEN);

                //Unzip files
                foreach (string strFile in files)
                {
                    // Each archive unpacks into Core. Missing archives are skipped, and an
                    // exception stops the loop before any later archive.
                    if (File.Exists(strFile))
                        if (!UnZipFiles(strFile, Path.GetDirectoryName(strFile)))
                        {
                            bResult = false;
                        }
                }

            }
            catch (Exception ex)
            {
                bResult = false;
                strName = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strName);
            }

            if (bShowMessageAndThrowException && !bResult)
            {
                // When the caller asked for a message, the failure becomes an error box followed
                // by InstallException instead of a false return.
                strName = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strName, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw new InstallException(strName);
            }
            return bResult;
        }

        /// <summary>
        /// OmniaElectronicSigns_BackupResources
        /// </summary>
        /// <returns>strBackupDir</returns>
        public string OmniaElectronicSigns_BackupResources(InstallationType iInstallationType)
        {
            // Registers the backup location as the other groups do, then copies three Core folders
            // into backupDir\Microservices\Core under their own names.
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            string strMsServiceDir = OSP.TargetDir + "Microservices\\Core";
            string strMsServiceBackUpDir = strBackupDir + "\\Microservices\\Core";

            // OmniaEmpathMessageManager
            string strDirToCopy = strMsServiceDir + "\\EmpathMessageManager";
            string strDestDirToCopy = strMsServiceBackUpDir + "\\EmpathMessageManager";
            CopyDirectory(strDirToCopy, strDestDirToCopy);

            // OmniaEmpathMessageTasks
            string strDirToCopy_VOHM = strMsServiceDir + "\\EmpathMessageTasks";
            string strDestDirToCopy_VOHM = strMsServiceBackUpDir + "\\EmpathMessageTasks";
            // The folders are copied one after another; an exception from CopyDirectory here is
            // not caught, so later folders would not be copied.
            CopyDirectory(strDirToCopy_VOHM, strDestDirToCopy_VOHM);

            // OmniaMsExpNotificator
            string strDirToCopy_DND = strMsServiceDir + "\\MessageExpirationNotificator";
            string strDestDirToCopy_DND = strMsServiceBackUpDir + "\\MessageExpirationNotificator";
            CopyDirectory(strDirToCopy_DND, strDestDirToCopy_DND);

            return strBackupDir;
        }

        /// <summary>
        /// OmniaElectronicSigns_BackupBeforeUninstall
        /// </summary>
        public void OmniaElectronicSigns_BackupBeforeUninstall()
        {
            // bNewInstall is always false, so after a backup the electronic-signs setup logs are
            // moved into the backup directory.
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaElectronicSigns_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                if (!bNewInstall)
                {
                    //Move Log file
                    string strLogDir = OSP.TargetDir + "Installer\\OmniaSetupElectronicSignsCustomActions";
                    // Picks files ending in "_" plus the electronic-signs product log name from
                    // the OmniaSetupElectronicSignsCustomActions log folder.
                    string strFilter = string.Format("*_{0}", MS_ELEC_SIGNS_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strLogDir, strBackupDir, strFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// OmniaElectronicSigns_SetUpdateInfo
        /// </summary>
        public void OmniaElectronicSigns_SetUpdateInfo(bool bNewInstall)
        {
            // The update time is written only when GetInstallationType, given the caller's flag,
            // does not report a new installation.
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
        /// OmniaElectronicSigns_UnregisterWinServices
        /// </summary>
        private void OmniaElectronicSigns_UnregisterWinServices()
        {
            // Unregisters the same three names that RegisterWinServices uses, with the Installer
            // folder as the setup log directory.
            Log(string.Format("Electronic Signs Services uninstall"));

            string strSetupLogDir = OSP.TargetDir + "Installer";
            UnregisterService("EmpathMessageManager", strSetupLogDir);
            UnregisterService("EmpathMessageTasks", strSetupLogDir);
            UnregisterService("MessageExpirationNotificator", strSetupLogDir);
        }

        /// <summary>
        /// OmniaElectronicSigns_RegisterWinService
        /// </summary>
        private void OmniaElectronicSigns_RegisterWinServices()
        {
            Log(string.Format("Electronic Signs Services Install"));

            string strSetupLogDir = OSP.TargetDir + "Installer";
            //Microservice directory
            string strOmniaDir = OSP.TargetDir;
            string strOmniaMicroservice = strOmniaDir + "Microservices";
            // The three folder variables all resolve to Microservices\Core, so each executable is
            // expected at Core\<name>\<name>.exe.
            string strOmniaMicroserviceAsm = strOmniaMicroservice + "\\Core";
            string strOmniaMicroserviceVohm = strOmniaMicroservice + "\\Core";
            string strOmniaMicroserviceDnd = strOmniaMicroservice + "\\Core";
            string strEmpathMessageManager = strOmniaMicroserviceAsm + "\\EmpathMessageManager";
            string strEmpathMessageManagerExe = strEmpathMessageManager + "\\EmpathMessageManager.exe";
            string strEmpathMessageTasks = strOmniaMicroserviceVohm + "\\EmpathMessageTasks";
            string strEmpathMessageTasksExe = strEmpathMessageTasks + "\\EmpathMessageTasks.exe";
            string strOmniaMsExpNotificator = strOmniaMicroserviceDnd + "\\MessageExpirationNotificator";
            string strOmniaMsExpNotificatorExe = strOmniaMsExpNotificator + "\\MessageExpirationNotificator.exe";
            // Each service is registered and given default recovery options only when its own
            // executable exists; the three checks do not depend on each other.
            if (File.Exists(strEmpathMessageManagerExe))
            {
                RegisterService("EmpathMessageManager", "Omnia Electronic Signs - EmpathMessageManager", "Omnia Microservice EmpathMessageManager Service", strEmpathMessageManagerExe);
                RegisterService_SetRecoveryOptionsDefault("EmpathMessageManager");
            }
            if (File.Exists(strEmpathMessageTasksExe))
            {
                RegisterService("EmpathMessageTasks", "Omnia Electronic Signs - EmpathMessageTasks", "Omnia Microservice EmpathMessageTasks Service", strEmpathMessageTasksExe);
                RegisterService_SetRecoveryOptionsDefault("EmpathMessageTasks");
            }
            if (File.Exists(strOmniaMsExpNotificatorExe))
            {
                RegisterService("MessageExpirationNotificator", "Omnia Electronic Signs - MessageExpirationNotificator", "Omnia Microservice MessageExpirationNotificator Service", strOmniaMsExpNotificatorExe);
                RegisterService_SetRecoveryOptionsDefault("MessageExpirationNotificator");
            }
        }

        /// <summary>
        /// UpdateFileConfigJsonES
        /// </summary>
        public void UpdateFileConfigJsonES(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Same backup-to-target merge as the adapter groups. Both folders must exist, and
            // failures are logged rather than thrown.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser configJsonParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults result = configJsonParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(result.GetStringInfo());
                        // The handler is attached after Compare and the summary log, so only
                        // notifications raised during CopyBackupDirDataToTargetDirData reach the
                        // installer log.
                        result.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        if (result != null)
                        {
                            result.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }

                }
                else
                {
                    string strName = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strName);
                }
            }
            else
            {
                string strName = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strName);
            }

        }
        #endregion
    }
}
