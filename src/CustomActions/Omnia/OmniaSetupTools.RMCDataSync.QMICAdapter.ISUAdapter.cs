/*
 * Installs, configures, backs up and removes three groups of adapter microservices (Data Sync,
 * QMIC and ISU), which ship as zip files under the target's Microservices\Adapters folder and run
 * as Windows services. For each group, CheckUnzip first unregisters that group's services and then
 * extracts its archives. The Data Sync and QMIC CommitActions fill setup values into every
 * *settings.json, register a service for each adapter executable found, and compare the settings
 * with those in the backup directory recorded in the registry. The UninstallActions copy the
 * adapter folders into a new backup directory, store that directory in the registry, unregister
 * the services and delete the folders. All methods share the OSP parameter object, the log and the
 * start time taken when the SetupTools instance was built.
 */
namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    using Elvovia.Setup.ClassLibraries.FileConfigParser;    
    using Elvovia.Setup.ClassLibraries.FileIniParser;
    using Elvovia.Setup.ClassLibraries.FileJsonParser;
    using System;
    using System.Collections.Generic;
    using System.Configuration.Install;
    using System.Data.OleDb;
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.Windows.Forms;

    public partial class OmniaSetupTools : SetupTools
    {
        #region RMC Microservices - Data Sync

        #region OmniaSetupRMCDataSyncCustomActions

        /// <summary>
        /// customaction CheckUnzip
        /// </summary>
        /// <param name="bShowMessageAndThrowException"></param>
        /// <returns></returns>
        public bool OmniaRMCDataSync_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Starts true and turns false only when an existing archive fails to extract or the
            // block throws. An archive that is absent is skipped without counting as a failure, so
            // with no zips present the method returns true.
            bool bRetCode = true;

            // Stop service, If already registered
            OmniaRMCDataSync_UnregisterWinServices();

            try
            {
                string strMicroservicesDir = OSP.TargetDir + "\\Microservices";
                string strInstallMSPath = OSP.TargetDir + "\\" + "Microservices";
                string strInstallMSAdaptersPath = strInstallMSPath + "\\" + "Adapters";
                string strMSPath_EAMS = strInstallMSAdaptersPath + "\\" + "EamsGisAdapter.zip";
                string strMSPath_ServiceRequest = strInstallMSAdaptersPath + "\\" + "ServiceRequestAdapter.zip";
                string strMSPath_ServiceRequestFault = strInstallMSAdaptersPath + "\\" + "ServiceRequestFaultAdapter.zip";

                //
                // Collect in a list tohe MicroService's zip files
                List<string> listMS = new List<string>();
                // The list of archives is fixed. An adapter added here also needs matching entries
                // in the backup, register, unregister, settings and delete methods below, because
                // each of them spells out the folder names again.
                listMS.Add(strMSPath_EAMS);
                listMS.Add(strMSPath_ServiceRequest);
                listMS.Add(strMSPath_ServiceRequestFault);

                //
                // Unzip each MICROSERVICE subfolder
                foreach (string strZipFile in listMS)
                {
                    if (File.Exists(strZipFile))
                    {
                        // Unzip microservice folder
                        if (!UnZipFiles(strZipFile, Path.GetDirectoryName(strZipFile), null, false))
                        {
                            bRetCode = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for errors outside UnZipFiles, since that method catches its own.
                // The message is logged, and nothing is thrown unless the caller set the flag.
                bRetCode = false;

                string strMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMessage);
            }

            //
            // Throw Exception
            if ((bShowMessageAndThrowException == true) && (bRetCode == false))
            {
                // With the flag set, a failure is shown in a modal dialog and then raised as
                // InstallException, so the installer treats this custom action as failed. With the
                // flag clear, the caller only receives false.
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                throw new InstallException(strMessage);
            }

            return bRetCode;
        }

        /// <summary>
        /// OmniaRMCDataSync_BackupResources
        /// </summary>
        /// <param name="iInstallationType"></param>
        /// <returns></returns>
        public string OmniaRMCDataSync_BackupResources(InstallationType iInstallationType)
        {
            // Create the new backup directory
            string strNewBackupDir = GetBackupDir(iInstallationType);
            // Stamps the in-memory last-update date with _dtStartOperation, the moment the
            // SetupTools instance was built, formatted day first with a 24-hour clock. This method
            // itself only calls SetBackupDirInRegistry for the registry.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            // Update the backup directory
            OSP.BackupDir = strNewBackupDir;

            // Write Registry keys
            OSP.SetBackupDirInRegistry();

            // The backup directory is saved to the registry before any copy, so it is recorded
            // even if a copy later fails. OmniaRMCDataSync_UpdateActions reads it back through
            // GetBackupDirFromRegistry in a later commit and pairs its folders with the installed
            // ones.
            Log("---------------------------------------------------------------------------------------");

            //
            // local
            string strAdaptersSourceDir = OSP.TargetDir + "Microservices" + "\\" + "Adapters";
            // Source paths are appended straight to OSP.TargetDir, so that value is expected to
            // end with a backslash. The destination mirrors the Microservices\Adapters layout
            // under the new backup directory, which is the layout UpdateActions looks for.
            string strAdaptersDestinationDir = strNewBackupDir + "\\" + "Microservices" + "\\" + "Adapters";
            // Each adapter folder is later copied recursively with overwrite. CopyDirectory logs a
            // warning and skips a source that does not exist, so an adapter that was never
            // installed leaves no folder in the backup.
            string strEAMSSrcDirFolder = strAdaptersSourceDir + "\\" + "EamsGisAdapter";
            string strSRSrcDirFolder = strAdaptersSourceDir + "\\" + "ServiceRequestAdapter";
            string strSRFSrcDirFolder = strAdaptersSourceDir + "\\" + "ServiceRequestFaultAdapter";

            // Create destination subfolder, if not exists
            string strEAMSDstDirFolder = strAdaptersDestinationDir + "\\" + "EamsGisAdapter";
            string strSRDstDirFolder = strAdaptersDestinationDir + "\\" + "ServiceRequestAdapter";
            string strSRFDstDirFolder = strAdaptersDestinationDir + "\\" + "ServiceRequestFaultAdapter";

            // CopyDirectory
            CopyDirectory(strEAMSSrcDirFolder, strEAMSDstDirFolder);
            CopyDirectory(strSRSrcDirFolder, strSRDstDirFolder);
            CopyDirectory(strSRFSrcDirFolder, strSRFDstDirFolder);

            // Returned so the caller can move this group's setup logs into the same directory.
            return strNewBackupDir;
        }

        /// <summary>
        /// OmniaRMCDataSync_BackupBeforeUninstall
        /// </summary>
        public void OmniaRMCDataSync_BackupBeforeUninstall()
        {
            // Passed to GetInstallationType and never changed afterwards. As a result, the
            // log-moving branch below runs every time a backup was made.
            bool bNewInstall = false;

            // Get the installation type
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Backup before uninstallation
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Create the new backup directory and backup all
                string strNewBackupDir = OmniaRMCDataSync_BackupResources(iInstallationType);
                // The backup is complete at this point. OmniaRMCDataSync_UninstallActions relies
                // on that, because it deletes the very folders this step just copied.
                Log("************* End Backup **************");

                if (bNewInstall == false)
                {
                    //
                    // Move this file setup log
                    // RMC Data Sync
                    string strLogSourcesPath = OSP.TargetDir + "Installer" + "\\" + "OmniaSetupRMCDataSyncCustomActions";
                    // Matches files whose names end with an underscore followed by the group's
                    // setup log name, in the Installer subfolder named after this group's custom
                    // actions. They are moved with overwrite, so a log of the same name already in
                    // the backup is replaced.
                    string strLogTypeFilter = string.Format("*_{0}", MS_RMC_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strLogSourcesPath, strNewBackupDir, strLogTypeFilter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// OmniaRMCDataSync_SetUpdateInfo
        /// </summary>
        /// <param name="bNewInstall"></param>
        public void OmniaRMCDataSync_SetUpdateInfo(bool bNewInstall)
        {
            // Get the installation type
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Only a new installation leaves the registry untouched. Every other value, including
            // NONE, records the run's start time as the last product update.
            switch (iInstallationType)
            {
                // Update date only if it has not a new installazion
                case InstallationType.NEW_INSTALLATION:
                    Log("New installation - no update time will be inserted in the registry");
                    break;
                default:
                    OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                    OSP.SetLastProductUpdateInRegistry();
                    break;
            }
        }

        /// <summary>
        /// OmniaRMCDataSync_UnregisterWinServices
        /// </summary>
        private void OmniaRMCDataSync_UnregisterWinServices()
        {
            // Removes the three Data Sync services by name. The Installer folder under the target
            // receives one <service name>.InstallLog per unregistration.
            Log(string.Format("RMC Data Sync Services uninstall"));

            string strInstallerPath = OSP.TargetDir + "Installer";

            UnregisterService("EamsGisAdapter", strInstallerPath);
            UnregisterService("ServiceRequestAdapter", strInstallerPath);
            UnregisterService("ServiceRequestFaultAdapter", strInstallerPath);
        }

        /// <summary>
        /// OmniaRMCDataSync_RegisterWinServices
        /// </summary>
        private void OmniaRMCDataSync_RegisterWinServices()
        {
            Log(string.Format("Data Sync Services Install"));

            //
            // Get Installer directory to regiter each service
            string strInstallerPath = OSP.TargetDir + "Installer";
            string strRootDir = OSP.TargetDir;
            string strMicroservicesDir = strRootDir + "Microservices";
            string strMicroserviceAdaptersDir = strMicroservicesDir + "\\Adapters";

            //
            // Register 'EamsGisAdapter'
            string strDataDirName_EAMS = strMicroserviceAdaptersDir + "\\" + "EamsGisAdapter";
            // A service is registered only when its executable exists after extraction, so an
            // adapter whose zip was absent stays unregistered without any message. The service
            // name, folder name and executable name are the same string, and it matches the name
            // used by OmniaRMCDataSync_UnregisterWinServices.
            string strMicroservicePath_EAMS = strDataDirName_EAMS + "\\" + "EamsGisAdapter.exe";
            if (File.Exists(strMicroservicePath_EAMS))
            {
                RegisterService("EamsGisAdapter", "Omnia RMC Data Sync - EamsGisAdapter",
                    "Omnia Microservice EamsGisAdapter Service", strMicroservicePath_EAMS);
                // Recovery options are set by service name after registration. A registration
                // failure is recorded but does not stop this call or the next adapter.
                RegisterService_SetRecoveryOptionsDefault("EamsGisAdapter");
            }

            //
            // Register 'ServiceRequestAdapter'
            string strDataDirName_SR = strMicroserviceAdaptersDir + "\\" + "ServiceRequestAdapter";
            string strMicroservicePath_SR = strDataDirName_SR + "\\" + "ServiceRequestAdapter.exe";
            if (File.Exists(strMicroservicePath_SR))
            {
                // Same pattern for the second adapter, which is checked independently of whether
                // the first was registered.
                RegisterService("ServiceRequestAdapter", "Omnia RMC Data Sync - ServiceRequestAdapter",
                    "Omnia Microservice ServiceRequestAdapter Service", strMicroservicePath_SR);
                RegisterService_SetRecoveryOptionsDefault("ServiceRequestAdapter");
            }

            //
            // Register 'ServiceRequestFaultAdapter'
            string strDataDirName_SRF = strMicroserviceAdaptersDir + "\\" + "ServiceRequestFaultAdapter";
            string strMicroservicePath_SRF = strDataDirName_SRF + "\\" + "ServiceRequestFaultAdapter.exe";
            if (File.Exists(strMicroservicePath_SRF))
            {
                RegisterService("ServiceRequestFaultAdapter", "Omnia RMC Data Sync - ServiceRequestFaultAdapter",
                    "Omnia Microservice ServiceRequestFaultAdapter Service", strMicroservicePath_SRF);
                RegisterService_SetRecoveryOptionsDefault("ServiceRequestFaultAdapter");
            }
        }

        /// <summary>
        /// Compares the files selected by strFilter between an installed adapter folder and its
        /// backed-up copy, logs the comparison summary, then calls CopyBackupDirDataToTargetDirData
        /// on the result. Both folders must exist, otherwise only a NOT FOUND line is logged. Any
        /// exception from parsing or copying is logged and swallowed, so the caller goes on with
        /// the next adapter.
        /// </summary>
        public void UpdateFileConfigJsonRMCDS(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        // Get diff ini bak and props
                        FileConfigJsonDataParser parser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults CompareResults = parser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(CompareResults.GetStringInfo());

                        // The log handler is attached after the summary is logged but before the
                        // copy step, so notifications raised while copying reach
                        // HandleNotify_JsonLogEvent.
                        CompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                        if (CompareResults != null)
                        {
                            CompareResults.CopyBackupDirDataToTargetDirData();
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
        /// OmniaRMCDataSync_UpdateActions
        /// </summary>
        public void OmniaRMCDataSync_UpdateActions()
        {
            // Runs last in OmniaRMCDataSync_CommitActions, after the placeholders are filled and
            // the services registered, so the comparison sees the freshly configured files.
            Log("Update actions");
            // A false result is treated as no previous installation. A true result with a blank
            // directory value means there is nothing to compare. Both cases only log.
            bool bBackupDirExists = OSP.GetBackupDirFromRegistry();
            if (bBackupDirExists)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // Backup paths mirror the layout written by OmniaRMCDataSync_BackupResources,
                    // so each installed adapter folder is paired with the folder of the same name
                    // under the backup.
                    string strBakInstallPath = OSP.BackupDir + "\\" + "Microservices" + "\\" + "Adapters";
                    string strInstallPath = OSP.TargetDir + "Microservices" + "\\" + "Adapters";
                    string strInstallMSPath_EAMS = strInstallPath + "\\" + "EamsGisAdapter";
                    string strInstallMSPath_SR = strInstallPath + "\\" + "ServiceRequestAdapter";
                    string strInstallMSPath_SRF = strInstallPath + "\\" + "ServiceRequestFaultAdapter";
                    string strBakInstallMSPath_EAMS = strBakInstallPath + "\\" + "EamsGisAdapter";
                    string strBakInstallMSPath_SR = strBakInstallPath + "\\" + "ServiceRequestAdapter";
                    string strBakInstallMSPath_SRF = strBakInstallPath + "\\" + "ServiceRequestFaultAdapter";

                    //
                    // Update Json settings RMCDS
                    UpdateFileConfigJsonRMCDS(strInstallMSPath_EAMS, strBakInstallMSPath_EAMS, "*settings.json");
                    // The filter matches names ending in settings.json, such as appsettings.json.
                    // A name like appsettings.Production.json does not end that way and is not
                    // matched.
                    UpdateFileConfigJsonRMCDS(strInstallMSPath_SR, strBakInstallMSPath_SR, "*settings.json");
                    UpdateFileConfigJsonRMCDS(strInstallMSPath_SRF, strBakInstallMSPath_SRF, "*settings.json");
                }
                else
                {
                    // No backup directory - Nothing to do
                    Log("Backup directory not defined");
                }
            }
            else
            {
                // New installation
                Log("New installation - no update action will be performed");
            }
        }

        /// <summary>
        /// OmniaRMCDataSync_SetFileJsonConfig
        /// </summary>
        /// <param name="strTargetDir"></param>
        private void OmniaRMCDataSync_SetFileJsonConfig(string strTargetDir)
        {
            // Update .json files
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                //
                // Set the DEFAULT settings
                string[] strServerFileEntries = Directory.GetFiles(strTargetDir, "*settings.json",
                                    SearchOption.AllDirectories);

                //
                // Iterative replacement
                foreach (string strServiceFileName in strServerFileEntries)
                {
                    // Each file gets its own try, so a failure in one file is logged and the next
                    // file is still processed. ReplaceInFile also catches its own errors, so one
                    // failed replacement does not skip the later ones in the same file.
                    try
                    {
                        // The file list comes from a SearchOption.AllDirectories search, so
                        // settings files in nested subfolders of the adapter are rewritten too.
                        Log(string.Format("Set {0} file", strServiceFileName));

                        //
                        // OMNIA_PLAFORM
                        ReplaceInFile(strServiceFileName, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        // The combined search string is the IP placeholder, then two backslash
                        // characters (the JSON escape of one backslash), then the instance
                        // placeholder. With no instance name, that whole run collapses to the bare
                        // server IP. With an instance name, the IP and instance placeholders are
                        // replaced separately and the separator between them is kept.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            ReplaceInFile(strServiceFileName, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(strServiceFileName, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(strServiceFileName, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // Each remaining placeholder is replaced wherever it occurs,
                        // case-sensitively. ReplaceInFile writes a null value as an empty string,
                        // so an unset OSP setting blanks its placeholder.
                        ReplaceInFile(strServiceFileName, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(strServiceFileName, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(strServiceFileName, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(strServiceFileName, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);                

                        Log(string.Format("End of the {0} file setting", strServiceFileName));
                         
                    }
                    catch (Exception ex)
                    {
                        string strMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strServiceFileName, ex.ToString());
                        Log(strMessage);
                    }
                }
            }
            else
            {
                // Reached for an empty path or for an adapter folder that was never extracted.
                // Only a warning is logged.
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// OmniaRMCDataSync_SetFileConfig
        /// </summary>
        private void OmniaRMCDataSync_SetFileConfig()
        {

            // Called first by OmniaRMCDataSync_CommitActions. Each adapter folder is configured on
            // its own, so a missing folder logs a warning and the other two are still processed.
            string strRootDir = OSP.TargetDir;
            string strMicroservicesDir = strRootDir + "Microservices";
            string strMicroserviceAdaptersDir = strMicroservicesDir + "\\Adapters";
            string strDataDirName_EAMS = strMicroserviceAdaptersDir + "\\" + "EamsGisAdapter";
            string strDataDirName_SR = strMicroserviceAdaptersDir + "\\" + "ServiceRequestAdapter";
            string strDataDirName_SRF = strMicroserviceAdaptersDir + "\\" + "ServiceRequestFaultAdapter";


            //
            // Set EamsGisAdapter.json files
            OmniaRMCDataSync_SetFileJsonConfig(strDataDirName_EAMS);

            //
            // Set ServiceRequestAdapter.json files
            OmniaRMCDataSync_SetFileJsonConfig(strDataDirName_SR);

            //
            // Set ServiceRequestFaultAdapter.json files
            OmniaRMCDataSync_SetFileJsonConfig(strDataDirName_SRF);
        }

        /// <summary>
        /// OmniaRMCDataSync_CommitActions
        /// </summary>
        public void OmniaRMCDataSync_CommitActions()
        {
            // Configure Microservices
            OmniaRMCDataSync_SetFileConfig();

            // Setup Windows Services
            OmniaRMCDataSync_RegisterWinServices();

            // Automatic Update Actions
            // Update config files
            OmniaRMCDataSync_UpdateActions();
        }

        /// <summary>
        /// OmniaRMCDataSync_DeleteWorkingDirectories
        /// </summary>
        public void OmniaRMCDataSync_DeleteWorkingDirectories()
        {
            
            // Each adapter folder is removed together with its contents and the folder itself. A
            // folder that does not exist is skipped without a message, and a failure is logged
            // without stopping the remaining deletions.
            string strRootDir = OSP.TargetDir + "\\Microservices";
            string strMicroserviceAdaptersDir = strRootDir + "\\Adapters";
            string strDataDirName_EAMS = strMicroserviceAdaptersDir + "\\" + "EamsGisAdapter";
            string strDataDirName_SR = strMicroserviceAdaptersDir + "\\" + "ServiceRequestAdapter";
            string strDataDirName_SFR = strMicroserviceAdaptersDir + "\\" + "ServiceRequestFaultAdapter";


            DeletePathRecursively(strDataDirName_EAMS, true);
            DeletePathRecursively(strDataDirName_SR, true);
            DeletePathRecursively(strDataDirName_SFR, true);
        }


        /// <summary>
        /// customaction MSI_UninstallActions: 
        /// Uninstall actions: 
        /// </summary>
        public void OmniaRMCDataSync_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");

            // The order matters: the backup copies the folders that the last step deletes, and the
            // services are unregistered before their executables' folders are removed.
            Log("OMNIA Platform Installer - Omnia RMCDataSync Uninstall actions START");

            // Create the backup if, after uninstalling opertion, the directory will not be empty
            OmniaRMCDataSync_BackupBeforeUninstall();

            // Stop RMC Data Sync Microservices
            OmniaRMCDataSync_UnregisterWinServices();

            // Delete working directories
            OmniaRMCDataSync_DeleteWorkingDirectories();

            //
            Log("OMNIA Platform Installer - Omnia RMCDataSync Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion

        #endregion


        #region RMC Microservices - QMIC Adaptet

        #region OmniaSetupQMICAdapterCustomActions

        /// <summary>
        /// customaction CheckUnzip
        /// </summary>
        /// <param name="bShowMessageAndThrowException"></param>
        /// <returns></returns>
        public bool OmniaQMICAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Same flow as the Data Sync unzip, for the two QMIC archives. A missing zip is
            // skipped, and a failed extraction makes the result false without stopping the other
            // archive.
            bool bRetCode = true;

            // Stop service, If already registered
            OmniaQMICAdapter_UnregisterWinServices();

            try
            {
                string strMicroservicesDir = OSP.TargetDir + "\\Microservices";
                string strInstallMSPath = OSP.TargetDir + "\\" + "Microservices";
                string strInstallMSAdaptersPath = strInstallMSPath + "\\" + "Adapters";
                string strMSPath_QMICMA = strInstallMSAdaptersPath + "\\" + "QmicMeasurementAdapter.zip";
                string strMSPath_QMICNA = strInstallMSAdaptersPath + "\\" + "QmicNetworkAdapter.zip";

                //
                // Collect in a list tohe MicroService's zip files
                List<string> listMS = new List<string>();
                // Adding a QMIC adapter means repeating its name in the backup, register,
                // unregister, settings and delete methods of this group as well.
                listMS.Add(strMSPath_QMICMA);
                listMS.Add(strMSPath_QMICNA);

                //
                // Unzip each MICROSERVICE subfolder
                foreach (string strZipFile in listMS)
                {
                    if (File.Exists(strZipFile))
                    {
                        // Unzip microservice folder
                        if (!UnZipFiles(strZipFile, Path.GetDirectoryName(strZipFile), null, false))
                        {
                            bRetCode = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRetCode = false;

                string strMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMessage);
            }

            //
            // Throw Exception
            if ((bShowMessageAndThrowException == true) && (bRetCode == false))
            {
                // As in the other groups, the flag decides between returning false and showing a
                // modal dialog followed by InstallException.
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                throw new InstallException(strMessage);
            }

            return bRetCode;
        }

        /// <summary>
        /// OmniaQMICAdapter_BackupResources_GetStep
        /// </summary>
        /// <param name="strOmniaNetDirRoot"></param>
        /// <param name="iStep"></param>
        public void OmniaQMICAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            // lDim starts at -1 and is discarded after the call, so only the step count reaches
            // the caller. The work is done by OmniaQMICAdapter_BackupResources_GetDimAndStep.
            long lDim = -1;
            OmniaQMICAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// OmniaQMICAdapter_BackupResources_GetDimAndStep
        /// </summary>
        /// <param name="strOmniaNetDirRoot"></param>
        /// <param name="lDim"></param>
        /// <param name="iStep"></param>
        public void OmniaQMICAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // iStep is reset to 0 before GetDimAndStep runs, so a value passed in by the caller is
            // not carried into the count, while lDim is passed through as given. The source is the
            // whole <root>Microservices folder, including other groups' adapters. The root is
            // expected to end with a separator, since the name is appended without one.
            iStep = 0;
            string strSourcePath = strOmniaNetDirRoot + "Microservices";
            GetDimAndStep(strSourcePath, ref lDim, ref iStep);
        }

        /// <summary>
        /// OmniaQMICAdapter_BackupResources
        /// </summary>
        /// <param name="iInstallationType"></param>
        /// <returns></returns>
        public string OmniaQMICAdapter_BackupResources(InstallationType iInstallationType)
        {
            // Create the new backup directory
            string strNewBackupDir = GetBackupDir(iInstallationType);
            // Same sequence as the Data Sync backup: a new directory from GetBackupDir, the
            // start-time stamp, the registry update, then a recursive copy of the two QMIC adapter
            // folders into <backup>\Microservices\Adapters.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            // Update the backup directory
            OSP.BackupDir = strNewBackupDir;

            // Write Registry keys
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            //
            // local
            string strAdaptersSourceDir = OSP.TargetDir + "Microservices" + "\\" + "Adapters";
            string strAdaptersDestinationDir = strNewBackupDir + "\\" + "Microservices" + "\\" + "Adapters";
            string strQMICMASrcDirFolder = strAdaptersSourceDir + "\\" + "QmicMeasurementAdapter";
            string strQMICNASrcDirFolder = strAdaptersSourceDir + "\\" + "QmicNetworkAdapter";

            // Create destination subfolder, if not exists
            string strQMICMADstDirFolder = strAdaptersDestinationDir + "\\" + "QmicMeasurementAdapter";
            string strQMICNADstDirFolder = strAdaptersDestinationDir + "\\" + "QmicNetworkAdapter";

            // CopyDirectory
            CopyDirectory(strQMICMASrcDirFolder, strQMICMADstDirFolder);
            // A missing QMIC folder only logs a warning in CopyDirectory, and the directory is
            // still returned.
            CopyDirectory(strQMICNASrcDirFolder, strQMICNADstDirFolder);
            
            return strNewBackupDir;
        }

        /// <summary>
        /// OmniaQMICAdapter_BackupBeforeUninstall
        /// </summary>
        public void OmniaQMICAdapter_BackupBeforeUninstall()
        {
            // As in the other groups this stays false, so the QMIC setup logs are moved into the
            // new backup directory after every backup.
            bool bNewInstall = false;

            // Get the installation type
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Backup before uninstallation
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Create the new backup directory and backup all
                string strNewBackupDir = OmniaQMICAdapter_BackupResources(iInstallationType);
                Log("************* End Backup **************");

                if (bNewInstall == false)
                {
                    //
                    // Move this file setup log
                    // QMIC Adapter
                    string strLogSourcesPathQMIC = OSP.TargetDir + "Installer" + "\\" + "OmniaSetupQMICAdapterCustomActions";
                    // Logs are taken from the Installer subfolder of the QMIC custom actions and
                    // selected by the QMIC setup log name, so logs of the other groups stay where
                    // they are.
                    string strLogTypeFilterQMIC = string.Format("*_{0}", MS_QMIC_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strLogSourcesPathQMIC, strNewBackupDir, strLogTypeFilterQMIC, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// OmniaQMICAdapter_SetUpdateInfo
        /// </summary>
        /// <param name="bNewInstall"></param>
        public void OmniaQMICAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // Get the installation type
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Only NEW_INSTALLATION skips the registry write; every other type stores the start
            // time.
            switch (iInstallationType)
            {
                // Update date only if it has not a new installazion
                case InstallationType.NEW_INSTALLATION:
                    Log("New installation - no update time will be inserted in the registry");
                    break;
                default:
                    OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                    OSP.SetLastProductUpdateInRegistry();
                    break;
            }
        }
        
        /// <summary>
        /// OmniaQMICAdapter_UnregisterWinServices
        /// </summary>
        private void OmniaQMICAdapter_UnregisterWinServices()
        {
            // Only the measurement and network adapter services belong to this group; Data Sync
            // and ISU services are not touched.
            Log(string.Format("QMICAdapter Services uninstall"));

            string strInstallerPath = OSP.TargetDir + "Installer";

            UnregisterService("QmicMeasurementAdapter", strInstallerPath);
            UnregisterService("QmicNetworkAdapter", strInstallerPath);
        }

        /// <summary>
        /// OmniaQMICAdapter_RegisterWinServices
        /// </summary>
        private void OmniaQMICAdapter_RegisterWinServices()
        {
            Log(string.Format("QMICAdapter Services Install"));

            //
            // Get Installer directory to regiter each service
            string strInstallerPath = OSP.TargetDir + "Installer";
            string strRootDir = OSP.TargetDir;
            string strMicroservicesDir = strRootDir + "Microservices";
            string strMicroserviceAdaptersDir = strMicroservicesDir + "\\Adapters";

            //
            // Register 'QmicMeasurementAdapter'
            string strDataDirName_QMICMA = strMicroserviceAdaptersDir + "\\" + "QmicMeasurementAdapter";
            string strMicroservicePath_QMICMA = strDataDirName_QMICMA + "\\" + "QmicMeasurementAdapter.exe";
            // Registration follows the Data Sync pattern: only when the executable was extracted,
            // then default recovery options by service name.
            if (File.Exists(strMicroservicePath_QMICMA))
            {
                RegisterService("QmicMeasurementAdapter", "Omnia QMIC Adapter - QmicMeasurementAdapter",
                    "Omnia Microservice QmicMeasurementAdapter Service", strMicroservicePath_QMICMA);
                RegisterService_SetRecoveryOptionsDefault("QmicMeasurementAdapter");
            }

            //
            // Register 'QmicNetworkAdapter'
            string strDataDirName_QMICNA = strMicroserviceAdaptersDir + "\\" + "QmicNetworkAdapter";
            string strMicroservicePath_QMICNA = strDataDirName_QMICNA + "\\" + "QmicNetworkAdapter.exe";
            if (File.Exists(strMicroservicePath_QMICNA))
            {
                RegisterService("QmicNetworkAdapter", "Omnia QMIC Adapter - QmicNetworkAdapter",
                    "Omnia Microservice QmicNetworkAdapter Service", strMicroservicePath_QMICNA);
                RegisterService_SetRecoveryOptionsDefault("QmicNetworkAdapter");
            }
        }

        /// <summary>
        /// UpdateFileConfigJsonQMICA
        /// </summary>
        public void UpdateFileConfigJsonQMICA(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Same comparison as UpdateFileConfigJsonRMCDS, kept as a separate method for the QMIC
            // group, so a change to one does not affect the other.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        // Get diff ini bak and props
                        FileConfigJsonDataParser parser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults CompareResults = parser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(CompareResults.GetStringInfo());

                        // Attached before the copy step so its notifications are logged.
                        CompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                        if (CompareResults != null)
                        {
                            CompareResults.CopyBackupDirDataToTargetDirData();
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
        /// OmniaQMICAdapter_UpdateActions
        /// </summary>
        public void OmniaQMICAdapter_UpdateActions()
        {
            Log("Update actions");
            // Same registry check as the Data Sync update: no stored directory means a new
            // installation, and a blank one means nothing to compare.
            bool bBackupDirExists = OSP.GetBackupDirFromRegistry();
            if (bBackupDirExists)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // Paired with the QMIC folders written by OmniaQMICAdapter_BackupResources
                    // under the recorded backup directory.
                    string strBakInstallPath = OSP.BackupDir + "\\" + "Microservices" + "\\" + "Adapters";
                    string strInstallPath = OSP.TargetDir + "Microservices" + "\\" + "Adapters";
                    string strInstallMSPath_QMICMA = strInstallPath + "\\" + "QmicMeasurementAdapter";
                    string strInstallMSPath_QMICNA = strInstallPath + "\\" + "QmicNetworkAdapter";
                    string strBakInstallMSPath_QMICMA = strBakInstallPath + "\\" + "QmicMeasurementAdapter";
                    string strBakInstallMSPath_QMICNA = strBakInstallPath + "\\" + "QmicNetworkAdapter";

                    //
                    // Update Json settings QMICA
                    UpdateFileConfigJsonQMICA(strInstallMSPath_QMICMA, strBakInstallMSPath_QMICMA, "*settings.json");
                    UpdateFileConfigJsonQMICA(strInstallMSPath_QMICNA, strBakInstallMSPath_QMICNA, "*settings.json");
                }
                else
                {
                    // No backup directory - Nothing to do
                    Log("Backup directory not defined");
                }
            }
            else
            {
                // New installation
                Log("New installation - no update action will be performed");
            }
        }

        /// <summary>
        /// OmniaQMICAdapter_SetFileJsonConfig
        /// </summary>
        /// <param name="strTargetDir"></param>
        private void OmniaQMICAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // Update .json files
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                //
                // Set the DEFAULT settings
                string[] strServerFileEntries = Directory.GetFiles(strTargetDir, "*settings.json",
                                    SearchOption.AllDirectories);

                //
                // Iterative replacement
                foreach (string strServiceFileName in strServerFileEntries)
                {

                    // Per-file try, as in the Data Sync version: one bad file is logged and the
                    // others are still configured.
                    try
                    {
                        Log(string.Format("Set {0} file", strServiceFileName));

                        //
                        // OMNIA_PLAFORM
                        ReplaceInFile(strServiceFileName, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        // With an empty SqlServerInstanceName, the IP placeholder, the
                        // JSON-escaped backslash and the instance placeholder are replaced
                        // together by the bare IP.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            ReplaceInFile(strServiceFileName, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(strServiceFileName, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(strServiceFileName, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // The database placeholder here is DEFAULT_MST_SERVER_NAME, filled from
                        // MisticDBName, whereas the Data Sync files use DEFAULT_OMN_SERVER_NAME
                        // with OmniaDBName.
                        ReplaceInFile(strServiceFileName, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        // The three DEFAULT_NEO_SERVER placeholders take the PostGreSQL IP, port
                        // and database name. These values are not substituted in the Data Sync
                        // files.
                        ReplaceInFile(strServiceFileName, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(strServiceFileName, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(strServiceFileName, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        ReplaceInFile(strServiceFileName, DEFAULT_REDIS_IP, OSP.RedisIP);

                        ReplaceInFile(strServiceFileName, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(strServiceFileName, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        Log(string.Format("End of the {0} file setting", strServiceFileName));
                    }
                    catch (Exception ex)
                    {
                        string strMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strServiceFileName, ex.ToString());
                        Log(strMessage);
                    }
                }
            }
            else
            {
                // Logged for an empty path or for a QMIC folder that was not extracted.
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// OmniaQMICAdapter_SetFileConfig
        /// </summary>
        private void OmniaQMICAdapter_SetFileConfig()
        {
            // Called first by OmniaQMICAdapter_CommitActions, which then registers the services
            // and compares with the backup. Each folder is configured on its own, so a missing one
            // only logs a warning.
            string strRootDir = OSP.TargetDir + "Microservices";
            string strMicroserviceAdaptersDir = strRootDir + "\\Adapters";
            string strDataDirName_QMICMA = strMicroserviceAdaptersDir + "\\" + "QmicMeasurementAdapter";
            string strDataDirName_QMICNA = strMicroserviceAdaptersDir + "\\" + "QmicNetworkAdapter";
            
            //
            // Set QMIC adapters .json files
            OmniaQMICAdapter_SetFileJsonConfig(strDataDirName_QMICMA);
            OmniaQMICAdapter_SetFileJsonConfig(strDataDirName_QMICNA);
        }

        /// <summary>
        /// OmniaQMICAdapter_CommitActions
        /// </summary>
        public void OmniaQMICAdapter_CommitActions()
        {
            // Configure Microservices
            OmniaQMICAdapter_SetFileConfig();

            // Setup Windows Services
            OmniaQMICAdapter_RegisterWinServices();

            // Automatic Update Actions
            OmniaQMICAdapter_UpdateActions();
        }

        /// <summary>
        /// OmniaQMICAdapter_DeleteWorkingDirectories
        /// </summary>
        public void OmniaQMICAdapter_DeleteWorkingDirectories()
        {
            // Deletes both QMIC adapter folders with their contents; the other adapters under
            // Adapters remain.
            string strRootDir = OSP.TargetDir + "\\Microservices";
            string strMicroserviceAdaptersDir = strRootDir + "\\Adapters";
            string strMicroserviceAdaptersDir_QMICMA = strMicroserviceAdaptersDir + "\\" + "QmicMeasurementAdapter";
            string strMicroserviceAdaptersDir_QMICNA = strMicroserviceAdaptersDir + "\\" + "QmicNetworkAdapter";

            DeletePathRecursively(strMicroserviceAdaptersDir_QMICMA, true);
            DeletePathRecursively(strMicroserviceAdaptersDir_QMICNA, true);
        }

        /// <summary>
        /// customaction MSI_UninstallActions: 
        /// Uninstall actions: 
        /// </summary>
        public void OmniaQMICAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");

            // Backup, then unregister, then delete. Deleting before the backup would leave nothing
            // to copy, and the services are removed before the folders holding their executables.
            Log("OMNIA Platform Installer - Omnia QMICAdapter Uninstall actions START");

            // Create the backup if, after uninstalling opertion, the directory will not be empty
            OmniaQMICAdapter_BackupBeforeUninstall();

            // Stop QMIC Adapter Microservices
            OmniaQMICAdapter_UnregisterWinServices();

            // Delete working directories
            OmniaQMICAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia QMICAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion

        #endregion


        #region RMC Microservices - ISU Adapter

        #region OmniaSetupISUAdapterCustomActions

        /// <summary>
        /// customaction CheckUnzip
        /// </summary>
        /// <param name="bShowMessageAndThrowException"></param>
        /// <returns></returns>
        public bool OmniaISUAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Same unzip flow for the two ISU archives; only the archive names differ from the
            // other groups.
            bool bRetCode = true;

            // Stop service, If already registered
            OmniaISUAdapter_UnregisterWinServices();

            try
            {
                string strMicroservicesDir = OSP.TargetDir + "\\Microservices";
                string strInstallMSPath = OSP.TargetDir + "\\" + "Microservices";
                string strInstallMSAdaptersPath = strInstallMSPath + "\\" + "Adapters";
                string strMSPath_IsuRoutingWSDLPackage = strInstallMSAdaptersPath + "\\" + "IsuRoutingAdapter.zip";
                string strMSPath_IsuVehicleWSDLPackage = strInstallMSAdaptersPath + "\\" + "IsuVehicleAdapter.zip";

                //
                // Collect in a list tohe MicroService's zip files
                List<string> listMS = new List<string>();
                // Both archives are optional: a missing one is skipped and leaves the result true.
                listMS.Add(strMSPath_IsuRoutingWSDLPackage);
                listMS.Add(strMSPath_IsuVehicleWSDLPackage);

                //
                // Unzip each MICROSERVICE subfolder
                foreach (string strZipFile in listMS)
                {
                    if (File.Exists(strZipFile))
                    {
                        // Unzip microservice folder
                        if (!UnZipFiles(strZipFile, Path.GetDirectoryName(strZipFile), null, false))
                        {
                            bRetCode = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRetCode = false;

                string strMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strMessage);
            }

            //
            // Throw Exception
            if ((bShowMessageAndThrowException == true) && (bRetCode == false))
            {
                // As elsewhere, the flag turns a failure into a modal dialog followed by
                // InstallException.
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                throw new InstallException(strMessage);
            }

            return bRetCode;
        }

        /// <summary>
        /// OmniaISUAdapter_BackupResources_GetStep
        /// </summary>
        /// <param name="strOmniaNetDirRoot"></param>
        /// <param name="iStep"></param>
        public void OmniaISUAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            // Same wrapper as the QMIC version: the size result is dropped and only iStep reaches
            // the caller.
            long lDim = -1;
            OmniaISUAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// OmniaISUAdapter_BackupResources_GetDimAndStep
        /// </summary>
        /// <param name="strOmniaNetDirRoot"></param>
        /// <param name="lDim"></param>
        /// <param name="iStep"></param>
        public void OmniaISUAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // Measures the whole Microservices folder under the root, not just the ISU adapters,
            // so for the same root it covers the same folder as the QMIC version.
            iStep = 0;
            string strSourcePath = strOmniaNetDirRoot + "Microservices";
            GetDimAndStep(strSourcePath, ref lDim, ref iStep);
        }

        /// <summary>
        /// OmniaISUAdapter_BackupResources
        /// </summary>
        /// <param name="iInstallationType"></param>
        /// <returns></returns>
        public string OmniaISUAdapter_BackupResources(InstallationType iInstallationType)
        {
            // Create the new backup directory
            string strNewBackupDir = GetBackupDir(iInstallationType);
            // Same backup sequence as the other groups: stamp, record the directory in the
            // registry, then copy the two ISU adapter folders.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            // Update the backup directory
            OSP.BackupDir = strNewBackupDir;

            // Write Registry keys
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            //
            // local
            string strAdaptersSourceDir = OSP.TargetDir + "Microservices" + "\\" + "Adapters";
            string strAdaptersDestinationDir = strNewBackupDir + "\\" + "Microservices" + "\\" + "Adapters";
            // The source and destination folder names must match those used in
            // OmniaISUAdapter_RegisterWinServices and OmniaISUAdapter_UnregisterWinServices.
            string strIsuRoutingSrcDirFolder = strAdaptersSourceDir + "\\" + "IsuRoutingAdapter";
            string strIsuVehicleSrcDirFolder = strAdaptersSourceDir + "\\" + "IsuVehicleAdapter";

            // Create destination subfolder, if not exists
            string strIsuRoutingDstDirFolder = strAdaptersDestinationDir + "\\" + "IsuRoutingAdapter";
            string strIsuVehicleDstDirFolder = strAdaptersDestinationDir + "\\" + "IsuVehicleAdapter";

            // CopyDirectory
            CopyDirectory(strIsuRoutingSrcDirFolder, strIsuRoutingDstDirFolder);
            CopyDirectory(strIsuVehicleSrcDirFolder, strIsuVehicleDstDirFolder);

            

            return strNewBackupDir;
        }

        /// <summary>
        /// OmniaISUAdapter_BackupBeforeUninstall
        /// </summary>
        public void OmniaISUAdapter_BackupBeforeUninstall()
        {
            // Never set to true, so the ISU setup logs are moved after every backup.
            bool bNewInstall = false;

            // Get the installation type
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Backup before uninstallation
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Create the new backup directory and backup all
                string strNewBackupDir = OmniaISUAdapter_BackupResources(iInstallationType);
                Log("************* End Backup **************");

                if (bNewInstall == false)
                {
                    //
                    // Move this file setup log
                    // ISU Adapter
                    string strLogSourcesPathISUA = OSP.TargetDir + "Installer" + "\\" + "OmniaSetupISUAdapterCustomActions";
                    // Selects this group's logs by MS_ISUA_ADAPTER_SETUP_PRODUCT_LOG in the
                    // Installer subfolder of the ISU custom actions, then moves them with
                    // overwrite.
                    string strLogTypeFilterISUA = string.Format("*_{0}", MS_ISUA_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strLogSourcesPathISUA, strNewBackupDir, strLogTypeFilterISUA, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// OmniaISUAdapter_SetUpdateInfo
        /// </summary>
        /// <param name="bNewInstall"></param>
        public void OmniaISUAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // Get the installation type
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Records the start time in the registry for every installation type except a new
            // installation.
            switch (iInstallationType)
            {
                // Update date only if it has not a new installazion
                case InstallationType.NEW_INSTALLATION:
                    Log("New installation - no update time will be inserted in the registry");
                    break;
                default:
                    OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                    OSP.SetLastProductUpdateInRegistry();
                    break;
            }
        }
        
        /// <summary>
        /// OmniaISUAdapter_UnregisterWinServices
        /// </summary>
        private void OmniaISUAdapter_UnregisterWinServices()
        {
            // Removes only the routing and vehicle adapter services, each writing its InstallLog
            // into the Installer folder.
            Log(string.Format("ISUAdapter Services uninstall"));

            string strInstallerPath = OSP.TargetDir + "Installer";

            UnregisterService("IsuRoutingAdapter", strInstallerPath);
            UnregisterService("IsuVehicleAdapter", strInstallerPath);
        }

        /// <summary>
        /// OmniaISUAdapter_RegisterWinServices
        /// </summary>
        private void OmniaISUAdapter_RegisterWinServices()
        {
            Log(string.Format("ISUAdapter Services Install"));

            //
            // Get Installer directory to regiter each service
            string strInstallerPath = OSP.TargetDir + "Installer";
            string strRootDir = OSP.TargetDir;
            string strMicroservicesDir = strRootDir + "Microservices";
            string strMicroserviceAdaptersDir = strMicroservicesDir + "\\Adapters";

            //
            // Register 'IsuRoutingAdapter'
            string strDataDirName_IsuRAdapter = strMicroserviceAdaptersDir + "\\" + "IsuRoutingAdapter";
            string strMicroservicePath_IsuRAdapter = strDataDirName_IsuRAdapter + "\\" + "IsuRoutingAdapter.exe";
            // As in the other groups, a service is created only for an executable that is present,
            // and its recovery defaults are applied afterwards.
            if (File.Exists(strMicroservicePath_IsuRAdapter))
            {
                RegisterService("IsuRoutingAdapter", "Omnia ISU Adapter - IsuRoutingAdapter",
                    "Omnia Microservice IsuRoutingAdapter Service", strMicroservicePath_IsuRAdapter);
                RegisterService_SetRecoveryOptionsDefault("IsuRoutingAdapter");
            }

            //
            // Register 'IsuVehicleAdapter'
            string strDataDirName_IsuVAdapter = strMicroserviceAdaptersDir + "\\" + "IsuVehicleAdapter";
            string strMicroservicePath_IsuVAdapter = strDataDirName_IsuVAdapter + "\\" + "IsuVehicleAdapter.exe";
            if (File.Exists(strMicroservicePath_IsuVAdapter))
            {
                RegisterService("IsuVehicleAdapter", "Omnia ISU Adapter - IsuVehicleAdapter",
                    "Omnia Microservice IsuVehicleAdapter Service", strMicroservicePath_IsuVAdapter);
                RegisterService_SetRecoveryOptionsDefault("IsuVehicleAdapter");
            }
        }
        #endregion
        #endregion
    }
}
