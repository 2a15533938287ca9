/*
 * Configures, registers and removes two microservices: PtvAdapter under Microservices\Adapters and
 * MeasurementExtension under Microservices\Core, both in OSP.TargetDir. CommitActions fills Redis,
 * broker, PTV server and REST interface placeholders in each *settings.json, registers a service
 * for each exe found, and merges settings from the backup folder that GetBackupDirFromRegistry
 * returns. Uninstall backs up, unregisters both services, and then deletes both folders.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Configuration.Install;
using System.Security.Principal;
using System.Windows.Forms;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region OmniaPTVAdapter Source Code

        #region OmniaPTVAdapter_Install Methods
        /// <summary>
        /// Only an update writes the operation start time to the registry as the last product
        /// update. A new installation is just logged.
        /// </summary>
        public void OmniaPTVAdapter_SetUpdateInfo(bool bNewInstall)
        {
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = this._dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        /// <summary>
        /// Unregisters both services by name with the Installer folder as the command path, without
        /// checking that either exists.
        /// </summary>
        private void OmniaPTVAdapter_UnregisterWinServices()
        {
            Log(String.Format("PTVAdapter Services uninstall"));
            //*****************************
            String cmdPath = OSP.TargetDir + "Installer";
            //*****************************
            UnregisterService("PtvAdapter" /* SERVICE NAME */, cmdPath);
            UnregisterService("MeasurementExtension" /* SERVICE NAME */, cmdPath);
        }

        /// <summary>
        /// Each service is registered, and given default recovery options, only if its exe is on
        /// disk. The two services live in different folders: PtvAdapter under Adapters,
        /// MeasurementExtension under Core.
        /// </summary>
        private void OmniaPTVAdapter_RegisterWinServices()
        {
            Log(String.Format("PTVAdapter Services Install"));
            //*****************************
            String cmdPath = OSP.TargetDir + "Installer";
            //*****************************
            String sProgramFilesDir = OSP.TargetDir;
            String sMicroservices = sProgramFilesDir + "Microservices";
            String sAdapters = sMicroservices + "\\Adapters";
            String sPtvAdapterDir = sAdapters + "\\PtvAdapter";
            String sPtvAdapterExePath = sPtvAdapterDir + "\\PtvAdapter.exe";

            if (File.Exists(sPtvAdapterExePath))
            {
                RegisterService("PtvAdapter" /* SERVICE NAME */, "Omnia PTV Adapter - PtvAdapter" /* DISPLAY NAME */, "Omnia Microservice PtvAdapter Service" /* DESCRIPTION */, sPtvAdapterExePath /* EXE PATH */);
                RegisterService_SetRecoveryOptionsDefault("PtvAdapter");
            }
            // MeasurementExtension sits under Microservices\Core rather than Adapters, and the
            // configure, merge and delete steps use that same Core path.
            String sCore = sMicroservices + "\\Core";
            String sMeasurementExtensionDir = sCore + "\\MeasurementExtension";
            String sMeasurementExtensionrExePath = sMeasurementExtensionDir + "\\MeasurementExtension.exe";
            if (File.Exists(sMeasurementExtensionrExePath))
            {
                RegisterService("MeasurementExtension" /* SERVICE NAME */, "Omnia PTV Adapter - MeasurementExtension" /* DISPLAY NAME */, "Omnia Microservice MeasurementExtension Service" /* DESCRIPTION */, sMeasurementExtensionrExePath /* EXE PATH */);
                RegisterService_SetRecoveryOptionsDefault("MeasurementExtension");
            }
        }

        /// <summary>
        /// Both folders must exist before the settings matching strFilter are compared and
        /// CopyBackupDirDataToTargetDirData is called. A missing backup folder is reported first.
        /// Exceptions are logged by message and swallowed, so the install continues.
        /// </summary>
        public void UpdateFileConfigJsonPTVA(String strIniTargetDirectory, String strIniBackupDirectory, String strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigJsonParserCamera = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults fileConfigJsonCompareResultsCamera = fileConfigJsonParserCamera.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(fileConfigJsonCompareResultsCamera.GetStringInfo());

                        // Attached before the copy, so log events raised while backup data is
                        // copied into the target reach the installer log.
                        fileConfigJsonCompareResultsCamera.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (fileConfigJsonCompareResultsCamera != null)
                        {
                            fileConfigJsonCompareResultsCamera.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception e)
                    {
                        Log(String.Format("###ERROR: Comparing .json files - Error Details: {0}", e.Message));
                    }
                }
                else
                {
                    String str = String.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(str);
                }
            }
            else
            {
                String str = String.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(str);
            }
        }

        /// <summary>
        /// Merges PtvAdapter from the backup's Adapters folder and MeasurementExtension from its
        /// Core folder. A failed registry read counts as a new installation, and a blank backup
        /// path is logged as undefined.
        /// </summary>
        public void OmniaPTVAdapter_UpdateActions()
        {
            Log("Update actions");

            bool bGetBackupDirFromRegistryRESULT = OSP.GetBackupDirFromRegistry();

            if (bGetBackupDirFromRegistryRESULT)
            {
                if (OSP.BackupDir.Trim() != String.Empty)
                {
                    // ADAPTERS
                    String sBackupDirMicroservicesAdapters = OSP.BackupDir + "\\Microservices\\Adapters";

                    String sTargetDirMicroservicesAdapters = OSP.TargetDir + "Microservices\\Adapters";

                    String sTargetPath = sTargetDirMicroservicesAdapters + "\\PtvAdapter";
                    String sBackupPath = sBackupDirMicroservicesAdapters + "\\PtvAdapter";

                    UpdateFileConfigJsonPTVA(sTargetPath, sBackupPath, "*settings.json");

                    // CORE
                    String sBackupDirMicroservicesCore = OSP.BackupDir + "\\Microservices\\Core";
                    // The target path appends "Microservices" directly onto OSP.TargetDir, which
                    // assumes TargetDir ends in a backslash.
                    String sTargetDirMicroservicesCore = OSP.TargetDir + "Microservices\\Core";

                    String sTargetPath2 = sTargetDirMicroservicesCore + "\\MeasurementExtension";
                    String sBackupPath2 = sBackupDirMicroservicesCore + "\\MeasurementExtension";

                    UpdateFileConfigJsonPTVA(sTargetPath2, sBackupPath2, "*settings.json");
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
        /// Rewrites placeholders in every *settings.json under strTargetDir, subfolders included.
        /// Each file has its own try block, so a failing file is logged with its full exception
        /// while the others are still processed. An empty or missing folder gives only a warning.
        /// </summary>
        private void OmniaPTVAdapter_SetFileJsonConfig(String strTargetDir)
        {
            //////////////////////////////////////////////////////////////////////
            // STEP-JSON: SET JSON FILES CONFIGURATION                          //
            //////////////////////////////////////////////////////////////////////
            if ((strTargetDir != String.Empty) && (Directory.Exists(strTargetDir)))
            {
                String[] sFilePaths = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string sFilePath in sFilePaths)
                {
                    try
                    {
                        Log(String.Format("Set {0} file", sFilePath));

                        ReplaceInFile(sFilePath, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(sFilePath, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(sFilePath, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        // PTV
                        ReplaceInFile(sFilePath, DEFAULT_PTV_SERVER_IP, OSP.PtvServerIP);
                        // The PTV server port goes into the JSON as text taken from OSP, the same
                        // way as the IP.
                        ReplaceInFile(sFilePath, DEFAULT_PTV_SERVER_PORT, OSP.PtvServerPort);

                        // NEUTRAL
                        ReplaceInFile(sFilePath, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                        Log(String.Format("End of the {0} file setting", sFilePath));
                    }
                    catch (Exception e)
                    {
                        // **********
                        // CALL: LOG
                        // **********
                        String strLog = String.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", sFilePath, e.ToString());
                        Log(strLog);
                    }
                }
            }
            else
            {
                Log(String.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }
        /// <summary>
        /// Configures both the PtvAdapter and the MeasurementExtension folders. Either one missing
        /// produces just a warning.
        /// </summary>
        private void OmniaPTVAdapter_SetFileConfig()
        {
            // SERVICES
            String sProgramFilesDir = OSP.TargetDir;
            //*****************************
            // PTVAs
            String sMicroservices = sProgramFilesDir + "Microservices";
            String sAdapters = sMicroservices + "\\Adapters";
            String sPtvAdapterDir = sAdapters + "\\PtvAdapter";
            //*****************************
            // Core
            String sCore = sMicroservices + "\\Core";
            String sMeasurementExtensionDir = sCore + "\\MeasurementExtension";
            //*****************************
            // PTVA
            OmniaPTVAdapter_SetFileJsonConfig(sPtvAdapterDir);
            OmniaPTVAdapter_SetFileJsonConfig(sMeasurementExtensionDir);
        }
        /// <summary>
        /// Placeholders are filled first, services registered next, and the backup merge runs last,
        /// so merged settings are applied after the fresh substitution.
        /// </summary>
        public void OmniaPTVAdapter_CommitActions()
        {
            OmniaPTVAdapter_SetFileConfig();
            //*****************************
            OmniaPTVAdapter_RegisterWinServices();
            //*****************************
            OmniaPTVAdapter_UpdateActions();
        }
        #endregion // OmniaPTVAdapter_Install Methods

        #region OmniaPTVAdapter_Uninstall Methods
        /// <summary>
        /// Deletes both folders. UninstallActions calls it after the backup and the unregistration.
        /// </summary>
        public void OmniaPTVAdapter_DeleteWorkingDirectories()
        {
            String sProgramFilesDir = OSP.TargetDir + "\\Microservices";
            // PTVAs
            String sAdapters = sProgramFilesDir + "\\Adapters";
            String sPtvAdapterDir = sAdapters + "\\PtvAdapter";
            //*****************************
            // Core
            String sCore = sProgramFilesDir + "\\Core";
            String sMeasurementExtensionDir = sCore + "\\MeasurementExtension";
            //*****************************
            // Working directories
            DeletePathRecursively(sPtvAdapterDir, true);
            DeletePathRecursively(sMeasurementExtensionDir, true);
        }
        /// <summary>
        /// The backup must come before deletion, because deletion removes the folders it would
        /// copy. Both services are unregistered before their files go.
        /// </summary>
        public void OmniaPTVAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia PTVAdapter Uninstall actions START");

            // Backup
            OmniaPTVAdapter_BackupBeforeUninstall();

            // UnregisterWinServices
            OmniaPTVAdapter_UnregisterWinServices();

            //*****************************
            OmniaPTVAdapter_DeleteWorkingDirectories();
            //*****************************

            Log("OMNIA Platform Installer - Omnia PTVAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion // OmniaPTVAdapter_Uninstall Methods

        #endregion // OmniaPTVAdapter Source Code
    }
}
