/*
 * Adds installer custom actions for the Quavenor2020 adapters (ArpaVAdapter and
 * SiriDispatcherAdapter), the OHVDAdapter, and the web and WebCommons folders, plus an uninstall
 * sequence for the GENETECAdapter. Each product follows the same path. CheckUnzip extracts the
 * shipped zips in place. BackupBeforeUninstall copies the installed folders to a backup directory
 * and records that directory in the registry through OSP. CommitActions fills placeholders in
 * settings.json files, registers Windows services, and merges settings from the recorded backup.
 * UninstallActions backs up, unregisters and deletes. The shared OSP fields and _dtStartOperation
 * carry paths and timestamps between these steps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Net.NetworkInformation;
using System.Configuration.Install;
using Microsoft.Win32;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region OmniaGENETECAdapter Actions Methods
        /// <summary>
        /// Calls the GENETECAdapter steps in a fixed order: backup first, then application pool and
        /// service unregistration, then directory deletion. Anything the backup step copies is
        /// therefore taken before the working directories are removed.
        /// </summary>
        public void OmniaGENETECAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia GENETECAdapter Uninstall actions START");
            //OmniaGENETECAdapter_BackupBeforeUninstall
            OmniaGENETECAdapter_BackupBeforeUninstall();
            OmniaUnregisterAppPoolMediaDownload();
            //OmniaGENETECAdapter_UnregisterWinServices
            OmniaGENETECAdapter_UnregisterWinServices();
            //OmniaGENETECAdapter_DeleteWorkingDirectories
            OmniaGENETECAdapter_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia GENETECAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region OmniaQuavenor2020 Actions Methods
        /// <summary>
        /// Unregisters the two adapter services before extracting, so the adapter folders are
        /// rewritten only after their services are gone. Returns true when every zip that exists
        /// extracts without error. A missing zip is skipped and does not count as a failure. Any
        /// exception turns the result false and is only logged. When bShowMessageAndThrowException
        /// is true, a failure shows an error box and throws InstallException, which stops the
        /// caller.
        /// </summary>
        public bool OmniaQuavenor2020_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool isOK = true;
            //unistallo i servizi 
            OmniaQuavenor2020_UnregisterWinServices();
            try
            {
                // Both zips sit in TargetDir\Microservices\Adapters. Each one is extracted into
                // that same Adapters folder, the directory that holds the zip.
                string targerDir = OSP.TargetDir + "\\Microservices";
                string targerDirAdapters = targerDir + "\\Adapters";
               
                string arpavAdapterZIP = targerDirAdapters + "\\ArpaVAdapter.zip";
                string siriDispatcherAdapterZIP = targerDirAdapters + "\\SiriDispatcherAdapter.zip";
                // The list fixes the order: ArpaVAdapter is extracted before
                // SiriDispatcherAdapter.
                List<string> listZip = new List<string>();
                listZip.Add(arpavAdapterZIP);
                listZip.Add(siriDispatcherAdapterZIP);

                foreach (string fileZipPath in listZip)
                {
                    //Adapters
                    if (File.Exists(fileZipPath))
                    {
                        // A failed extraction only clears isOK, and the loop still tries the
                        // remaining zips. For example, if ArpaVAdapter.zip fails and
                        // SiriDispatcherAdapter.zip succeeds, both are attempted and the method
                        // reports false.
                        if (!UnZipFiles(fileZipPath, Path.GetDirectoryName(fileZipPath), null, false))
                        {
                            isOK = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                isOK = false;
                string strMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMessage);
            }

            // The message box and the exception happen only when the caller asked for them.
            // Otherwise the caller receives false and decides what to do.
            if (bShowMessageAndThrowException && !isOK)
            {
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }
            return isOK;
        }

        #region OmniaQuavenor2020 BACKUP 
        /// <summary>
        /// Chooses the backup directory from the installation type and stamps the update time from
        /// _dtStartOperation. It stores BackupDir in the registry before copying anything, because
        /// OmniaQuavenor2020_UpdateActions later reads the directory back from the registry. The
        /// two adapter folders are then copied into a matching
        /// Microservices\Adapters\&lt;adapter&gt; layout under the backup directory. Returns the
        /// backup directory so the caller can move log files into it.
        /// </summary>
        public string OmniaQuavenor2020_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);
            // The timestamp is written day first with a 24-hour clock and seconds. The value is
            // the operation start time, not the moment the backup finishes.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();
            Log("---------------------------------------------------------------------------------------");
            string targetDirMicroservices = OSP.TargetDir + "Microservices\\Adapters";
            // The backup keeps the same relative layout as the install, which is the layout
            // OmniaQuavenor2020_UpdateActions expects when it pairs each target folder with its
            // backup.
            string backupDirMicroservices = strBackupDir + "\\Microservices\\Adapters";
            string pathArpaVAdapter = targetDirMicroservices + "\\ArpaVAdapter";
            string pathSiriDispatcherAdapter = targetDirMicroservices + "\\SiriDispatcherAdapter";

            string pathArpaVAdapterBackup = backupDirMicroservices + "\\ArpaVAdapter";
            string pathSiriDispatcherAdapterBackup = backupDirMicroservices + "\\SiriDispatcherAdapter";


            CopyDirectory(pathArpaVAdapter, pathArpaVAdapterBackup);
            CopyDirectory(pathSiriDispatcherAdapter, pathSiriDispatcherAdapterBackup);
            return strBackupDir;

        }

        /// <summary>
        /// Queries the installation type with bNewInstall set to false. When the result is a new
        /// installation there is nothing to preserve, so only a log line is written.
        /// </summary>
        public void OmniaQuavenor2020_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);
            //Personalizziamo le azioni da parte del product
            if (iInstallationType != InstallationType.NEW_INSTALLATION )
            {
                string strBackupDir = OmniaQuavenor2020_BackupResources(iInstallationType);
                Log("************* End Backup **************");
                // bNewInstall is false here, so whenever a backup is taken this block also runs.
                if (!bNewInstall)
                {
                    // Moves the product's setup log files, those whose names end in "_" followed
                    // by MS_PD_ADAPTER_SETUP_PRODUCT_LOG, from the Quavenor2020 custom-actions
                    // installer folder into the backup directory.
                    string sourcePath = OSP.TargetDir + "Installer\\OmniaSetupQuavenor2020CustomActions";
                    string filter = string.Format("*_{0}", MS_PD_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(sourcePath, strBackupDir, filter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }
        #endregion

        #region OmniaQuavenor2020 UPDATE INFO

        /// <summary>
        /// Records the operation start time as the last product update, but only for installations
        /// that are not new. The registry write goes through OSP.SetLastProductUpdateInRegistry
        /// after the date field is set.
        /// </summary>
        public void OmniaQuavenor2020_SetUpdateInfo(bool bNewInstall)
        {
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            //Personalizziamo le azioni da parte del product
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // The date must be assigned before SetLastProductUpdateInRegistry, which stores
                // the value held in OSP.
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }

        }
        #endregion

        #region OmniaQuavenor2020 Windows Services
        /// <summary>
        /// Unregisters both adapter services by service name. The Installer folder under TargetDir
        /// is passed as the setup directory.
        /// </summary>
        private void OmniaQuavenor2020_UnregisterWinServices()
        {
            Log(string.Format("Quavenor 2020 Microservices uninstall"));
            string SetupDir = OSP.TargetDir + "Installer";
            //adapters
            UnregisterService("ArpaVAdapter", SetupDir);
            UnregisterService("SiriDispatcherAdapter", SetupDir);
        }

        /// <summary>
        /// Registers each adapter as a Windows service only if its executable exists under
        /// Microservices\Adapters\&lt;adapter&gt;. An adapter missing from the package is skipped
        /// silently. After registration, default recovery options are applied to the same service
        /// name.
        /// </summary>
        private void OmniaQuavenor2020_RegisterWinServices()
        {
            Log(string.Format("Omnia Core Managers Services Install"));
            string SetupDir = OSP.TargetDir + "Installer";

            string targetDir = OSP.TargetDir;


            string targetDirMicroservices = targetDir + "Microservices";
            string targetDirMicroservicesAdapters = targetDirMicroservices + "\\Adapters";
            //arpaV
            string targetDirMicroservicesAdapters_ArpaVAdapter = targetDirMicroservicesAdapters + "\\ArpaVAdapter";
            string exeArpaV_windows_path = targetDirMicroservicesAdapters_ArpaVAdapter + "\\ArpaVAdapter.exe";
            if (File.Exists(exeArpaV_windows_path))
            {
                // The service name passed here must match the name used by
                // OmniaQuavenor2020_UnregisterWinServices, or a later uninstall will not find the
                // service.
                RegisterService("ArpaVAdapter", "Omnia Quavenor 2020 - ArpaV Adapter", "Omnia Microservice for alarms management", exeArpaV_windows_path);
                RegisterService_SetRecoveryOptionsDefault("ArpaVAdapter");
            }
            //Siri
            string targetDirMicroservicesAdapters_SiriDispatcherAdapter = targetDirMicroservicesAdapters + "\\SiriDispatcherAdapter";
            string exeSiri_windows_path = targetDirMicroservicesAdapters_SiriDispatcherAdapter + "\\SiriDispatcherAdapter.exe";
            if (File.Exists(exeSiri_windows_path))
            {
                RegisterService("SiriDispatcherAdapter", "Omnia Quavenor 2020 - SiriDispatcher Adapter", "Omnia Microservice for diagnostic management", exeSiri_windows_path);
                RegisterService_SetRecoveryOptionsDefault("SiriDispatcherAdapter");
            }

        }

        #endregion

        #region auto settings
        /// <summary>
        /// Requires both directories to exist. If either is missing, it logs which one was not
        /// found and does nothing else. FileConfigJsonDataParser.Compare pairs the files matching
        /// strFilter in the target and backup directories, and the comparison summary is logged.
        /// The log handler is attached before CopyBackupDirDataToTargetDirData runs, so messages
        /// raised during that call reach the installer log. Any exception is logged and swallowed,
        /// so a bad settings file does not abort the update.
        /// </summary>
        public void UpdateFileConfigJsonPD(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser parser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults results = parser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(results.GetStringInfo());
                        // The subscription has to come before the copy call below. Otherwise
                        // notifications raised while copying would not be logged.
                        results.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        if (results != null)
                        {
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
                    string strMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strMessage);
                }
            }
            else
            {
                string strMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strMessage);
            }


        }

        /// <summary>
        /// Reads the backup directory recorded in the registry. When it cannot be read, the run is
        /// treated as a new installation and no settings are merged. When it is read but blank, a
        /// message is logged and nothing is merged. Otherwise each adapter's current folder is
        /// paired with its copy under BackupDir\Microservices\Adapters and merged for files
        /// matching *settings.json.
        /// </summary>
        public void OmniaQuavenor2020_UpdateActions()
        {
            Log("Update actions");
            if (OSP.GetBackupDirFromRegistry())
            {
                // Trim lets a whitespace-only value count as undefined, the same as an empty one.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string BackupDirMicroservices = OSP.BackupDir + "\\Microservices\\Adapters";
                    string targetDirMicroservices = OSP.TargetDir + "Microservices\\Adapters";
                    string targetDirMicroservicesAdapters_ArpaVAdapter = targetDirMicroservices + "\\ArpaVAdapter";
                    string targetDirMicroservicesAdapters_SiriDispatcherAdapter = targetDirMicroservices + "\\SiriDispatcherAdapter";

                    string targetDirMicroservicesAdapters_ArpaVAdapter_BCK = BackupDirMicroservices + "\\ArpaVAdapter";
                    string targetDirMicroservicesAdapters_SiriDispatcherAdapter_BCK = BackupDirMicroservices + "\\SiriDispatcherAdapter";

                    //avadapter target directory è quella dell costumactions ed è quella da front - end
                    UpdateFileConfigJsonPD(targetDirMicroservicesAdapters_ArpaVAdapter, targetDirMicroservicesAdapters_ArpaVAdapter_BCK, "*settings.json");
                    // Each adapter is merged independently. A missing backup folder for one
                    // adapter only logs a message and does not affect the other.
                    UpdateFileConfigJsonPD(targetDirMicroservicesAdapters_SiriDispatcherAdapter, targetDirMicroservicesAdapters_SiriDispatcherAdapter_BCK, "*settings.json");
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
        #endregion

        #region file settings

        /// <summary>
        /// Searches the folder and all its subfolders for *settings.json files and replaces the
        /// DEFAULT_OMNIASERVER_RESTIF_IP placeholder with the REST interface IP held in OSP. Each
        /// file has its own try block, so an error in one file is logged with the full exception
        /// text and the remaining files are still processed. An empty path or a missing folder only
        /// produces a warning.
        /// </summary>
        private void OmniaQuavenor2020_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] configFiles = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string fileConfig in configFiles)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", fileConfig));
                        ReplaceInFile(fileConfig, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                        Log(string.Format("End of the {0} file setting", fileConfig));
                    }
                    catch (Exception ex)
                    {
                        string strMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", fileConfig, ex.ToString());
                        Log(strMessage);
                    }

                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }


        /// <summary>
        /// Applies the placeholder substitution to the ArpaVAdapter folder and then to the
        /// SiriDispatcherAdapter folder, both under TargetDir\Microservices\Adapters.
        /// </summary>
        private void OmniaQuavenor2020_SetFileConfig()
        {
            //targetdir setup
            string targetDir = OSP.TargetDir + "Microservices";
            //targetdir misrosrevizi
            string targetDirMicroservices = targetDir + "\\Adapters";
            string targetDirMicroservices_ArpaVAdapter = targetDirMicroservices + "\\ArpaVAdapter";
            string targetDirMicroservices_SiriDispatcherAdapter = targetDirMicroservices + "\\SiriDispatcherAdapter";
            //ArpaV
            OmniaQuavenor2020_SetFileJsonConfig(targetDirMicroservices_ArpaVAdapter);
            //Siri
            OmniaQuavenor2020_SetFileJsonConfig(targetDirMicroservices_SiriDispatcherAdapter);
            
        }
        #endregion

        #region OmniaQuavenor2020 Commit actions
        /// <summary>
        /// Placeholder substitution runs first, service registration second, and the merge from the
        /// backup last. Because of this order, values carried over from the previous installation
        /// are applied after the freshly substituted defaults.
        /// </summary>
        public void OmniaQuavenor2020_CommitActions()
        {
            OmniaQuavenor2020_SetFileConfig();
            OmniaQuavenor2020_RegisterWinServices();
            OmniaQuavenor2020_UpdateActions();
        }
        #endregion

        #region ########################Unistallation actions
        /// <summary>
        /// Recursively deletes the ArpaVAdapter and SiriDispatcherAdapter folders under
        /// Microservices\Adapters. The Microservices folder itself and any other adapters in it are
        /// left in place.
        /// </summary>
        public void OmniaQuavenor2020_DeleteWorkingDirectories()
        {
            string targetDirMicroservices = OSP.TargetDir + "\\Microservices";
            string targetDir = OSP.TargetDir + "\\Microservices";
            string pathArpaVAdapter = targetDir + "\\Adapters\\ArpaVAdapter";
            string pathSiriDispatcherAdapter = targetDir + "\\Adapters\\SiriDispatcherAdapter";
            DeletePathRecursively(pathArpaVAdapter, true);
            DeletePathRecursively(pathSiriDispatcherAdapter, true);
        }

        /// <summary>
        /// Runs the backup before unregistering services and deleting folders, so the adapter
        /// folders are copied while they still exist. Reversing the order would leave nothing to
        /// back up.
        /// </summary>
        public void OmniaQuavenor2020_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia Quavenor2020 Uninstall actions START");
            //OmniaQuavenor2020_BackupBeforeUninstall
            OmniaQuavenor2020_BackupBeforeUninstall();
            OmniaQuavenor2020_UnregisterWinServices();
            OmniaQuavenor2020_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia Quavenor2020 Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion
        #endregion

        #region OmniaOHVDAdapter Actions Methods
        /// <summary>
        /// Works like OmniaQuavenor2020_CheckUnzip, but with the single OHVDAdapter.zip. It
        /// unregisters the OHVDAdapter service first, then extracts the zip into the Adapters
        /// folder that holds it. A missing zip still counts as success.
        /// </summary>
        public bool OmniaOHVDAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool isOK = true;
            //unistallo i servizi 
            OmniaOHVDAdapter_UnregisterWinServices();
            try
            {
                string targerDir = OSP.TargetDir + "\\Microservices";
                string targerDirAdapters = targerDir + "\\Adapters";
               
                string OHVDAdapterZIP = targerDirAdapters + "\\OHVDAdapter.zip";
               
                List<string> listZip = new List<string>();
                listZip.Add(OHVDAdapterZIP);

                foreach (string fileZipPath in listZip)
                {
                    //Adapters
                    if (File.Exists(fileZipPath))
                    {
                        // A false result from UnZipFiles marks the whole check as failed.
                        if (!UnZipFiles(fileZipPath, Path.GetDirectoryName(fileZipPath), null, false))
                        {
                            isOK = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                isOK = false;
                string strMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMessage);
            }

            if (bShowMessageAndThrowException && !isOK)
            {
                // This is the same shared failure text used by the Quavenor2020 unzip check.
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }
            return isOK;
        }

        #region OmniaOHVDAdapter BACKUP 
        /// <summary>
        /// Same steps as the Quavenor2020 backup, but limited to the OHVDAdapter folder. The backup
        /// directory is stored in the registry before copying, and the copy is placed at
        /// Microservices\Adapters\OHVDAdapter under the backup directory. That is the path
        /// OmniaOHVDAdapter_UpdateActions later reads.
        /// </summary>
        public string OmniaOHVDAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();
            Log("---------------------------------------------------------------------------------------");
            string targetDirMicroservices = OSP.TargetDir + "Microservices";
            string backupDirMicroservices = strBackupDir + "\\Microservices";

            string pathOHVDAdapter = targetDirMicroservices + "\\Adapters\\OHVDAdapter";
            string pathOHVDAdapterBackup = backupDirMicroservices + "\\Adapters\\OHVDAdapter";
            CopyDirectory(pathOHVDAdapter, pathOHVDAdapterBackup);
          
            return strBackupDir;

        }

        /// <summary>
        /// Backs up the OHVDAdapter folder unless this is a new installation. It then moves log
        /// files named with the MS_OHVD_ADAPTER_SETUP_PRODUCT_LOG suffix from the OHVDAdapter
        /// custom-actions installer folder into the backup directory. bNewInstall is false, so the
        /// log move always follows a backup.
        /// </summary>
        public void OmniaOHVDAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);
            //Personalizziamo le azioni da parte del product
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaOHVDAdapter_BackupResources(iInstallationType);
                Log("************* End Backup **************");
                if (!bNewInstall)
                {
                    string sourcePath = OSP.TargetDir + "Installer\\OmniaSetupOHVDAdapterCustomActions";
                    string filter = string.Format("*_{0}", MS_OHVD_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(sourcePath, strBackupDir, filter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }
        #endregion

        #region OmniaOHVDAdapter UPDATE INFO

        /// <summary>
        /// Writes the last-update timestamp to the registry only for installations that are not
        /// new. This is the same logic as OmniaQuavenor2020_SetUpdateInfo.
        /// </summary>
        public void OmniaOHVDAdapter_SetUpdateInfo(bool bNewInstall)
        {
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            //Personalizziamo le azioni da parte del product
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
        #endregion

        #region OmniaOHVDAdapter Windows Services
        /// <summary>
        /// Unregisters the OHVDAdapter service by name, using TargetDir\Installer as the setup
        /// directory.
        /// </summary>
        private void OmniaOHVDAdapter_UnregisterWinServices()
        {
            Log(string.Format("OHVD Adapter Microservices uninstall"));
            string SetupDir = OSP.TargetDir + "Installer";
            //adapters
            UnregisterService("OHVDAdapter", SetupDir);
        }

        /// <summary>
        /// Registers the OHVDAdapter service and sets its default recovery options, but only when
        /// OHVDAdapter.exe exists under Microservices\Adapters\OHVDAdapter. The service name must
        /// stay the same as the one used in OmniaOHVDAdapter_UnregisterWinServices.
        /// </summary>
        private void OmniaOHVDAdapter_RegisterWinServices()
        {
            Log(string.Format("Omnia OHVD Adapter Services Install"));
            string SetupDir = OSP.TargetDir + "Installer";

            string targetDir = OSP.TargetDir;


            string targetDirMicroservices = targetDir + "Microservices";
            string targetDirMicroservicesAdapters = targetDirMicroservices + "\\Adapters";
            string targetDirMicroservicesAdapters_OHVDAdapter = targetDirMicroservicesAdapters + "\\OHVDAdapter";
            string exeOHVD_windows_path = targetDirMicroservicesAdapters_OHVDAdapter + "\\OHVDAdapter.exe";
            if (File.Exists(exeOHVD_windows_path))
            {
                RegisterService("OHVDAdapter", "Omnia Microservice - OHVDAdapter", "Omnia Microservice OHVDAdapter Service", exeOHVD_windows_path);
                RegisterService_SetRecoveryOptionsDefault("OHVDAdapter");
            }
        
        }

        #endregion

        #region auto settings
        /// <summary>
        /// Same logic as UpdateFileConfigJsonPD. Both directories must exist, the parser compares
        /// files matching the filter, the log handler is attached before the copy from the backup,
        /// and any exception is logged rather than rethrown.
        /// </summary>
        public void UpdateFileConfigJsonOHVD(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser parser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults results = parser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(results.GetStringInfo());
                        // Attached before the copy call, so notifications raised during the merge
                        // are logged.
                        results.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);
                        if (results != null)
                        {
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
                    string strMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strMessage);
                }
            }
            else
            {
                string strMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strMessage);
            }


        }

        /// <summary>
        /// Merges OHVDAdapter settings files from BackupDir\Microservices\Adapters\OHVDAdapter into
        /// the installed folder. This happens only when the registry yields a backup directory and
        /// that directory is not blank after trimming. Otherwise a message is logged and nothing
        /// changes.
        /// </summary>
        public void OmniaOHVDAdapter_UpdateActions()
        {
            Log("Update actions");
            if (OSP.GetBackupDirFromRegistry())
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string BackupDirMicroservices = OSP.BackupDir + "\\Microservices\\Adapters";
                    string targetDirMicroservices = OSP.TargetDir + "Microservices\\Adapters";
                    string targetDirMicroservicesAdapters_OHVDAdapter = targetDirMicroservices + "\\OHVDAdapter";
                   

                    string targetDirMicroservicesAdapters_OHVDAdapter_BCK = BackupDirMicroservices + "\\OHVDAdapter";
                  

                    UpdateFileConfigJsonOHVD(targetDirMicroservicesAdapters_OHVDAdapter, targetDirMicroservicesAdapters_OHVDAdapter_BCK, "*settings.json");
                   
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
        #endregion

        #region file settings

        /// <summary>
        /// For every *settings.json file found recursively, replaces a fixed set of placeholders
        /// with values held in OSP. These cover the SQL Server name and address, the two database
        /// names, the PostgreSQL address, port and name, Redis, the broker, and the REST interface
        /// IP. Each file is handled in its own try block, so one failing file does not stop the
        /// others.
        /// </summary>
        private void OmniaOHVDAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] configFiles = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string fileConfig in configFiles)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", fileConfig));
                        ReplaceInFile(fileConfig, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // The settings are expected to hold the server address and instance joined
                        // by a backslash. Inside JSON text, that backslash appears as two
                        // backslash characters, which is what "\\\\" produces in this C# literal.
                        // With no instance name, the whole address-plus-instance placeholder is
                        // replaced by the DB server IP alone, which removes the instance part.
                        // With an instance name, the address and the instance are replaced
                        // separately and the backslash between them is kept.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            ReplaceInFile(fileConfig, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(fileConfig, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(fileConfig, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // After the server placeholders, the two database-name placeholders are
                        // filled from OmniaDBName and MisticDBName.
                        ReplaceInFile(fileConfig, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(fileConfig, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        // The PostgreSQL placeholders for IP, port and database name are replaced
                        // separately, so each keeps its own position in the file.
                        ReplaceInFile(fileConfig, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(fileConfig, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(fileConfig, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        ReplaceInFile(fileConfig, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(fileConfig, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(fileConfig, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                        ReplaceInFile(fileConfig, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                        Log(string.Format("End of the {0} file setting", fileConfig));
                    }
                    catch (Exception ex)
                    {
                        string strMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", fileConfig, ex.ToString());
                        Log(strMessage);
                    }

                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }


        /// <summary>
        /// Applies the OHVDAdapter placeholder substitution to
        /// TargetDir\Microservices\Adapters\OHVDAdapter only.
        /// </summary>
        private void OmniaOHVDAdapter_SetFileConfig()
        {
            //targetdir setup
            string targetDir = OSP.TargetDir + "Microservices";
            //targetdir misrosrevizi
            string targetDirMicroservices = targetDir + "\\Adapters";
            string targetDirMicroservices_OHVDAdapter = targetDirMicroservices + "\\OHVDAdapter";
           
            OmniaOHVDAdapter_SetFileJsonConfig(targetDirMicroservices_OHVDAdapter);
          }
        #endregion

        #region OmniaOHVDAdapter Commit actions
        /// <summary>
        /// Fills the placeholders, registers the service, and then merges settings from the backup.
        /// Values restored from the previous installation are therefore written after the defaults.
        /// </summary>
        public void OmniaOHVDAdapter_CommitActions()
        {
            OmniaOHVDAdapter_SetFileConfig();
            OmniaOHVDAdapter_RegisterWinServices();
            OmniaOHVDAdapter_UpdateActions();
        }
        #endregion

        #region ########################Unistallation actions
        /// <summary>
        /// Recursively deletes only the OHVDAdapter folder. The other folders under
        /// Microservices\Adapters are not touched.
        /// </summary>
        public void OmniaOHVDAdapter_DeleteWorkingDirectories()
        {
            string targetDir = OSP.TargetDir + "\\Microservices";
            string pathOHVDAdapter = targetDir + "\\Adapters\\OHVDAdapter";
            DeletePathRecursively(pathOHVDAdapter, true);

        }

        /// <summary>
        /// Backs up the OHVDAdapter folder before its service is unregistered and its folder is
        /// deleted, so the copy is taken while the files still exist.
        /// </summary>
        public void OmniaOHVDAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia OHVDAdapter Uninstall actions START");
            //OmniaOHVDAdapter_BackupBeforeUninstall
            OmniaOHVDAdapter_BackupBeforeUninstall();
            OmniaOHVDAdapter_UnregisterWinServices();
            OmniaOHVDAdapter_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia OHVDAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion
        #endregion


        #region OmniaWeb Actions Methods

       

        /// <summary>
        /// Runs two checks. The web server name and IP must both be non-empty and must pass
        /// CheckIfHostnameAndIpAddressIsMy. The DB server IP must be non-empty and must pass
        /// CheckIfIpAddressOnTheNetwork. When bShowMessageAndThrowException is true, a failed web
        /// check throws before the DB check runs. When it is false, both checks always run and isOK
        /// is false if either one failed.
        /// </summary>
        public bool OmniaWebCheckInputData(bool bShowMessageAndThrowException)
        {
            bool isOK = true;
            if (OSP.WebServerName != null && OSP.WebServerName != String.Empty && OSP.WebServerIP != null && OSP.WebServerIP != String.Empty)
            {
                bool isNameIpOk = CheckIfHostnameAndIpAddressIsMy(OSP.WebServerName, OSP.WebServerIP);
                if (!isNameIpOk)
                {
                    isOK = false;
                }
            }
            else
            {
                isOK = false;
                Log(string.Format("###ERROR: Wrong Hostname: {0} and IP Address: {1} inserted for Application Server", OSP.WebServerName, OSP.WebServerIP));
            }

            // If the web check failed and the caller asked for errors, this throws here. The DB
            // server is then never checked.
            if (bShowMessageAndThrowException && !isOK)
            {
                string strMessage = string.Format(MSG_IP_ADDRESS_BLOCK_3, OSP.WebServerName, OSP.WebServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }

            // isOK is not reset before this check. With the flag false, a web failure still yields
            // false even when the DB check passes.
            if (OSP.DBServerIP != null && OSP.DBServerIP != String.Empty)
            {
                bool isValid = CheckIfIpAddressOnTheNetwork(OSP.DBServerName, OSP.DBServerIP);
                if (!isValid)
                {
                    isOK = false;
                }
            }
            else
            {
                isOK = false;
                Log(string.Format("###ERROR: Wrong references inserted for Database Server ({0})", OSP.DBServerName));
            }
            // Reaching this point with the flag true means the web check passed. The
            // MSG_IP_ADDRESS_BLOCK_4 message is therefore shown only for a DB server failure.
            if (bShowMessageAndThrowException && !isOK)
            {
                string strMessage = string.Format(MSG_IP_ADDRESS_BLOCK_4, OSP.DBServerName, OSP.DBServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }

            return isOK;
        }

        /// <summary>
        /// Extracts WebDesktopApp.zip and then WebServicesApp.zip into TargetDir\Web. Extraction
        /// happens only if that folder exists. A missing Web folder, or missing zips, leave the
        /// result true. The services zip is attempted only when the desktop zip succeeded or was
        /// absent. For example, if the desktop extraction fails, the services zip is skipped and
        /// the method returns false, throwing if the caller asked for it.
        /// </summary>
        public bool OmniaWebCheckUnzip(bool bShowMessageAndThrowException)
        {
            bool isOK = true;
            string targerDir = OSP.TargetDir + "\\Web";
            string targerDirWeb = OSP.TargetDir + "\\Web";
         
            string desktopWebZIP = targerDirWeb + "\\WebDesktopApp.zip";
            string serviceWebZIP = targerDirWeb + "\\WebServicesApp.zip";
           
            bool bResult;
            if (Directory.Exists(targerDirWeb))
            {
                bResult = true;
                if (File.Exists(desktopWebZIP))
                {
                    if (File.Exists(desktopWebZIP))
                    {
                        bResult = UnZipFiles(desktopWebZIP, targerDir, null, false);
                    }
                }
                // bResult starts true, so an absent desktop zip does not block the services zip.
                if (File.Exists(serviceWebZIP) && bResult)
                {
                    bResult = UnZipFiles(serviceWebZIP, targerDir, null, false);
                }
                if (!bResult)
                {
                    isOK = false;
                }


            }
            if (bShowMessageAndThrowException && !isOK)
            {
                string strMessage = string.Format(" Unzip web Commons failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }

            return isOK;
        }


        /// <summary>
        /// Extracts WebCommons.zip and then WebUtility.zip, both located directly in TargetDir,
        /// into TargetDir itself. The second zip is tried only if the first succeeded or was
        /// absent. After the success check, which may throw, it deletes both zip paths and, when
        /// present, the Web\WebData\Commons folder. With the flag false, this deletion also runs
        /// after a failed extraction.
        /// </summary>
        public bool OmniaWebCommonsCheckUnzip(bool bShowMessageAndThrowException)
        {
            bool isOK = true;
            string targerDir = OSP.TargetDir;
            string targerDirWebCommons = OSP.TargetDir;
            string targerDirWeb = targerDirWebCommons + "\\Web";
            string webCommonZIP = targerDirWebCommons + "\\WebCommons.zip";
            string webUtilityZIP = targerDirWebCommons + "\\WebUtility.zip";
            bool bResult;
            if (Directory.Exists(targerDirWebCommons))
            {
                bResult = true;
                if (File.Exists(webCommonZIP))
                {
                    if (File.Exists(webCommonZIP))
                    {
                        bResult = UnZipFiles(webCommonZIP, targerDir, null, false);
                    }
                }
                if (File.Exists(webUtilityZIP) && bResult)
                {
                    bResult = UnZipFiles(webUtilityZIP, targerDir, null, false);
                }
                if (!bResult)
                {
                    isOK = false;
                }
              
            }
            if (bShowMessageAndThrowException && !isOK)
            {
                string strMessage = string.Format(" Unzip web Commons failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }

            // Both zip paths are listed for deletion whether or not the files exist. Only the
            // WebData\Commons folder is checked for existence before it is added.
            List<string> listPathToDelete = new List<string>();
            listPathToDelete.Add(webCommonZIP);
            listPathToDelete.Add(webUtilityZIP);

            string _strWebDataBackupDir = targerDirWeb + "\\WebData\\Commons" ;
            if (Directory.Exists(targerDirWeb))
            {
                if (Directory.Exists(_strWebDataBackupDir))
                {
                    listPathToDelete.Add(_strWebDataBackupDir);
                }
            }
            //eliminiamo gli zip  e il folder"C:\Omnia\Web\WebData\Commons"
            DeleteWorkingDirectories(listPathToDelete);


            return isOK;
        }


        /// <summary>
        /// Gets only the step count by calling OmniaWebBackupResources_GetDimAndStep with a
        /// throwaway size initialised to -1.
        /// </summary>
        public void OmniaWebBackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaWebBackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// Resets iStep to 0 before measuring, so a caller's earlier value never leaks into the
        /// result. It then measures the Web folder under the given root through GetDimAndStep,
        /// which fills both the size and the step count.
        /// </summary>
        public void OmniaWebBackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            iStep = 0; //uninitialized (no steps will be send

            string targetDir = strOmniaNetDirRoot + "Web";
            GetDimAndStep(targetDir, ref lDim, ref iStep);

        }
     
        /// <summary>
        /// Counts the steps for the Web folder before any copying, so the progress bar is started
        /// with its total. The backup directory is recorded in the registry, and then WebDesktopApp
        /// and WebServicesApp are copied to Web\&lt;app&gt; under the backup directory. A second
        /// progress event, with -1 for both numbers, is fired after the copies. Returns the backup
        /// directory.
        /// </summary>
        public string OmniaWebBackupResources(SetupTools.InstallationType iInstallationType)
        {
            string strOmniaNetDirRoot = OSP.TargetDir;
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            int iTotalSteps = 0;
            OmniaWebBackupResources_GetStep(strOmniaNetDirRoot, ref iTotalSteps);
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();
            // Fired once, with the total step count, before the copies begin. The progress event
            // after the copies passes -1 for both values.
            FireProgressBarEvent("progress_bar", "OmniaWebBackupResources", iTotalSteps, -1);
            Log("---------------------------------------------------------------------------------------");
            string target_path_data = OSP.TargetDir;
            string targetDirWeb = (target_path_data + "Web");
            string targetDireDesktopApp = targetDirWeb + "\\WebDesktopApp";//desktopApp
            string targetBackUpDireDesktopApp = strBackupDir + "\\Web\\WebDesktopApp";//desktopAppBACKUP
            string targetDireServicesApp = targetDirWeb + "\\WebServicesApp";//servicesApp
            string targetBackUpDireServicesApp = strBackupDir + "\\Web\\WebServicesApp";//servicesAppBACKUP

            CopyDirectory(targetDireDesktopApp, targetBackUpDireDesktopApp);
            CopyDirectory(targetDireServicesApp, targetBackUpDireServicesApp);

            FireProgressBarEvent("progress_bar", "OmniaWebBackupResources", -1, -1);
            return strBackupDir;

        }

        /// <summary>
        /// Copies the WebUtility and WebCommons folders from directly under TargetDir to the root
        /// of the backup directory, after recording that directory in the registry. The progress
        /// total comes from OmniaWebBackupResources_GetStep on the same root. Progress events are
        /// fired before and after the copies, as in OmniaWebBackupResources.
        /// </summary>
        public string OmniaWebCommonsBackupResources(SetupTools.InstallationType iInstallationType)
        {
            string srcRoot = OSP.TargetDir; 
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            int iTotalSteps = 0;
            OmniaWebBackupResources_GetStep(srcRoot, ref iTotalSteps);
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();
            FireProgressBarEvent("progress_bar", "OmniaWebCommonsBackupResources", iTotalSteps, -1);
            Log("---------------------------------------------------------------------------------------");
            string stringPathSrcDir = OSP.TargetDir;
            string stringSrcPathWebUtility = stringPathSrcDir + "WebUtility";
            string stringBackUpPathWebUtility = strBackupDir + "\\WebUtility";
            string stringSrcPathWebCommons = stringPathSrcDir + "WebCommons";
            string stringBackUpPathWebCommons = strBackupDir + "\\WebCommons";

            CopyDirectory(stringSrcPathWebUtility, stringBackUpPathWebUtility);
            CopyDirectory(stringSrcPathWebCommons, stringBackUpPathWebCommons);

            FireProgressBarEvent("progress_bar", "OmniaWebCommonsBackupResources", -1, -1);
            return strBackupDir;

        }
        #region OmniaWeb BACKUP 

        /// <summary>
        /// Backs up WebUtility and WebCommons unless this is a new installation. It then moves log
        /// files ending in "_" followed by WEBC_SETUP_PRODUCT_LOG from the WebCommons
        /// custom-actions installer folder into the backup directory. bNewInstall is false, so the
        /// move always follows the backup.
        /// </summary>
        public void OmniaWebCommonsBackupBeforeUninstall()
        {
            bool bNewInstall = false;
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaWebCommonsBackupResources(iInstallationType);
                Log("************* End Backup **************");
                if (!bNewInstall)
                {
                    string sourcePath = OSP.TargetDir + "Installer\\OmniaSetupWebCommonsCustomActions";
                    string filter = string.Format("*_{0}", WEBC_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(sourcePath, strBackupDir, filter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Performs its own backup inline rather than calling OmniaWebBackupResources. Besides
        /// WebDesktopApp and WebServicesApp, it also copies the Web\WebData folder, and it fires no
        /// progress events. The backup directory and the update date are recorded first, exactly as
        /// in the other backup paths.
        /// </summary>
        public void OmniaWebBackupBeforeUninstall()
        {
            bool bNewInstall = false;
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);
            //Personalizziamo le azioni da parte del product
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = GetBackupDir(iInstallationType);
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.BackupDir = strBackupDir;
                OSP.SetBackupDirInRegistry();
                Log("---------------------------------------------------------------------------------------");
                string target_path_data = OSP.TargetDir;
                string targetDirWeb = (target_path_data + "Web");
                string targetDireDesktopApp = targetDirWeb + "\\WebDesktopApp";//desktopApp
                string targetBackUpDireDesktopApp = strBackupDir + "\\Web\\WebDesktopApp";//desktopAppBACKUP
                string targetDireServicesApp = targetDirWeb + "\\WebServicesApp";//servicesApp
                string targetBackUpDireServicesApp = strBackupDir + "\\Web\\WebServicesApp";//servicesAppBACKUP
                // WebData is included only in this uninstall backup. OmniaWebBackupResources
                // copies just the two application folders.
                string targetDireWebData = targetDirWeb + "\\WebData";//webDataFolder
                string targetBackUpDireWebData = strBackupDir + "\\Web\\WebData";//webDataFolderBackup
                CopyDirectory(targetDireDesktopApp, targetBackUpDireDesktopApp);
                CopyDirectory(targetDireServicesApp, targetBackUpDireServicesApp);
                CopyDirectory(targetDireWebData, targetBackUpDireWebData);

                Log("************* End Backup **************");
                if (!bNewInstall)
                {
                    // Log files matching WEB_SETUP_PRODUCT_LOG are moved from the Web
                    // custom-actions installer folder after the copies, so they end up beside the
                    // backed-up folders.
                    string sourcePath = OSP.TargetDir + "Installer\\OmniaSetupWebCustomActions";
                    string filter = string.Format("*_{0}", WEB_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(sourcePath, strBackupDir, filter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }

        }

       
        #endregion 

      


        #endregion
    }
}
