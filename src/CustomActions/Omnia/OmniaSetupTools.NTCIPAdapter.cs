/*
 * Installs, configures, backs up and removes the two NTCIP adapter microservices, Ntcip1209Adapter
 * and NtcipM64Adapter, which live under Microservices\Adapters in OSP.TargetDir. Install first
 * runs CheckUnzip, which unregisters old services and expands the shipped zips. CommitActions then
 * fills placeholders in every *settings.json, registers a Windows service for each adapter whose
 * exe is present, and merges settings from the previous backup. That merge finds the backup folder
 * because BackupResources writes it to the registry through OSP and UpdateActions reads it back.
 * Uninstall backs up, unregisters and deletes, in that order.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Security.Principal;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region OmniaNTCIPAdapter Source Code

        #region OmniaNTCIPAdapter_Install Methods

        /// <summary>
        /// Returns true when every zip that exists was extracted. A zip that is absent is skipped
        /// and is not a failure, so with neither zip on disk the result is still true. Both NTCIP
        /// services are unregistered before any extraction starts.
        /// </summary>
        public bool OmniaNTCIPAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRESULT = true;

            //  Uninstall Services - Retrocompatibility
            OmniaNTCIPAdapter_UnregisterWinServices();

            // UNZIP Microservices (Backup procedure moves back .zip file)
            try
            {
                //*****************************
                String sTargetDir = OSP.TargetDir + "\\Microservices";
                //*****************************
                // Microservices
                String sMicroservices = OSP.TargetDir + "\\Microservices";

                // Microservices
                // Adapters
                String sNtcip1209AdapterZip = sMicroservices + @"\Adapters\Ntcip1209Adapter.zip";
                String sNtcipM64AdapterZip = sMicroservices + @"\Adapters\NtcipM64Adapter.zip";

                // Each archive is expanded into Path.GetDirectoryName of its own path, which is
                // Microservices\Adapters for both, so the two zips unpack into the same folder.
                List<string> lstZipFilesPath = new List<String>();
                lstZipFilesPath.Add(sNtcip1209AdapterZip);
                lstZipFilesPath.Add(sNtcipM64AdapterZip);

                foreach (String zipFilePath in lstZipFilesPath)
                {
                    // A failed unzip only clears bRESULT and the loop goes on. For example, if
                    // both zips exist and the first fails, the second is still extracted and the
                    // method still reports false.
                    if (File.Exists(zipFilePath))
                    {
                            // **********
                            // CALL: UNZIP
                            // **********
                            if (!UnZipFiles(zipFilePath, Path.GetDirectoryName(zipFilePath), null, false))
                            {
                                bRESULT = false;
                            }
                    }
                }
            }
            catch (Exception oException)
            {
                // An exception stops the remaining zips. It is logged with its message only and
                // becomes a false result rather than propagating.
                bRESULT = false;
                //*****************************
                String strLog = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", oException.Message);
                // **********
                // CALL: LOG
                // **********
                Log(strLog);
            }

            // With the flag set, a failure never returns: the user sees a message box and then an
            // InstallException is thrown to the caller. With the flag clear, the caller only gets
            // false.
            if ((bShowMessageAndThrowException) && (!bRESULT))
            {
                string strMessageXXXMS =
                        String.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

                MessageBox.Show(strMessageXXXMS, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessageXXXMS);
            }

            return bRESULT;
        }
        /// <summary>
        /// Form for callers that need only the step: lDim is seeded with -1 and whatever
        /// GetDimAndStep leaves in it is discarded.
        /// </summary>
        public void OmniaNTCIPAdapter_BackupResources_GetStep(String strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaNTCIPAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }
        /// <summary>
        /// iStep is reset to 0 before GetDimAndStep runs on the Microservices folder, so any value
        /// the caller passes in is ignored. strOmniaNetDirRoot is joined to "Microservices" with no
        /// separator, so it must end in a backslash.
        /// </summary>
        public void OmniaNTCIPAdapter_BackupResources_GetDimAndStep(String strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // *******************
            // STEP - BACKUP DONE
            // *******************
            iStep = 0;

            String sMicroservices = strOmniaNetDirRoot + "Microservices";
            // *******************
            GetDimAndStep(sMicroservices, ref lDim, ref iStep);
        }
        /// <summary>
        /// Picks the backup folder for this installation type. It stores that folder and the
        /// operation start time in OSP and writes the folder to the registry before copying
        /// anything, so OmniaNTCIPAdapter_UpdateActions can later find it through
        /// GetBackupDirFromRegistry. It returns the folder so the caller can move log files into
        /// it.
        /// </summary>
        public String OmniaNTCIPAdapter_BackupResources(InstallationType iInstallationType)
        {
            String strBackupDir = GetBackupDir(iInstallationType);

            // Stores the start time of the operation, not the current time, in day/month/year
            // order with a 24-hour clock.
            OSP.LastProductUpdateDate = this._dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            //*****************************
            // MICROSERVICES
            // TARGET
            String sTargetDirMicroservices = OSP.TargetDir + "Microservices";

            // BACKUP
            String sMicroservices = strBackupDir + "\\Microservices";

            // Ntcip1209Adapter is copied without an existence check, while NtcipM64Adapter below
            // is copied only if its folder exists. The backup keeps the target's
            // Microservices\Adapters layout, which lets UpdateActions pair each target folder with
            // its backup by name.
            String sTargetDir__NtcipAdapter = sTargetDirMicroservices + @"\Adapters\Ntcip1209Adapter";
            String sBackupDir_NtcipAdapter = sMicroservices + @"\Adapters\Ntcip1209Adapter";
            CopyDirectory(sTargetDir__NtcipAdapter, sBackupDir_NtcipAdapter);

            String sTargetDir__NtcipM64Adapter = sTargetDirMicroservices + @"\Adapters\NtcipM64Adapter";
            String sBackupDir_NtcipM64Adapter = sMicroservices + @"\Adapters\NtcipM64Adapter";
            if (Directory.Exists(sTargetDir__NtcipM64Adapter))
            {
                CopyDirectory(sTargetDir__NtcipM64Adapter, sBackupDir_NtcipM64Adapter);
            }

            return strBackupDir;
        }
        /// <summary>
        /// Backs up only when GetInstallationType reports something other than a new installation.
        /// Because bNewInstall is fixed to false here, the log move inside runs every time the
        /// backup runs.
        /// </summary>
        public void OmniaNTCIPAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            // Evaluate Installation Type
            InstallationType enumInstallationType = GetInstallationType(bNewInstall);

            if (enumInstallationType != InstallationType.NEW_INSTALLATION)
            {
                String strBackupDir = OmniaNTCIPAdapter_BackupResources(enumInstallationType);

                //*************
                Log("************* End Backup **************");
                //*************

                if (!bNewInstall)
                {
                    // Move log file of the product to update
                    // Target directory
                    String sSourceLogFilePathDir = OSP.TargetDir + "Installer\\OmniaSetupNTCIP1209AdapterCustomActions";
                    // The pattern matches any file name ending in an underscore followed by the
                    // product log name, so every such log, whatever its prefix, is moved into the
                    // backup folder.
                    String strTargetLogFilesSearchCriteria = String.Format("*_{0}", MS_NTCIP1209_ADAPTER_SETUP_PRODUCT_LOG);

                    MoveFileTypeFromDirectory(sSourceLogFilePathDir, strBackupDir, strTargetLogFilesSearchCriteria, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }
        /// <summary>
        /// Writes the operation start time to the registry as the last product update, but only for
        /// an update. A new installation leaves the registry untouched and is only logged.
        /// </summary>
        public void OmniaNTCIPAdapter_SetUpdateInfo(bool bNewInstall)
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
        /// Unregisters both NTCIP services by name, passing the Installer folder as the command
        /// path, without first checking whether either service exists. CheckUnzip and
        /// UninstallActions both call this.
        /// </summary>
        private void OmniaNTCIPAdapter_UnregisterWinServices()
        {
            Log(String.Format("NTCIPAdapter Services uninstall"));
            //*****************************
            String cmdPath = OSP.TargetDir + "Installer";
            //*****************************
            UnregisterService("NTCIP1209Adapter" /* SERVICE NAME */, cmdPath);
            UnregisterService("NtcipM64Adapter" /* SERVICE NAME */, cmdPath);
        }

        /// <summary>
        /// Each service is registered only if its exe is on disk, so an adapter whose exe is
        /// missing is skipped without a log entry. Default recovery options are set right after
        /// each registration, by the same service name.
        /// </summary>
        private void OmniaNTCIPAdapter_RegisterWinServices()
        {
            Log(String.Format("NTCIPAdapter Services Install"));
            //*****************************
            String cmdPath = OSP.TargetDir + "Installer";
            //*****************************
            String sProgramFilesDir = OSP.TargetDir;
            String sMicroservices = sProgramFilesDir + "Microservices";
            String strAdapters = sMicroservices + "\\Adapters";

            String strNtcipAdapterDir = strAdapters + "\\Ntcip1209Adapter";
            String strNtcipAdapterExePath = strNtcipAdapterDir + "\\Ntcip1209Adapter.exe";

            if (File.Exists(strNtcipAdapterExePath))
            {
                RegisterService("NTCIP1209Adapter" /* SERVICE NAME */, "Omnia Microservice - NTCIP1209Adapter" /* DISPLAY NAME */, "Omnia Microservice NTCIP1209Adapter Service" /* DESCRIPTION */, strNtcipAdapterExePath /* EXE PATH */);
                RegisterService_SetRecoveryOptionsDefault("NTCIP1209Adapter");
            }
            String strNtcipM64AdapterDir = strAdapters + "\\NtcipM64Adapter";
            String strNtcipM64AdapterExePath = strNtcipM64AdapterDir + "\\NtcipM64Adapter.exe";
            if (File.Exists(strNtcipM64AdapterExePath))
            {
                RegisterService("NtcipM64Adapter" /* SERVICE NAME */, "Omnia Microservice - NtcipM64Adapter" /* DISPLAY NAME */, "Omnia Microservice NtcipM64Adapter Service" /* DESCRIPTION */, strNtcipM64AdapterExePath /* EXE PATH */);
                RegisterService_SetRecoveryOptionsDefault("NtcipM64Adapter");
            }
        }
        /// <summary>
        /// Merges settings from a previous installation. It compares the files matching strFilter
        /// in the target folder with those in the backup folder, logs the comparison summary, and
        /// then calls CopyBackupDirDataToTargetDirData on the result. Both folders must exist. The
        /// backup folder is checked first, so when both are missing only the backup is reported.
        /// Errors are logged with their message and swallowed, so the install carries on.
        /// </summary>
        public void UpdateFileConfigJsonNA1209(String strIniTargetDirectory, String strIniBackupDirectory, String strFilter)
        {
            //////////////////////////////////////////////////////////////////////
            // STEP-JSON: SET JSON FILES CONFIGURATION                          //
            //////////////////////////////////////////////////////////////////////
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigJsonParserCamera = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults fileConfigJsonCompareResultsCamera = fileConfigJsonParserCamera.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(fileConfigJsonCompareResultsCamera.GetStringInfo());

                        // The handler is attached before CopyBackupDirDataToTargetDirData runs, so
                        // log events raised during the copy reach the installer log.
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
        /// A false result from GetBackupDirFromRegistry is treated as a new installation. A backup
        /// value that is empty or only whitespace is logged as undefined. Otherwise each adapter's
        /// settings are merged from the matching backup subfolder.
        /// </summary>
        public void OmniaNTCIPAdapter_UpdateActions()
        {
            Log("Update actions");

            bool bGetBackupDirFromRegistryRESULT = OSP.GetBackupDirFromRegistry();

            if (bGetBackupDirFromRegistryRESULT)
            {
                if (OSP.BackupDir.Trim() != String.Empty)
                {
                    // Adapters
                    String sBackupDirMicroservicesAdapters = OSP.BackupDir + "\\Microservices\\Adapters";

                    // The target path appends "Microservices" straight onto OSP.TargetDir, so
                    // TargetDir has to end in a backslash for this path to be well formed.
                    String sTargetDirMicroservicesAdapters = OSP.TargetDir + "Microservices\\Adapters";

                    String sTargetPath = sTargetDirMicroservicesAdapters + @"\Ntcip1209Adapter";
                    String sBackupPath = sBackupDirMicroservicesAdapters + @"\Ntcip1209Adapter";

                    // Only files ending in settings.json are compared, the same set that
                    // SetFileJsonConfig filled with values.
                    UpdateFileConfigJsonNA1209(sTargetPath, sBackupPath, "*settings.json");

                    String sTargetPath2 = sTargetDirMicroservicesAdapters + @"\NtcipM64Adapter";
                    String sBackupPath2 = sBackupDirMicroservicesAdapters + @"\NtcipM64Adapter";

                    UpdateFileConfigJsonNA1209(sTargetPath2, sBackupPath2, "*settings.json");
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
        /// Replaces the default Redis and broker placeholders with the values held in OSP, in every
        /// *settings.json under strTargetDir. An empty or missing folder, for example an adapter
        /// that was never extracted, produces only a warning.
        /// </summary>
        private void OmniaNTCIPAdapter_SetFileJsonConfig(String strTargetDir)
        {
            //////////////////////////////////////////////////////////////////////
            // STEP-JSON: SET JSON FILES CONFIGURATION                          //
            //////////////////////////////////////////////////////////////////////
            if ((strTargetDir != String.Empty) && (Directory.Exists(strTargetDir)))
            {
                // SearchOption.AllDirectories rewrites settings files in subfolders too. A folder
                // with no matches gives an empty array, so nothing happens and no per-file log is
                // written.
                String[] sFilePaths = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string sFilePath in sFilePaths)
                {
                    // Each file has its own try block, so a file that fails is logged with its
                    // full exception text and the loop moves on to the next file.
                    try
                    {
                        Log(String.Format("Set {0} file", sFilePath));

                        ReplaceInFile(sFilePath, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(sFilePath, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(sFilePath, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);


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
        /// Builds both adapter folder paths from OSP.TargetDir and configures each. A missing
        /// NtcipM64Adapter folder only produces a warning from the helper.
        /// </summary>
        private void OmniaNTCIPAdapter_SetFileConfig()
        {
            // SERVICES
            String strProgramFilesDir = OSP.TargetDir;
            //*****************************
            // Microservices
            String strMicroservices = strProgramFilesDir + "Microservices";
            // Adapters
            String strAdapters = strMicroservices + "\\Adapters";
            String strNtcipAdapterDir = strAdapters + @"\Ntcip1209Adapter";
            String strNtcipM64AdapterDir = strAdapters + @"\NtcipM64Adapter";
            OmniaNTCIPAdapter_SetFileJsonConfig(strNtcipAdapterDir);
            OmniaNTCIPAdapter_SetFileJsonConfig(strNtcipM64AdapterDir);
        }
        /// <summary>
        /// Placeholders are filled first, services are registered next, and UpdateActions runs
        /// last, so the merge from the backup is applied after the fresh substitution.
        /// </summary>
        public void OmniaNTCIPAdapter_CommitActions()
        {
            OmniaNTCIPAdapter_SetFileConfig();
            //*****************************
            OmniaNTCIPAdapter_RegisterWinServices();
            //*****************************
            OmniaNTCIPAdapter_UpdateActions();
        }
        #endregion // OmniaNTCIPAdapter_Install Methods

        #region OmniaNTCIPAdapter_Uninstall Methods
        /// <summary>
        /// Removes both adapter folders. UninstallActions calls it only after the backup has copied
        /// them and their services have been unregistered.
        /// </summary>
        public void OmniaNTCIPAdapter_DeleteWorkingDirectories()
        {
            String strOmniaNetDir = OSP.TargetDir ;
            // Microservices
            String strMicroservices = strOmniaNetDir + "\\Microservices";
            String strNtcipAdapterDir = strMicroservices + @"\Adapters\Ntcip1209Adapter";
            String strNtcipM64AdapterDir = strMicroservices + @"\Adapters\NtcipM64Adapter";
            //*****************************
            // Working directories 
            DeletePathRecursively(strNtcipAdapterDir, true);
            DeletePathRecursively(strNtcipM64AdapterDir, true);
        }
        /// <summary>
        /// The backup has to come before deletion because it copies the very folders that
        /// DeleteWorkingDirectories removes. Services are unregistered before their folders are
        /// deleted.
        /// </summary>
        public void OmniaNTCIPAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia NTCIPAdapter Uninstall actions START");

            // Backup
            OmniaNTCIPAdapter_BackupBeforeUninstall();

            // UnregisterWinServices
            OmniaNTCIPAdapter_UnregisterWinServices();

            //*****************************
            OmniaNTCIPAdapter_DeleteWorkingDirectories();
            //*****************************

            Log("OMNIA Platform Installer - Omnia NTCIPAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion // OmniaNTCIPAdapter_Uninstall Methods

        #endregion // OmniaNTCIPAdapter Source Code
    }
}
