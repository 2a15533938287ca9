/*
 * Installs, updates and uninstalls four Windows-service microservices under OSP.TargetDir: the
 * TomTom adapter (uninstall only), GreenSplitManager, APMAdapter, and the
 * WorkFlowManager/RoutingEngine pair. Each service group follows the same lifecycle. CheckUnzip
 * unregisters the group's services and extracts their archives. CommitActions fills placeholders
 * in the *settings.json files, registers the services again and merges the settings saved in the
 * backup folder. UninstallActions backs up, unregisters and deletes. The shared OSP object carries
 * connection values, TargetDir and BackupDir between steps. The backup folder is written to the
 * registry by BackupResources and read back by UpdateActions, so a backup must run before an
 * update for the old settings to be merged.
 */
using System;
using System.Collections.Generic;
using Elvovia.Setup.ClassLibraries.CustomActions;
using System.Configuration.Install;
using System.Windows.Forms;
using Elvovia.Setup.ClassLibraries.FileJsonParser;
using System.IO;
using Microsoft.Win32;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region TomTom utilities
        /// <summary>
        /// Recursively deletes Microservices\Adapters\TomTomAdapter under the target directory; the
        /// second argument is passed through to DeletePathRecursively unchanged.
        /// </summary>
        public void OmniaTomTomAdapter_DeleteWorkingDirectories()
        {
            string targetMicroserviceDirRegistry = OSP.TargetDir + "\\Microservices";
            string strTargetDir = Path.Combine(targetMicroserviceDirRegistry, @"Adapters\TomTomAdapter");
            DeletePathRecursively(strTargetDir, true);
        }
        
        /// <summary>
        /// The order matters here: the backup has to run while the adapter files still exist, the
        /// service is unregistered before its folder goes, and the working directories are deleted
        /// last.
        /// </summary>
        public void OmniaTomTomAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia TomTomAdapter Uninstall actions START");

            OmniaTomTomAdapter_BackupBeforeUninstall();
            OmniaTomTomAdapter_UnregisterWinServices();
            OmniaTomTomAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia TomTomAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region Greensplit Manager utilities
        /// <summary>
        /// Returns true when every archive that is present extracts successfully, and false on a
        /// failed extraction or any exception. When bShowMessageAndThrowException is set, a failure
        /// is shown to the user and then raised instead of returned.
        /// </summary>
        public bool OmniaSignalGroups_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRetValue = true;

            // Runs before extraction and outside the try block, so every call removes the
            // GreenSplitManager service registration. CommitActions registers it again later, but
            // only if the executable is found.
            OmniaSignalGroups_UnregisterWinServices();

            try
            {                
                string targetMicroserviceDirRegistry = OSP.TargetDir + "\\Microservices";
                string targetMicroserviceCoreDir = Path.Combine(targetMicroserviceDirRegistry, "Core");
                string strFileZipGreenSplitManager = Path.Combine(targetMicroserviceCoreDir, "GreenSplitManager.zip");
               
                // The list holds a single archive, but the loop is shaped like the WorkFlowManager
                // version, which processes two archives.
                List<String> lstFileZip = new List<string>();
                lstFileZip.Add(strFileZipGreenSplitManager);

                foreach (string file in lstFileZip)
                {
                    // A missing archive is skipped without changing the result, so having no zip
                    // at all still returns true.
                    if (File.Exists(file))
                    {
                        // Extracts into the folder that holds the archive (Microservices\Core). A
                        // false result marks failure, but the loop still goes on.
                        if (!UnZipFiles(file, Path.GetDirectoryName(file)))
                        {
                            bRetValue = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from path building or extraction is logged with its message only
                // and turned into a false result rather than propagated.
                bRetValue = false;
                string strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMsg);
            }

            // Truth table: flag false returns the result as is; flag true with success returns
            // true; only flag true with failure reaches the message box and the throw.
            if ((!bShowMessageAndThrowException) || (bRetValue)) { return bRetValue; }
            string strInvalidFilesMsg = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
            MessageBox.Show(strInvalidFilesMsg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            // Throwing InstallException from a System.Configuration.Install custom action reports
            // the failure to the installer running it, after the user has dismissed the message
            // box.
            throw new InstallException(strInvalidFilesMsg);
        }

        public void OmniaSignalGroups_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {           
            long lDim = -1; // not used
            // Delegates to the size-and-step calculation and throws away the size, so callers that
            // only need the step count get it from the same traversal.
            OmniaSignalGroups_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// Resets iStep to 0 and lets GetDimAndStep accumulate size and step values for the
        /// Microservices folder. lDim is not reset here, so the caller's starting value is passed
        /// through.
        /// </summary>
        public void OmniaSignalGroups_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            iStep = 0;

            //Microservices CORE
            string strDirMicroserviceCore = strOmniaNetDirRoot + @"Microservices";
            // The root is joined by plain concatenation, so it needs a trailing separator:
            // "C:\Omnia\" yields "C:\Omnia\Microservices".
            GetDimAndStep(strDirMicroserviceCore, ref lDim, ref iStep);
        }

        /// <summary>
        /// Chooses a backup folder for the installation type, stores the operation's start time and
        /// the folder in OSP, writes the folder to the registry, copies the GreenSplitManager
        /// folder into it and returns the folder path.
        /// </summary>
        public string OmniaSignalGroups_BackupResources(InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);

            // The timestamp is formatted as two-digit day/month/four-digit year followed by
            // 24-hour time with seconds.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            // Persisting BackupDir is what lets UpdateActions find this backup later through
            // GetBackupDirFromRegistry.
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            string strTargetDirMicroserviceCore = OSP.TargetDir + @"Microservices\Core";

            // The backup mirrors the target layout (Microservices\Core\<service>), which is the
            // same relative path UpdateActions rebuilds from the registered backup folder.
            string strBackupMicroserviceCore = strBackupDir + @"\Microservices\Core";

            string strDirGreenSplitManager = Path.Combine(strTargetDirMicroserviceCore, "GreenSplitManager");
            string strDirGreenSplitManagerBackup = Path.Combine(strBackupMicroserviceCore, "GreenSplitManager");

            CopyDirectory(strDirGreenSplitManager, strDirGreenSplitManagerBackup);

            // The returned path is where BackupBeforeUninstall moves the installer log files.
            return strBackupDir;
        }

        public void OmniaSignalGroups_BackupBeforeUninstall()
        {
            // test if installed version and get BackupDir
            bool bNewInstall = false;
            // Asks for the installation type with bNewInstall false. A backup is taken only when
            // the result is not NEW_INSTALLATION.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // backup
                string strBackupDir = OmniaSignalGroups_BackupResources(iInstallationType);
                Log("************* End Backup **************");

                // move configuration logs form Installer to BackupDir
                if (!bNewInstall)
                {
                    string strDirInstallerCustomActions = OSP.TargetDir + @"Installer\OmniaSetupSignalGroupsCustomActions";
                    // Matches any file whose name ends with an underscore followed by
                    // MS_SIGNAL_GROUPS_SETUP_PRODUCT_LOG.
                    string strFilter = string.Format("*_{0}", MS_SIGNAL_GROUPS_SETUP_PRODUCT_LOG);
                    // Runs after the backup so the logs land in the backup folder that was just
                    // created and registered.
                    MoveFileTypeFromDirectory(strDirInstallerCustomActions, strBackupDir, strFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Unregisters the GreenSplitManager service, passing the target's Installer folder to
        /// UnregisterService.
        /// </summary>
        private void OmniaSignalGroups_UnregisterWinServices()
        {
            Log(string.Format("SignalGroups Services uninstall"));
            string strInstallerPath = OSP.TargetDir + @"Installer";
            UnregisterService("GreenSplitManager", strInstallerPath);
        }
        #endregion
       
        #region SignalGroups setup
        /// <summary>
        /// Writes the last-update timestamp to the registry only for an existing installation. A
        /// new installation is just logged.
        /// </summary>
        public void OmniaSignalGroups_SetUpdateInfo(bool bNewInstall)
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
        /// Registers GreenSplitManager.exe from Microservices\Core\GreenSplitManager as a service
        /// with its name, display name and description, then applies the default recovery options.
        /// </summary>
        private void OmniaSignalGroups_RegisterWinServices()
        {
            Log(string.Format("SignalGroups Services Install"));
            string targetMicroserviceDirRegistry = OSP.TargetDir  + @"Microservices";
            string targetMicroserviceCoreDirRegistry = Path.Combine(targetMicroserviceDirRegistry, @"Core");
            string targetMicroserviceGreenSplitManager = Path.Combine(targetMicroserviceCoreDirRegistry, @"GreenSplitManager");
            string SignalGroupsRegAppPath = Path.Combine(targetMicroserviceGreenSplitManager, "GreenSplitManager.exe");

            // If the executable was not extracted, nothing is registered and nothing is logged
            // beyond the opening line.
            if (File.Exists(SignalGroupsRegAppPath))
            {
                RegisterService("GreenSplitManager", "Omnia Signal Groups - GreenSplitManager", "Omnia Microservice GreenSplitManager Service", SignalGroupsRegAppPath);

                // Recovery options are set after RegisterService, because they are applied to the
                // service name that has just been created.
                RegisterService_SetRecoveryOptionsDefault("GreenSplitManager");
            }
        }

        /// <summary>
        /// Compares the target and backup *settings.json sets with FileConfigJsonDataParser and
        /// copies the backup data into the target files. A missing directory or a thrown exception
        /// is logged, and no exception leaves this method.
        /// </summary>
        public void UpdateFileConfigJsonSG(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // The backup is checked first. Without it there is nothing to merge, and the target
            // files keep the values CommitActions just substituted.
            if (!(Directory.Exists(strIniBackupDirectory)))
            {
                Log(string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory));
                return;
            }

            // Directory target exists?
            if (!(Directory.Exists(strIniTargetDirectory)))
            {
                string strMsg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                Log(strMsg);
                return;
            }

            try
            {
                FileConfigJsonDataParser theFileConfigJsonDataParser = new FileConfigJsonDataParser();
                // Compare gets the target directory first and the backup directory second, and
                // matches files with the same filter.
                FileConfigJsonDataCompareResults theCompareResults = theFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                // The comparison summary is logged before any file is changed, so the log shows
                // the differences that existed before the copy.
                Log(theCompareResults.GetStringInfo());
                // The handler is attached before the copy, so notifications raised while copying
                // are routed through HandleNotify_JsonLogEvent.
                theCompareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                if (theCompareResults != null)
                    theCompareResults.CopyBackupDirDataToTargetDirData();
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here. The update carries on, and the caller
                // sees no error.
                Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Removes a leftover SignalGroupAggregator install if one exists, then merges the
        /// GreenSplitManager settings from the backup folder recorded in the registry.
        /// </summary>
        public void OmniaSignalGroups_UpdateActions()
        {
            Log("Update actions");


            string strSignalGroupAggregatorOldDir = OSP.TargetDir + @"Microservices\Core\SignalGroupAggregator";
            if (Directory.Exists(strSignalGroupAggregatorOldDir))
            {
                string strInstallerPath = OSP.TargetDir + @"Installer";
                // The service is unregistered before its folder is deleted, so its registration
                // does not outlive the files.
                UnregisterService("SignalGroupAggregator", strInstallerPath);
                DeletePathRecursively(strSignalGroupAggregatorOldDir, true);
            }
            // Loads OSP.BackupDir from the registry. A false result is treated as a new
            // installation, and no merge happens.
            bool bGetBackupDirFromRegistry = OSP.GetBackupDirFromRegistry();
            if (bGetBackupDirFromRegistry)
            {
                // A registry value that is only whitespace is treated the same as having no backup
                // folder.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // The backup side comes from the registered BackupDir and the target side from
                    // TargetDir. Both end in Core\GreenSplitManager, matching the layout
                    // BackupResources copied.
                    string targetMicroserviceDirRegistry = OSP.BackupDir + @"\Microservices\Core";
                    string strIniTargetDirectory = OSP.TargetDir + @"Microservices\Core";
                    string strTargetDir = Path.Combine(strIniTargetDirectory, @"GreenSplitManager");
                    string strOldTargetDir = Path.Combine(targetMicroserviceDirRegistry, @"GreenSplitManager");
                    // "*settings.json" matches names such as "appsettings.json" or
                    // "settings.json", but not "appsettings.Production.json".
                    string strFilter = "*settings.json";
                    UpdateFileConfigJsonSG(strTargetDir, strOldTargetDir, strFilter);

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
        /// Substitutes the Redis and broker placeholder text in every *settings.json under the
        /// folder, searching all subfolders, using the values held in OSP.
        /// </summary>
        private void OmniaSignalGroups_SetFileJsonConfig(string strTargetDir)
        {
            // An empty path or a missing folder is only a warning. Setup continues without
            // configuring any file.
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    // Each file has its own try block, so a file that fails is logged and the
                    // remaining files are still processed.
                    try
                    {
                        Log(string.Format("Set {0} file", file));

                        // Each ReplaceInFile call swaps a default placeholder for the matching OSP
                        // value. Only the Redis IP, broker type and broker IP are substituted for
                        // this service.
                        ReplaceInFile(file, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        Log(string.Format("End of the {0} file setting", file));
                    }
                    catch (Exception ex)
                    {
                        // ex.ToString() is logged here, which includes the stack trace, unlike the
                        // message-only logging elsewhere.
                        string strMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, ex.ToString());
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
        /// Points the placeholder substitution at Microservices\Core\GreenSplitManager under the
        /// target directory.
        /// </summary>
        private void OmniaSignalGroups_SetFileConfig()
        {
            string targetMicroserviceDirRegistry = OSP.TargetDir + @"Microservices"; 
            string targetMicroserviceCoreDirRegistry = Path.Combine(targetMicroserviceDirRegistry, @"Core");
            string targetMicroserviceGreenSplitManager = Path.Combine(targetMicroserviceCoreDirRegistry, @"GreenSplitManager");
            OmniaSignalGroups_SetFileJsonConfig(targetMicroserviceGreenSplitManager);
        }

        /// <summary>
        /// Order: placeholders are filled first, then the service is registered, and finally the
        /// backed-up settings are merged. The merge runs last, so anything it copies from the
        /// backup lands on top of the freshly substituted files.
        /// </summary>
        public void OmniaSignalGroups_CommitActions()
        {
            OmniaSignalGroups_SetFileConfig();
            OmniaSignalGroups_RegisterWinServices();
            OmniaSignalGroups_UpdateActions();
        }

        #endregion

        #region SignalGroups utilities
        /// <summary>
        /// Recursively deletes Microservices\Core\GreenSplitManager under the target directory.
        /// </summary>
        public void OmniaSignalGroups_DeleteWorkingDirectories()
        {
            string targetMicroserviceDirRegistry = OSP.TargetDir + @"\Microservices";
            string strTargetDir = Path.Combine(targetMicroserviceDirRegistry, @"Core\GreenSplitManager");
            DeletePathRecursively(strTargetDir, true);
        }

        /// <summary>
        /// Same sequence as the TomTom uninstall: back up while the files exist, unregister the
        /// service, then delete its folder.
        /// </summary>
        public void OmniaSignalGroups_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia SignalGroups Uninstall actions START");

            OmniaSignalGroups_BackupBeforeUninstall();
            OmniaSignalGroups_UnregisterWinServices();
            OmniaSignalGroups_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia SignalGroups Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region APMAdapter
        /// <summary>
        /// Same flow as OmniaSignalGroups_CheckUnzip, but it unregisters APMAdapter and extracts
        /// Microservices\Adapters\APMAdapter.zip in place.
        /// </summary>
        public bool OmniaAPMAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRetValue = true;

            // Removes the APMAdapter service registration on every call, whether or not the
            // archive exists.
            OmniaAPMAdapter_UnregisterWinServices();

            try
            {
                string targetMicroserviceDirRegistry = OSP.TargetDir + "\\Microservices";
                string targetMicroserviceAdaptersDir = Path.Combine(targetMicroserviceDirRegistry, "Adapters");
                string strFileZipAPMAdapter = Path.Combine(targetMicroserviceAdaptersDir, "APMAdapter.zip");
                
                List<String> lstFileZip = new List<string>();
                lstFileZip.Add(strFileZipAPMAdapter);

                foreach (string file in lstFileZip)
                {
                    // With no archive present the method returns true without extracting anything.
                    if (File.Exists(file))
                    {
                        if (!UnZipFiles(file, Path.GetDirectoryName(file)))
                        {
                            bRetValue = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRetValue = false;
                string strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMsg);
            }

            // The message box and exception are reached only when the caller asked for them and
            // the extraction failed.
            if ((!bShowMessageAndThrowException) || (bRetValue)) { return bRetValue; }
            string strInvalidFilesMsg = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
            MessageBox.Show(strInvalidFilesMsg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            throw new InstallException(strInvalidFilesMsg);
        }

        /// <summary>
        /// Despite its name, strTargetDirMicroserviceCore holds the Microservices folder itself.
        /// The Adapters\APMAdapter subpath is added afterwards, on both the target and backup
        /// sides.
        /// </summary>
        public string OmniaAPMAdapter_BackupResources(InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);

            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            string strTargetDirMicroserviceCore = OSP.TargetDir + @"Microservices"; 

            string strBackupMicroserviceCore = strBackupDir + @"\Microservices"; 
            

            string strDirAPMAdapter = Path.Combine(strTargetDirMicroserviceCore, @"Adapters\APMAdapter");
            string strDirAPMAdapterBackup = Path.Combine(strBackupMicroserviceCore, @"Adapters\APMAdapter");

            // Copies the adapter into <backup>\Microservices\Adapters\APMAdapter, which is the
            // path OmniaAPMAdapter_UpdateActions rebuilds.
            CopyDirectory(strDirAPMAdapter, strDirAPMAdapterBackup);
            return strBackupDir;
        }

        public void OmniaAPMAdapter_BackupBeforeUninstall()
        {
            // test if installed version and get BackupDir
            bool bNewInstall = false;
            // As in the signal-group backup, nothing is copied when the type comes back as
            // NEW_INSTALLATION.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // backup
                string strBackupDir = OmniaAPMAdapter_BackupResources(iInstallationType);
                Log("************* End Backup **************");

                // move configuration logs form Installer to BackupDir
                if (!bNewInstall)
                {
                    string strDirInstallerCustomActions = OSP.TargetDir + @"Installer\OmniaSetupAPMAdapterCustomActions";
                    // Selects files ending in an underscore plus MS_APM_ADAPTER_SETUP_PRODUCT_LOG
                    // in this adapter's installer custom-actions folder.
                    string strFilter = string.Format("*_{0}", MS_APM_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strDirInstallerCustomActions, strBackupDir, strFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Unregisters the APMAdapter service, using the target's Installer folder.
        /// </summary>
        private void OmniaAPMAdapter_UnregisterWinServices()
        {
            Log(string.Format("APM Adapter Microservices uninstall"));
            string strInstallerPath = OSP.TargetDir + @"Installer";
            UnregisterService("APMAdapter", strInstallerPath);
        }
        #endregion

        #region APMAdapter setup
        /// <summary>
        /// Only an existing installation gets its last-update time written to the registry.
        /// </summary>
        public void OmniaAPMAdapter_SetUpdateInfo(bool bNewInstall)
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
        /// Registers APMAdapter.exe from Microservices\Adapters\APMAdapter, but only if it exists,
        /// then applies the default recovery options to that service name.
        /// </summary>
        private void OmniaAPMAdapter_RegisterWinServices()
        {
            Log(string.Format("Omnia APM Adapter Services Install"));
            string targetMicroserviceDirRegistry = OSP.TargetDir + @"Microservices";
            string targetMicroserviceAdaptersDirRegistry = Path.Combine(targetMicroserviceDirRegistry, @"Adapters");
            string targetMicroserviceAPMAdapter = Path.Combine(targetMicroserviceAdaptersDirRegistry, @"APMAdapter");
            string targetMicroserviceAPMAdapterApp = Path.Combine(targetMicroserviceAPMAdapter, "APMAdapter.exe");

            if (File.Exists(targetMicroserviceAPMAdapterApp))
            {
                RegisterService("APMAdapter", "Omnia Microservice - APMAdapter", "Omnia Microservice APMAdapter Service", targetMicroserviceAPMAdapterApp);
                RegisterService_SetRecoveryOptionsDefault("APMAdapter");
            }
        }

        /// <summary>
        /// Same guard-compare-copy sequence as UpdateFileConfigJsonSG: it returns early if the
        /// backup or target folder is missing, and it only logs exceptions.
        /// </summary>
        public void UpdateFileConfigJsonAPM(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (!(Directory.Exists(strIniBackupDirectory)))
            {
                Log(string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory));
                return;
            }

            // Directory target exists?
            if (!(Directory.Exists(strIniTargetDirectory)))
            {
                string strMsg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                Log(strMsg);
                return;
            }

            try
            {
                FileConfigJsonDataParser theFileConfigJsonDataParser = new FileConfigJsonDataParser();
                // The target directory is passed first and the backup directory second, filtered
                // by the caller's pattern.
                FileConfigJsonDataCompareResults theCompareResults = theFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                Log(theCompareResults.GetStringInfo());
                theCompareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                // The log handler is subscribed before this copy, so messages produced during the
                // copy are logged.
                if (theCompareResults != null)
                    theCompareResults.CopyBackupDirDataToTargetDirData();
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Merges the APMAdapter *settings.json files from
        /// &lt;BackupDir&gt;\Microservices\Adapters\APMAdapter into the installed adapter folder.
        /// It does nothing when no usable backup folder is registered.
        /// </summary>
        public void OmniaAPMAdapter_UpdateActions()
        {
            Log("Update actions");

            bool bGetBackupDirFromRegistry = OSP.GetBackupDirFromRegistry();
            if (bGetBackupDirFromRegistry)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // Built from the registered BackupDir with a leading backslash, the same
                    // suffix BackupResources used when it made the copy.
                    string targetMicroserviceDirRegistry = OSP.BackupDir + @"\Microservices\Adapters";
                    string strIniTargetDirectory = OSP.TargetDir + @"Microservices\Adapters";
                    string strTargetDir = Path.Combine(strIniTargetDirectory, @"APMAdapter");
                    string strOldTargetDir = Path.Combine(targetMicroserviceDirRegistry, @"APMAdapter");
                    string strFilter = "*settings.json";
                    UpdateFileConfigJsonAPM(strTargetDir, strOldTargetDir, strFilter);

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
        /// Fills the database, PostgreSQL, Redis and broker placeholders in every *settings.json
        /// under the adapter folder, including subfolders. Each file is handled independently.
        /// </summary>
        private void OmniaAPMAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", file));

                        // The database server name is replaced first. The server-IP and instance
                        // placeholders are then handled by one of two branches.
                        ReplaceInFile(file, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // With no SQL Server instance name, the combined "IP\\INSTANCE" text is
                        // replaced by the bare server IP, which removes the instance part. In C#
                        // the string "\\\\" is two backslash characters, the JSON-escaped form of
                        // a single backslash.
                        if(string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        else
                        {
                            // With an instance name, the IP and instance placeholders are replaced
                            // separately. For example, "<ip placeholder>\\<instance placeholder>"
                            // becomes "<DBServerIP>\\<SqlServerInstanceName>".
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP , OSP.DBServerIP);
                            ReplaceInFile(file, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // The Omnia and Mistic database-name placeholders take the names
                        // configured in OSP.
                        ReplaceInFile(file, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(file, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        // The PostgreSQL server IP, port and database name are substituted next.
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);
                        // Redis and broker settings are filled the same way as for the
                        // signal-group service.
                        ReplaceInFile(file, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        Log(string.Format("End of the {0} file setting", file));
                    }
                    catch (Exception ex)
                    {
                        // The full exception text is logged, and the loop moves on to the next
                        // settings file.
                        string strMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, ex.ToString());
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
        /// Points the placeholder substitution at Microservices\Adapters\APMAdapter under the
        /// target directory.
        /// </summary>
        private void OmniaAPMAdapter_SetFileConfig()
        {
            string targetMicroserviceDirRegistry = OSP.TargetDir + @"Microservices";
            string targetMicroserviceAdaptersDirRegistry = Path.Combine(targetMicroserviceDirRegistry, @"Adapters");
            string targetMicroserviceAPMAdapter = Path.Combine(targetMicroserviceAdaptersDirRegistry, @"APMAdapter");

            OmniaAPMAdapter_SetFileJsonConfig(targetMicroserviceAPMAdapter);
        }

        /// <summary>
        /// Same commit order as the signal groups: fill placeholders, register the service, then
        /// merge the backed-up settings on top.
        /// </summary>
        public void OmniaAPMAdapter_CommitActions()
        {
            OmniaAPMAdapter_SetFileConfig();
            OmniaAPMAdapter_RegisterWinServices();
            OmniaAPMAdapter_UpdateActions();
        }

        #endregion

        #region APMAdapter utilities
        /// <summary>
        /// Recursively deletes Microservices\Adapters\APMAdapter under the target directory.
        /// </summary>
        public void OmniaAPMAdapter_DeleteWorkingDirectories()
        {
            string targetMicroserviceDirRegistry = OSP.TargetDir + @"\Microservices";
            string targetMicroserviceAdaptersDirRegistry = Path.Combine(targetMicroserviceDirRegistry, @"Adapters");
            string strTargetDir = Path.Combine(targetMicroserviceAdaptersDirRegistry, @"APMAdapter");
            DeletePathRecursively(strTargetDir, true);
        }

        public void OmniaAPMAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia APMAdapter Uninstall actions START");

            // Backs up before unregistering and deleting, so the copy is taken from the installed
            // files.
            OmniaAPMAdapter_BackupBeforeUninstall();
            OmniaAPMAdapter_UnregisterWinServices();
            OmniaAPMAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia APMAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region WorkFlowManager utilities
        /// <summary>
        /// Handles two archives, WorkFlowManager.zip and RoutingEngine.zip in Microservices\Core,
        /// after unregistering both services. The return and throw rules are the same as the other
        /// CheckUnzip methods.
        /// </summary>
        public bool OmniaWorkFlowManager_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRetValue = true;

            OmniaWorkFlowManager_UnregisterWinServices();

            try
            {
                string targetMicroserviceDirRegistry = OSP.TargetDir + "\\Microservices";
                string targetMicroserviceCoreDir = Path.Combine(targetMicroserviceDirRegistry, "Core");
                string strFileZipWFM = Path.Combine(targetMicroserviceCoreDir, "WorkFlowManager.zip");
                string strFileZipRE = Path.Combine(targetMicroserviceCoreDir, "RoutingEngine.zip");

                List<String> lstFileZip = new List<string>();
                lstFileZip.Add(strFileZipWFM);
                // Both archives are checked independently: either may be absent, and an absent one
                // does not count as a failure.
                lstFileZip.Add(strFileZipRE);

                foreach (string file in lstFileZip)
                {
                    if (File.Exists(file))
                    {
                        // A failed extraction of the first archive marks the result false, but the
                        // second archive is still attempted.
                        if (!UnZipFiles(file, Path.GetDirectoryName(file)))
                        {
                            bRetValue = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRetValue = false;
                string strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMsg);
            }

            // Only a requested report of a failed extraction reaches the message box and
            // InstallException below.
            if ((!bShowMessageAndThrowException) || (bRetValue)) { return bRetValue; }
            string strInvalidFilesMsg = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
            MessageBox.Show(strInvalidFilesMsg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            throw new InstallException(strInvalidFilesMsg);
        }

        /// <summary>
        /// Backs up both Core\WorkFlowManager and Core\RoutingEngine into the same backup folder,
        /// after recording that folder and the start time in OSP and the registry.
        /// </summary>
        public string OmniaWorkFlowManager_BackupResources(InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);

            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strTargetDirMicroserviceCore = OSP.TargetDir + @"Microservices\Core";

            string strBackupMicroserviceCore = strBackupDir + @"\Microservices\Core";

            string strDirWFM = Path.Combine(strTargetDirMicroserviceCore, @"WorkFlowManager");
            string strDirWFMBackup = Path.Combine(strBackupMicroserviceCore, @"WorkFlowManager");

            string strDirRE = Path.Combine(strTargetDirMicroserviceCore, @"RoutingEngine");
            string strDirREBackup = Path.Combine(strBackupMicroserviceCore, @"RoutingEngine");

            // The two copies are independent, and both end up under <backup>\Microservices\Core,
            // where OmniaWorkFlowManager_UpdateActions looks for them.
            CopyDirectory(strDirWFM, strDirWFMBackup);
            CopyDirectory(strDirRE, strDirREBackup);

            return strBackupDir;
        }

        public void OmniaWorkFlowManager_BackupBeforeUninstall()
        {
            // test if installed version and get BackupDir
            bool bNewInstall = false;
            // Called with bNewInstall false. Only a non-new installation is backed up and has its
            // logs moved.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // backup
                string strBackupDir = OmniaWorkFlowManager_BackupResources(iInstallationType);
                Log("************* End Backup **************");

                // move configuration logs form Installer to BackupDir
                if (!bNewInstall)
                {
                    string strDirInstallerCustomActions = OSP.TargetDir + @"Installer\OmniaSetupWorkFlowManagerCustomActions";
                    // Moves files ending in an underscore plus MS_WFM_SETUP_PRODUCT_LOG from the
                    // WorkFlowManager installer folder into the backup.
                    string strFilter = string.Format("*_{0}", MS_WFM_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strDirInstallerCustomActions, strBackupDir, strFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }
        #endregion

        #region WorkFlowManager setup
        /// <summary>
        /// Records the last-update time in the registry only when the installation is not new.
        /// </summary>
        public void OmniaWorkFlowManager_SetUpdateInfo(bool bNewInstall)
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
        /// Both services are unregistered here, including before extraction in
        /// OmniaWorkFlowManager_CheckUnzip.
        /// </summary>
        private void OmniaWorkFlowManager_UnregisterWinServices()
        {
            Log(string.Format("WorkFlow Manager Services uninstall"));
            string strInstallerPath = OSP.TargetDir + @"Installer";
            UnregisterService("WorkFlowManager", strInstallerPath);
            UnregisterService("RoutingEngine", strInstallerPath);
        }

        /// <summary>
        /// Registers WorkFlowManager and RoutingEngine separately. Each is registered only if its
        /// own executable exists, and each gets the default recovery options.
        /// </summary>
        private void OmniaWorkFlowManager_RegisterWinServices()
        {
            Log(string.Format("Data Sync Services Install"));
            string targetMicroserviceDirRegistry = OSP.TargetDir + @"Microservices";
            string targetMicroserviceCoreDirRegistry = Path.Combine(targetMicroserviceDirRegistry, @"Core");
            string targetMicroserviceWFM = Path.Combine(targetMicroserviceCoreDirRegistry, @"WorkFlowManager");
            string WFMRegAppPath = Path.Combine(targetMicroserviceWFM, "WorkFlowManager.exe");

            if (File.Exists(WFMRegAppPath))
            {                
                RegisterService("WorkFlowManager", "Omnia WorkFlow Manager - WorkFlowManager", "Omnia Microservice WorkFlowManager Service", WFMRegAppPath);

                RegisterService_SetRecoveryOptionsDefault("WorkFlowManager");
            }
            
            string targetMicroserviceRE = Path.Combine(targetMicroserviceCoreDirRegistry, @"RoutingEngine");
            string RERegAppPath = Path.Combine(targetMicroserviceRE, "RoutingEngine.exe");

            // RoutingEngine is checked on its own, so it is registered even when
            // WorkFlowManager.exe is missing, and the reverse also holds.
            if (File.Exists(RERegAppPath))
            {                
                RegisterService("RoutingEngine", "Omnia WorkFlow Manager - RoutingEngine", "Omnia Microservice RoutingEngine Service", RERegAppPath);
                RegisterService_SetRecoveryOptionsDefault("RoutingEngine");
            }
            
        }

        /// <summary>
        /// Same guard-compare-copy sequence as the other UpdateFileConfigJson methods. It is called
        /// once per service folder.
        /// </summary>
        public void UpdateFileConfigJsonWF(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (!(Directory.Exists(strIniBackupDirectory)))
            {
                Log(string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory));
                return;
            }

            // Directory target exists?
            if (!(Directory.Exists(strIniTargetDirectory)))
            {
                string strMsg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                Log(strMsg);
                return;
            }

            try
            {
                FileConfigJsonDataParser theFileConfigJsonDataParser = new FileConfigJsonDataParser();
                // Compares the installed files (first argument) against the backup copies (second
                // argument) that match the filter.
                FileConfigJsonDataCompareResults theCompareResults = theFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                Log(theCompareResults.GetStringInfo());
                theCompareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                if (theCompareResults != null)
                    theCompareResults.CopyBackupDirDataToTargetDirData();
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Merges backed-up settings for WorkFlowManager and then RoutingEngine, using the backup
        /// folder read from the registry.
        /// </summary>
        public void OmniaWorkFlowManager_UpdateActions()
        {
            Log("Update actions");

            bool bGetBackupDirFromRegistry = OSP.GetBackupDirFromRegistry();
            if (bGetBackupDirFromRegistry)
            {                
                if (OSP.BackupDir.Trim() != string.Empty)
                { 
                    string targetMicroserviceCoreDirRegistry = OSP.BackupDir + @"\Microservices\Core";
                    string strIniTargetDirectory = OSP.TargetDir + @"Microservices\Core";
                    string targetMicroserviceWFM = Path.Combine(strIniTargetDirectory, @"WorkFlowManager");
                    string targetMicroserviceOldWFM = Path.Combine(targetMicroserviceCoreDirRegistry, @"WorkFlowManager");
                    string strFilter = "*settings.json";
                    // The first merge covers Core\WorkFlowManager. A missing backup or target
                    // folder for it is logged and does not stop the RoutingEngine merge.
                    UpdateFileConfigJsonWF(targetMicroserviceWFM, targetMicroserviceOldWFM, strFilter);

                    string targetMicroserviceRE = Path.Combine(strIniTargetDirectory, @"RoutingEngine");
                    string targetMicroserviceOldRE = Path.Combine(targetMicroserviceCoreDirRegistry, @"RoutingEngine");
                    // Reuses the same filter and backup root for the RoutingEngine folder.
                    UpdateFileConfigJsonWF(targetMicroserviceRE, targetMicroserviceOldRE, strFilter);
                    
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
        /// Same placeholder substitution as the APMAdapter version, applied to every *settings.json
        /// under the folder it is given.
        /// </summary>
        private void OmniaWorkFlowManager_SetFileJsonConfig(string strTargetDir)
        {
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", file));

                        ReplaceInFile(file, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // With no instance name, the combined
                        // IP-plus-escaped-backslash-plus-instance placeholder collapses to the
                        // server IP. Otherwise each part is replaced on its own.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        else
                        {
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(file, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        ReplaceInFile(file, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(file, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        ReplaceInFile(file, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);
                        // Redis and broker values are substituted after the database and
                        // PostgreSQL values for each file.
                        ReplaceInFile(file, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        Log(string.Format("End of the {0} file setting", file));
                    }
                    catch (Exception ex)
                    {
                        // A failure on one file is logged with the full exception, and the rest of
                        // the files are still processed.
                        string strMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, ex.ToString());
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
