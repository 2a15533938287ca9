/*
 * Installer custom actions for four adapter microservices, each installed under the target
 * directory's Microservices\Adapters folder: the TomTom intermediate traffic adapter,
 * NTCIP1206Adapter, MVDSAdapter and IRDAdapter. For most adapters, CheckUnzip extracts the
 * adapter's zip after unregistering its service. Each CommitActions rewrites DEFAULT_ tokens in
 * the installed *settings.json files with values from OSP, registers the Windows service and
 * merges settings from the backup recorded in the registry. Each UninstallActions backs up the
 * adapter folder, unregisters the service and then deletes the folder. All of these steps share
 * the OSP settings object, the registry backup-root entry and the _dtStartOperation timestamp.
 */
namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    using System;
    using System.IO;
    using System.Configuration.Install;
    using System.Security.AccessControl;
    using System.Windows.Forms;
    using System.Data.SqlClient;

    using Elvovia.Setup.ClassLibraries.FileIniParser;

    using Elvovia.Setup.ClassLibraries.FileConfigParser;

    using System.Collections.Generic;
    using Elvovia.Setup.ClassLibraries.FileJsonParser;

    public partial class OmniaSetupTools : SetupTools
    {

        #region Setters/getters Omnia TomTomIntermediateTrafficAdapter service

        /// <summary>
        /// Finds every file under the given folder and its subfolders whose name ends in
        /// settings.json. For each file it passes a DEFAULT_ token and the matching OSP value to
        /// ReplaceInFile. An empty or missing folder only logs a warning and returns. A null folder
        /// also returns here, because Directory.Exists returns false for null.
        /// </summary>
        private void OmniaTomTomIntermediateTrafficAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if ((strTargetDir == string.Empty) || (!Directory.Exists(strTargetDir)))
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
                return;
            }

            // The pattern matches names such as "appsettings.json" as well as a bare
            // "settings.json", and AllDirectories also picks up copies in nested folders.
            string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

            foreach (string curr in files)
            {
                // The try block sits inside the loop, so a failure on one file is logged with its
                // full exception text and the remaining files are still processed.
                try
                {

                    Log(string.Format("Set {0} file", curr));
                    ReplaceInFile(curr, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                    // "\\\\" in a regular C# literal is two backslash characters, which is how one
                    // backslash is written inside a JSON string. With no instance name,
                    // DEFAULT_DB_SERVER_IP, the two backslashes and DEFAULT_DB_INSTANCE are passed
                    // as one token, to be replaced by DBServerIP alone. When an instance name is
                    // set, the IP and the instance are passed separately, so the separator between
                    // them stays.
                    if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                    {
                        ReplaceInFile(curr, (DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE), OSP.DBServerIP);
                    }
                    else
                    {
                        ReplaceInFile(curr, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                        ReplaceInFile(curr, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);

                    }

                    // The Omnia and Mistic database names and the PostgreSQL IP, port and database
                    // name are each paired with their own DEFAULT_ token. Supporting another
                    // setting means adding one more ReplaceInFile call to this list.
                    ReplaceInFile(curr, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);

                    ReplaceInFile(curr, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                    ReplaceInFile(curr, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                    ReplaceInFile(curr, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                    ReplaceInFile(curr, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                    // The Redis and broker values are the same group that the other adapters'
                    // setters pass as well.
                    ReplaceInFile(curr, DEFAULT_REDIS_IP, OSP.RedisIP);

                    ReplaceInFile(curr, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                    ReplaceInFile(curr, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                    Log(string.Format("End of the {0} file setting", curr));
                }
                catch (Exception ex)
                {
                    var err = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", curr, ex.ToString());
                    Log(err);
                }
            }
        }

        /// <summary>
        /// No separator is inserted between TargetDir and "Microservices", so TargetDir must end
        /// with one for the path to fall inside it.
        /// </summary>
        private void OmniaTomTomIntermediateTrafficAdapter_SetFileConfig()
        {

            string sTgtDir = OSP.TargetDir + @"Microservices";
            string sTgtDirAdapters = sTgtDir + @"\Adapters";
            string sAppDir = sTgtDirAdapters + @"\TomTomIntermediateTrafficAdapter";

            OmniaTomTomIntermediateTrafficAdapter_SetFileJsonConfig(sAppDir);
        }

        #endregion Setters/getters Omnia TomTomIntermediateTrafficAdapter service


        #region Operations

        /// <summary>
        /// Settings tokens are replaced first, then the service is registered. UpdateActions runs
        /// last, so data from the backup is applied to files that already hold the configured
        /// values.
        /// </summary>
        public void OmniaTomTomIntermediateTrafficAdapter_CommitActions()
        {
            OmniaTomTomIntermediateTrafficAdapter_SetFileConfig();
            OmniaTomTomIntermediateTrafficAdapter_RegisterWinServices();
            OmniaTomTomIntermediateTrafficAdapter_UpdateActions();
        }

        /// <summary>
        /// Removes the whole adapter folder under Microservices\Adapters, passing true to
        /// DeletePathRecursively.
        /// </summary>
        public void OmniaTomTomIntermediateTrafficAdapter_DeleteWorkingDirectories()
        {
            string sTgtDir = OSP.TargetDir + @"\Microservices";
            string sTgtDirAdapter = sTgtDir + @"\Adapters";
            string sAppDir = sTgtDirAdapter + @"\TomTomIntermediateTrafficAdapter";
            DeletePathRecursively(sAppDir, true);

        }
        /// <summary>
        /// The backup copies the folder that the last step deletes, so deleting earlier would leave
        /// nothing to back up. Unregistering the service sits between the two.
        /// </summary>
        public void OmniaTomTomIntermediateTrafficAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia TomTomIntermediateTrafficAdapter Uninstall actions START");
            OmniaTomTomIntermediateTrafficAdapter_BackupBeforeUninstall();
            OmniaTomTomIntermediateTrafficAdapter_UnregisterWinServices();
            OmniaTomTomIntermediateTrafficAdapter_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia TomTomIntermediateTrafficAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion Operations



        /// <summary>
        /// Unregisters the NTCIP1206Adapter service, then extracts Ntcip1206Adapter.zip into the
        /// Adapters folder that holds it. A missing zip is skipped and counts as success. A false
        /// result from UnZipFiles, or any exception, makes the result false. If the flag is set, a
        /// false result shows a message box and then throws InstallException, so the caller gets no
        /// return value. If the flag is clear, the caller receives false.
        /// </summary>
        public bool OmniaNTCIP1206Adapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool retVal = true;
            // This call is outside the try block, so an exception from it goes straight to the
            // caller and no extraction is attempted.
            OmniaNTCIP1206Adapter_UnregisterWinServices();
            try
            {
                string sTgtDir = OSP.TargetDir + @"\Microservices";
                string sTgtDirAdapters = sTgtDir + @"\Adapters";

                string sZipFileName1 = sTgtDirAdapters + @"\Ntcip1206Adapter.zip";

                // The list holds one archive. Any archives added here are each checked and
                // extracted in turn, and a single failure makes the whole result false.
                List<string> zipFiles = new List<string>();
                zipFiles.Add(sZipFileName1);

                foreach (var currZipFile in zipFiles)
                {
                    if (File.Exists(currZipFile))
                    {
                        // The destination is the zip's own directory, so the extracted contents
                        // land beside the zip inside Adapters. When UnZipFiles returns false, this
                        // method logs nothing; it only records the false result.
                        if (!UnZipFiles(currZipFile, Path.GetDirectoryName(currZipFile), null, false))
                        {
                            retVal = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                // Only ex.Message is logged here, not the stack trace.
                var strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMsg);
            }
            if ((bShowMessageAndThrowException) && (!retVal))
            {
                var err = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(err, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(err);
            }
            return retVal;
        }

        /// <summary>
        /// lDim starts at -1 and is passed only to fill the ref parameter; its result is discarded.
        /// Only iStep is returned to the caller.
        /// </summary>
        public void OmniaNTCIP1206Adapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaNTCIP1206Adapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// iStep is reset to 0 before GetDimAndStep runs, so a value left from an earlier call
        /// never carries over. The root is joined to "Microservices" without a separator, so a root
        /// of C:\Omnia\ gives C:\Omnia\Microservices. The measured folder is the whole
        /// Microservices tree, not just this adapter.
        /// </summary>
        public void OmniaNTCIP1206Adapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            iStep = 0;
            string strOmniaNetDir = strOmniaNetDirRoot + @"Microservices";
            GetDimAndStep(strOmniaNetDir, ref lDim, ref iStep);
        }

        /// <summary>
        /// Resolves the backup root for the installation type and stores the start time and root in
        /// OSP. It writes the root to the registry, then copies only the adapter folder to
        /// &lt;root&gt;\Microservices\Adapters\Ntcip1206Adapter. UpdateActions later rebuilds this
        /// same relative path from the registry value, so the two layouts must stay in step.
        /// Returns the root, which the caller uses when moving log files.
        /// </summary>
        public string OmniaNTCIP1206Adapter_BackupResources(InstallationType iInstallationType)
        {
            string strBackupDirRoot = GetBackupDir(iInstallationType);
            // The custom format gives a two-digit day and month and a 24-hour time. Because
            // ToString is called without a provider, "/" becomes the current culture's date
            // separator.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDirRoot;
            // The registry entry is written before CopyDirectory runs, so it names the new backup
            // root even if the copy then fails.
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strInstOmniaNetDir = OSP.TargetDir + @"Microservices" +
                                        @"\Adapters";
            string strBackupOmniaNetDir = strBackupDirRoot + @"\Microservices" + @"\Adapters";

            string strInstOmniaNetDirApp = strInstOmniaNetDir + @"\Ntcip1206Adapter";
            string strBackupOmniaNetDirApp = strBackupOmniaNetDir + @"\Ntcip1206Adapter";

            CopyDirectory(strInstOmniaNetDirApp, strBackupOmniaNetDirApp);
            return strBackupDirRoot;
        }


        /// <summary>
        /// Calls GetInstallationType with false. Unless that reports NEW_INSTALLATION, it backs up
        /// the adapter folder and then moves the setup log files into the returned backup root.
        /// bNewInstall stays false, so the move runs whenever a backup was made.
        /// </summary>
        public void OmniaNTCIP1206Adapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaNTCIP1206Adapter_BackupResources(iInstallationType);
                Log("************* End Backup **************");
                if (!bNewInstall)
                {
                    string sCurrDir = OSP.TargetDir + @"Installer\OmniaSetupNTCIP1206AdapterCustomActions";
                    // The filter "*_" followed by the log-name constant matches any file whose
                    // name ends with an underscore and that constant, whatever prefix comes before
                    // it.
                    string sNewFilter = string.Format("*_{0}", MS_NTCIP1206_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(sCurrDir, strBackupDir, sNewFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }


        /// <summary>
        /// For non-new installations only, stamps OSP with the operation start time and writes it
        /// to the registry. A new installation writes nothing and only logs.
        /// </summary>
        public void OmniaNTCIP1206Adapter_SetUpdateInfo(bool bNewInstall)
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
        /// Removes the "NTCIP1206Adapter" service registration, passing the Installer folder under
        /// TargetDir. Both CheckUnzip and UninstallActions call this.
        /// </summary>
        private void OmniaNTCIP1206Adapter_UnregisterWinServices()
        {
            Log(string.Format("NTCIP1206Adapter Services uninstall"));
            string sInstallerDir = OSP.TargetDir + @"Installer";
            UnregisterService("NTCIP1206Adapter", sInstallerDir);
        }
        /// <summary>
        /// Registers the service only when Ntcip1206Adapter.exe exists in the adapter folder.
        /// Otherwise nothing is registered and no error is raised. Recovery defaults are applied
        /// next, under the same service name given to RegisterService.
        /// </summary>
        private void OmniaNTCIP1206Adapter_RegisterWinServices()
        {
            Log(string.Format("NTCIP1206Adapter Services Install"));
            string sInstallerDir = OSP.TargetDir + @"Installer";

            string sTgtDir = OSP.TargetDir + @"Microservices";

            string sTgtDirAdapters = sTgtDir + @"\Adapters";

            string sAppDir = sTgtDir + @"\Adapters\Ntcip1206Adapter";
            string sExeAppPath = sAppDir + @"\Ntcip1206Adapter.exe";
            if (File.Exists(sExeAppPath))
            {
                RegisterService("NTCIP1206Adapter", "Omnia Microservice - NTCIP1206Adapter", "Omnia Microservice NTCIP1206Adapter Service", sExeAppPath);
                RegisterService_SetRecoveryOptionsDefault("NTCIP1206Adapter");
            }
        }

        /// <summary>
        /// Merges settings from a backup folder into the installed folder. The backup folder is
        /// checked first, then the target, and if either is missing the method logs and returns.
        /// The parser compares the files matching strFilter in both trees, and the result's summary
        /// is logged. Its log event is then wired to HandleNotify_JsonLogEvent, and finally the
        /// backup data is copied into the target.
        /// </summary>
        public void UpdateFileConfigJsonNA1206(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (!Directory.Exists(strIniBackupDirectory))
            {
                var msg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(msg);
                return;
            }

            if (!Directory.Exists(strIniTargetDirectory))
            {
                var msg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                Log(msg);
                return;
            }

            try
            {
                FileConfigJsonDataParser currFileConfigJsonDataParser = new FileConfigJsonDataParser();
                FileConfigJsonDataCompareResults currConfigJsonDataCompareResults = currFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                Log(currConfigJsonDataCompareResults.GetStringInfo());
                // The handler is attached after the summary is logged but before the copy, so
                // notifications raised while copying reach HandleNotify_JsonLogEvent.
                currConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                if (currConfigJsonDataCompareResults != null)
                {
                    currConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                }
            }
            catch (Exception ex)
            {
                // Any failure from comparing or copying is logged by message only and not
                // rethrown, so CommitActions continues.
                Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Reads the backup root from the registry, and a false result is treated as a new
        /// installation with no merge. A root that is empty after trimming, including one made only
        /// of spaces, logs and skips the merge. Otherwise the installed Ntcip1206Adapter folder is
        /// merged with the same subpath under the backup root, limited to *settings.json files.
        /// </summary>
        public void OmniaNTCIP1206Adapter_UpdateActions()
        {
            Log("Update actions");

            bool bRetVal = OSP.GetBackupDirFromRegistry();
            if (bRetVal)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strInstallerFileConfigIniDir = OSP.TargetDir + @"Microservices\Adapters";
                    string strBackupFileConfigIniDir = OSP.BackupDir + @"\Microservices\Adapters";

                    string strInstalOmniaNetDir = strInstallerFileConfigIniDir + @"\Ntcip1206Adapter";
                    string strBackupOmniaNetDir = strBackupFileConfigIniDir + @"\Ntcip1206Adapter";

                    UpdateFileConfigJsonNA1206(strInstalOmniaNetDir, strBackupOmniaNetDir, "*settings.json");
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


        #region Setters/getters Omnia NTCIP1206Adapter service

        /// <summary>
        /// Uses the same file walk and per-file error handling as the TomTom setter. Here each
        /// settings file gets only four tokens: the Omnia server REST interface IP, the Redis IP,
        /// and the broker type and IP.
        /// </summary>
        private void OmniaNTCIP1206Adapter_SetFileJsonConfig(string strTargetDir)
        {
            if ((strTargetDir == string.Empty) || (!Directory.Exists(strTargetDir)))
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
                return;
            }

            string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

            foreach (string curr in files)
            {
                try
                {
                    Log(string.Format("Set {0} file", curr));

                    ReplaceInFile(curr, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                    ReplaceInFile(curr, DEFAULT_REDIS_IP, OSP.RedisIP);
                    ReplaceInFile(curr, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                    ReplaceInFile(curr, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                    Log(string.Format("End of the {0} file setting", curr));
                }
                catch(Exception ex)
                {
                    var err = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", curr, ex.ToString());
                    Log(err);
                }
            }
        }


        /// <summary>
        /// Points the JSON setter at &lt;TargetDir&gt;Microservices\Adapters\Ntcip1206Adapter, with
        /// no separator added after TargetDir.
        /// </summary>
        private void OmniaNTCIP1206Adapter_SetFileConfig()
        {
            string sTgtDir = OSP.TargetDir + @"Microservices";
            string sTgtDirAdapters = sTgtDir + @"\Adapters";

            string sAppDir = sTgtDirAdapters + @"\Ntcip1206Adapter";
            OmniaNTCIP1206Adapter_SetFileJsonConfig(sAppDir);
        }
        #endregion Setters/getters Omnia NTCIP1206Adapter service

        #region Operations

        /// <summary>
        /// Same order as the other adapters: token replacement, then service registration, then the
        /// merge from the registry's backup root.
        /// </summary>
        public void OmniaNTCIP1206Adapter_CommitActions()
        {
            OmniaNTCIP1206Adapter_SetFileConfig();
            OmniaNTCIP1206Adapter_RegisterWinServices();
            OmniaNTCIP1206Adapter_UpdateActions();
        }

        /// <summary>
        /// Deletes only the adapter's own subfolder; the rest of Microservices is left in place.
        /// </summary>
        public void OmniaNTCIP1206Adapter_DeleteWorkingDirectories()
        {
            string sTgtDir = OSP.TargetDir + @"\Microservices";
            string sTgtDirMicros = OSP.TargetDir + @"\Microservices";
            string sTgtDirAdapter = sTgtDirMicros + @"\Adapters\Ntcip1206Adapter";

            DeletePathRecursively(sTgtDirAdapter, true);

        }

        /// <summary>
        /// Backup, unregistration and deletion run in this order, because the delete removes the
        /// folder the backup copies.
        /// </summary>
        public void OmniaNTCIP1206Adapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia NTCIP1206Adapter Uninstall actions START");
            OmniaNTCIP1206Adapter_BackupBeforeUninstall();
            OmniaNTCIP1206Adapter_UnregisterWinServices();
            OmniaNTCIP1206Adapter_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia NTCIP1206Adapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion Operations





        /// <summary>
        /// Same flow as the NTCIP1206 check, for MVDSAdapter.zip. The MVDSAdapter service is
        /// unregistered outside the try block, a zip that is present is extracted beside itself,
        /// and a missing zip counts as success. If UnZipFiles returns false with the flag set, a
        /// message box is shown and then InstallException is thrown. With the flag clear, the
        /// method returns false without logging.
        /// </summary>
        public bool OmniaMVDSAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool retVal = true;
            OmniaMVDSAdapter_UnregisterWinServices();
            try
            {
                string sTgtDir = OSP.TargetDir + @"\Microservices";
                string sTgtDirAdapters = sTgtDir + @"\Adapters";

                string sZipFileName1 = sTgtDirAdapters + @"\MVDSAdapter.zip";

                List<string> zipFiles = new List<string>();
                zipFiles.Add(sZipFileName1);

                foreach (var currZipFile in zipFiles)
                {
                    if (File.Exists(currZipFile))
                    {
                        if (!UnZipFiles(currZipFile, Path.GetDirectoryName(currZipFile), null, false))
                        {
                            retVal = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                var strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMsg);
            }
            if ((bShowMessageAndThrowException) && (!retVal))
            {
                var err = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(err, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(err);
            }
            return retVal;
        }

        /// <summary>
        /// Forwards to GetDimAndStep with a throwaway lDim of -1 and returns only the step count.
        /// </summary>
        public void OmniaMVDSAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaMVDSAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// Zeroes iStep, then measures the whole Microservices tree under the root. The root must
        /// end with a separator, since none is added before "Microservices".
        /// </summary>
        public void OmniaMVDSAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            iStep = 0;
            string strOmniaNetDir = strOmniaNetDirRoot + @"Microservices";
            GetDimAndStep(strOmniaNetDir, ref lDim, ref iStep);
        }

        /// <summary>
        /// Records the start time and backup root in OSP and the registry, then copies only
        /// Microservices\Adapters\MVDSAdapter to the same relative path under the new root. The
        /// returned root is where BackupBeforeUninstall moves the setup logs.
        /// </summary>
        public string OmniaMVDSAdapter_BackupResources(InstallationType iInstallationType)
        {
            string strBackupDirRoot = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDirRoot;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strInstOmniaNetDir = OSP.TargetDir + @"Microservices";
            string strBackupOmniaNetDir = strBackupDirRoot + @"\Microservices";

            string strInstOmniaNetDirApp = strInstOmniaNetDir + @"\Adapters\MVDSAdapter";
            string strBackupOmniaNetDirApp = strBackupOmniaNetDir + @"\Adapters\MVDSAdapter";
            CopyDirectory(strInstOmniaNetDirApp, strBackupOmniaNetDirApp);

            return strBackupDirRoot;
        }


        /// <summary>
        /// Does nothing but log for a new installation. Otherwise it backs up the adapter and then
        /// moves files matching "*_" plus MS_MVDS_ADAPTER_SETUP_PRODUCT_LOG out of
        /// Installer\OmniaSetupMVDSAdapterCustomActions into the backup root.
        /// </summary>
        public void OmniaMVDSAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaMVDSAdapter_BackupResources(iInstallationType);
                Log("************* End Backup **************");
                if (!bNewInstall)
                {
                    string sCurrDir = OSP.TargetDir + @"Installer\OmniaSetupMVDSAdapterCustomActions";
                    string sNewFilter = string.Format("*_{0}", MS_MVDS_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(sCurrDir, strBackupDir, sNewFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }


        /// <summary>
        /// Writes the last-update time to the registry only when GetInstallationType does not
        /// report a new installation.
        /// </summary>
        public void OmniaMVDSAdapter_SetUpdateInfo(bool bNewInstall)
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
        /// Removes the "MVDSAdapter" service registration. It is called at the start of CheckUnzip
        /// and again during uninstall.
        /// </summary>
        private void OmniaMVDSAdapter_UnregisterWinServices()
        {
            Log(string.Format("MVDSAdapter Services uninstall"));
            string sInstallerDir = OSP.TargetDir + @"Installer";
            UnregisterService("MVDSAdapter", sInstallerDir);
        }
        /// <summary>
        /// Registers the service only if MVDSAdapter.exe is present. The service name, display name
        /// and description are fixed strings, and recovery defaults follow under the same name.
        /// </summary>
        private void OmniaMVDSAdapter_RegisterWinServices()
        {
            Log(string.Format("MVDSAdapter Services Install"));
            string sInstallerDir = OSP.TargetDir + @"Installer";

            string sTgtDir = OSP.TargetDir + @"Microservices";

            string sTgtDirAdapters = sTgtDir + @"\Adapters";

            string sAppDir = sTgtDir + @"\Adapters\MVDSAdapter";
            string sExeAppPath = sAppDir + @"\MVDSAdapter.exe";
            if (File.Exists(sExeAppPath))
            {
                RegisterService("MVDSAdapter", "Omnia Microservice - MVDSAdapter", "Omnia Microservice MVDSAdapter Service", sExeAppPath);
                RegisterService_SetRecoveryOptionsDefault("MVDSAdapter");
            }
        }

        /// <summary>
        /// Same logic as UpdateFileConfigJsonNA1206. Both folders must exist, then the JSON files
        /// are compared, the summary is logged and the backup data is copied into the target.
        /// </summary>
        public void UpdateFileConfigJsonMVDSAdapter(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (!Directory.Exists(strIniBackupDirectory))
            {
                var msg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(msg);
                return;
            }

            if (!Directory.Exists(strIniTargetDirectory))
            {
                var msg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                Log(msg);
                return;
            }

            try
            {
                FileConfigJsonDataParser currFileConfigJsonDataParser = new FileConfigJsonDataParser();
                FileConfigJsonDataCompareResults currConfigJsonDataCompareResults = currFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                Log(currConfigJsonDataCompareResults.GetStringInfo());
                // The handler is subscribed before CopyBackupDirDataToTargetDirData, so log events
                // from the copy are handled.
                currConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                if (currConfigJsonDataCompareResults != null)
                {
                    currConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged by message only and not rethrown, so CommitActions carries on.
                Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Merges the installed MVDSAdapter settings with the copy under the registry's backup
        /// root. If the registry read fails, or the root is blank after trimming, it only logs.
        /// </summary>
        public void OmniaMVDSAdapter_UpdateActions()
        {
            Log("Update actions");

            bool bRetVal = OSP.GetBackupDirFromRegistry();
            if (bRetVal)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strInstallerFileConfigIniDir = OSP.TargetDir + @"Microservices\Adapters";
                    string strBackupFileConfigIniDir = OSP.BackupDir + @"\Microservices\Adapters";

                    string strInstalOmniaNetDir = strInstallerFileConfigIniDir + @"\MVDSAdapter";
                    string strBackupOmniaNetDir = strBackupFileConfigIniDir + @"\MVDSAdapter";

                    UpdateFileConfigJsonMVDSAdapter(strInstalOmniaNetDir, strBackupOmniaNetDir, "*settings.json");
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


        #region Setters/getters Omnia MVDSAdapter service

        /// <summary>
        /// Sets the same four values as the NTCIP1206 setter, in a different order: Redis IP,
        /// broker type, broker IP, then the REST interface IP. Each file's failure is logged and
        /// the next file is still processed.
        /// </summary>
        private void OmniaMVDSAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if ((strTargetDir == string.Empty) || (!Directory.Exists(strTargetDir)))
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
                return;
            }

            string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

            foreach (string curr in files)
            {
                try
                {

                    Log(string.Format("Set {0} file", curr));
                    ReplaceInFile(curr, DEFAULT_REDIS_IP, OSP.RedisIP);
                    ReplaceInFile(curr, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                    ReplaceInFile(curr, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                    ReplaceInFile(curr, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                    Log(string.Format("End of the {0} file setting", curr));
                }
                catch (Exception ex)
                {
                    var err = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", curr, ex.ToString());
                    Log(err);
                }
            }
        }


        /// <summary>
        /// Builds the installed MVDSAdapter folder path and hands it to the JSON setter.
        /// </summary>
        private void OmniaMVDSAdapter_SetFileConfig()
        {
            string sTgtDir = OSP.TargetDir + @"Microservices";
            string sTgtDirAdapters = sTgtDir + @"\Adapters";

            string sAppDir = sTgtDirAdapters + @"\MVDSAdapter";
            OmniaMVDSAdapter_SetFileJsonConfig(sAppDir);
        }
        #endregion Setters/getters Omnia MVDSAdapter service

        #region Operations

        /// <summary>
        /// Tokens are replaced before registration, and the backup merge runs last, on top of the
        /// configured files.
        /// </summary>
        public void OmniaMVDSAdapter_CommitActions()
        {
            OmniaMVDSAdapter_SetFileConfig();
            OmniaMVDSAdapter_RegisterWinServices();
            OmniaMVDSAdapter_UpdateActions();
        }

        /// <summary>
        /// Deletes the MVDSAdapter folder under TargetDir\Microservices\Adapters and nothing else.
        /// </summary>
        public void OmniaMVDSAdapter_DeleteWorkingDirectories()
        {
            string sTgtDir = OSP.TargetDir + @"\Microservices";
            string sTgtDirMicros = OSP.TargetDir + @"\Microservices";
            string sTgtDirAdapter = sTgtDirMicros + @"\Adapters\MVDSAdapter";
            DeletePathRecursively(sTgtDirAdapter, true);
        }

        /// <summary>
        /// The backup must run before the delete, which removes the folder being backed up. The
        /// service is unregistered between the two.
        /// </summary>
        public void OmniaMVDSAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia MVDSAdapter Uninstall actions START");
            OmniaMVDSAdapter_BackupBeforeUninstall();
            OmniaMVDSAdapter_UnregisterWinServices();
            OmniaMVDSAdapter_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia MVDSAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion Operations





        /// <summary>
        /// Same check as the other adapters, for IRDAdapter.zip. The IRDAdapter service is
        /// unregistered outside the try block, and a present zip is extracted into the Adapters
        /// folder. A missing zip counts as success. A failed extraction or an exception returns
        /// false, or shows a message box and throws when the flag is set.
        /// </summary>
        public bool OmniaIRDAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool retVal = true;
            OmniaIRDAdapter_UnregisterWinServices();
            try
            {
                // This archive path starts with "\Microservices", unlike the settings paths, which
                // join TargetDir to "Microservices" directly.
                string sTgtDir = OSP.TargetDir + @"\Microservices";
                string sTgtDirAdapters = sTgtDir + @"\Adapters";

                string sZipFileName1 = sTgtDirAdapters + @"\IRDAdapter.zip";

                List<string> zipFiles = new List<string>();
                zipFiles.Add(sZipFileName1);

                foreach (var currZipFile in zipFiles)
                {
                    if (File.Exists(currZipFile))
                    {
                        if (!UnZipFiles(currZipFile, Path.GetDirectoryName(currZipFile), null, false))
                        {
                            retVal = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                var strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMsg);
            }
            if ((bShowMessageAndThrowException) && (!retVal))
            {
                var err = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(err, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(err);
            }
            return retVal;
        }

        /// <summary>
        /// Records the start time and backup root in OSP and writes the root to the registry before
        /// copying. Only Microservices\Adapters\IRDAdapter is copied, to the same subpath under the
        /// root. That layout is what OmniaIRDAdapter_UpdateActions reads back.
        /// </summary>
        public string OmniaIRDAdapter_BackupResources(InstallationType iInstallationType)
        {
            string strBackupDirRoot = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDirRoot;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strInstOmniaNetDir = OSP.TargetDir + @"Microservices";
            string strBackupOmniaNetDir = strBackupDirRoot + @"\Microservices";
            string strInstOmniaNetDirApp = strInstOmniaNetDir + @"\Adapters\IRDAdapter";
            string strBackupOmniaNetDirApp = strBackupOmniaNetDir + @"\Adapters\IRDAdapter";
            CopyDirectory(strInstOmniaNetDirApp, strBackupOmniaNetDirApp);

            return strBackupDirRoot;
        }


        /// <summary>
        /// Backs up only when the installation is not reported as new. It then moves the IRD setup
        /// log files into the returned backup root.
        /// </summary>
        public void OmniaIRDAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaIRDAdapter_BackupResources(iInstallationType);
                Log("************* End Backup **************");
                if (!bNewInstall)
                {
                    string sCurrDir = OSP.TargetDir + @"Installer\OmniaSetupIRDAdapterCustomActions";
                    // The filter matches any file whose name ends with an underscore followed by
                    // MS_IRD_ADAPTER_SETUP_PRODUCT_LOG.
                    string sNewFilter = string.Format("*_{0}", MS_IRD_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(sCurrDir, strBackupDir, sNewFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }


        /// <summary>
        /// Upgrades get the operation start time written to the registry as the last product
        /// update; new installations only log.
        /// </summary>
        public void OmniaIRDAdapter_SetUpdateInfo(bool bNewInstall)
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
        /// Removes the "IRDAdapter" service registration, passing the Installer folder under
        /// TargetDir.
        /// </summary>
        private void OmniaIRDAdapter_UnregisterWinServices()
        {
            Log(string.Format("IRD Adapter Microservices uninstall"));
            string sInstallerDir = OSP.TargetDir + @"Installer";
            UnregisterService("IRDAdapter", sInstallerDir);
        }
        /// <summary>
        /// Registers the IRDAdapter service only when IRDAdapter.exe exists, then applies the
        /// default recovery options under the same name.
        /// </summary>
        private void OmniaIRDAdapter_RegisterWinServices()
        {
            Log(string.Format("Omnia IRD Adapter Services Install"));
            string sInstallerDir = OSP.TargetDir + @"Installer";

            string sTgtDir = OSP.TargetDir + @"Microservices";

            string sTgtDirAdapters = sTgtDir + @"\Adapters";
            string sAppDir = sTgtDirAdapters + @"\IRDAdapter";
            string sExeAppPath = sAppDir + @"\IRDAdapter.exe";
            if (File.Exists(sExeAppPath))
            {
                RegisterService("IRDAdapter", "Omnia Microservice - IRDAdapter", "Omnia Microservice IRDAdapter Service", sExeAppPath);
                RegisterService_SetRecoveryOptionsDefault("IRDAdapter");
            }
        }

        /// <summary>
        /// Same merge logic as the other adapters' JSON updaters. Both folders must exist, the
        /// parser compares the files matching strFilter, and the summary is logged before the
        /// backup data is copied into the target.
        /// </summary>
        public void UpdateFileConfigJsonIRD(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (!Directory.Exists(strIniBackupDirectory))
            {
                var msg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(msg);
                return;
            }

            if (!Directory.Exists(strIniTargetDirectory))
            {
                var msg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                Log(msg);
                return;
            }

            try
            {
                FileConfigJsonDataParser currFileConfigJsonDataParser = new FileConfigJsonDataParser();
                FileConfigJsonDataCompareResults currConfigJsonDataCompareResults = currFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                Log(currConfigJsonDataCompareResults.GetStringInfo());
                // The event handler is attached before the copy so that notifications raised
                // during it are logged.
                currConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                if (currConfigJsonDataCompareResults != null)
                {
                    currConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged by message only and not rethrown.
                Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Reads the backup root from the registry, and a false result means no merge. A root that
        /// is blank after trimming only logs.
        /// </summary>
        public void OmniaIRDAdapter_UpdateActions()
        {
            Log("Update actions");

            bool bRetVal = OSP.GetBackupDirFromRegistry();
            if (bRetVal)
            {
                // With a usable root, IRDAdapter's installed folder is merged with <backup
                // root>\Microservices\Adapters\IRDAdapter, limited to *settings.json files.
                if (OSP.BackupDir.Trim() != string.Empty)
                {

                    string strInstallerFileConfigIniDir = OSP.TargetDir + @"Microservices\Adapters";
                    string strBackupFileConfigIniDir = OSP.BackupDir + @"\Microservices\Adapters";

                    string strInstalOmniaNetDir = strInstallerFileConfigIniDir + @"\IRDAdapter";
                    string strBackupOmniaNetDir = strBackupFileConfigIniDir + @"\IRDAdapter";

                    UpdateFileConfigJsonIRD(strInstalOmniaNetDir, strBackupOmniaNetDir, "*settings.json");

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

    }
}
