/*
 * Installs, configures, backs up and removes the single PATrafficServiceAdapter microservice in
 * Microservices\Adapters under OSP.TargetDir. CheckUnzip unregisters the old service and expands
 * PATrafficServiceAdapter.zip. CommitActions then rewrites the placeholders in each
 * *settings.json, covering database, PostgreSQL, Redis and broker settings, registers the service
 * if its exe exists, and merges settings from the backup folder stored in the registry. Uninstall
 * runs backup, unregistration and folder deletion in that order, because the deletion removes what
 * the backup copies.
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
        #region OmniaPATrafficServiceAdapter Source Code

        #region OmniaPATrafficServiceAdapter_Install Methods

        /// <summary>
        /// Returns true unless an existing zip fails to extract or an exception occurs. A missing
        /// zip counts as success. The service is unregistered before extraction.
        /// </summary>
        public bool OmniaPATrafficServiceAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRESULT = true;

            //  Uninstall Services - Retrocompatibility
            OmniaPATrafficServiceAdapter_UnregisterWinServices();

            // UNZIP Microservices (Backup procedure moves back .zip file)
            try
            {
                //*****************************
                String sTargetDir = OSP.TargetDir + "\\Microservices";
                //*****************************
                // Microservices
                String sMicroservices = sTargetDir + "\\Adapters";

                // Microservices
                // Adapters
                String sPaTrafficServiceAdapterZip = sMicroservices + @"\PATrafficServiceAdapter.zip";

                // The list holds a single zip, Microservices\Adapters\PATrafficServiceAdapter.zip.
                // Despite its name, sMicroservices already points at the Adapters folder.
                List<string> lstZipFilesPath = new List<String>();
                lstZipFilesPath.Add(sPaTrafficServiceAdapterZip);

                foreach (String zipFilePath in lstZipFilesPath)
                {
                    // The archive is expanded into the folder that holds it,
                    // Microservices\Adapters. A false return from UnZipFiles only clears bRESULT.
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
                // Any exception is logged with its message only and turned into a false result
                // rather than being rethrown.
                bRESULT = false;
                //*****************************
                String strLog = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", oException.Message);
                // **********
                // CALL: LOG
                // **********
                Log(strLog);
            }

            // With the flag set, a failure shows a message box and then throws InstallException,
            // so the caller never sees false. With the flag clear, false is returned.
            if ((bShowMessageAndThrowException) && (!bRESULT))
            {
                string strMessageXXXMS = String.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

                MessageBox.Show(strMessageXXXMS, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessageXXXMS);
            }

            return bRESULT;
        }
        /// <summary>
        /// Records the backup folder and the operation start time in OSP and writes the folder to
        /// the registry before copying, so OmniaPATrafficServiceAdapter_UpdateActions can read it
        /// back later. Only the PATrafficServiceAdapter folder is copied, and with no existence
        /// check.
        /// </summary>
        public String OmniaPATrafficServiceAdapter_BackupResources(InstallationType iInstallationType)
        {
            String strBackupDir = GetBackupDir(iInstallationType);

            // Uses the time the operation started, formatted day/month/year with a 24-hour clock.
            OSP.LastProductUpdateDate = this._dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            //*****************************
            // Adapters
            // TARGET
            String sTargetDirMicroservices = OSP.TargetDir + "Microservices";

            // BACKUP
            String sMicroservices = strBackupDir + "\\Microservices";

            // The backup mirrors the target layout,
            // Microservices\Adapters\PATrafficServiceAdapter, so the later merge can pair the two
            // folders.
            String sTargetDir__PATrafficServiceAdapter = sTargetDirMicroservices + "\\Adapters\\PATrafficServiceAdapter";
            String sBackupDir_PATrafficServiceAdapter = sMicroservices + "\\Adapters\\PATrafficServiceAdapter";
            CopyDirectory(sTargetDir__PATrafficServiceAdapter, sBackupDir_PATrafficServiceAdapter);

            return strBackupDir;
        }
        /// <summary>
        /// Does nothing but log for a new installation. bNewInstall stays false, so the log move
        /// always follows a backup.
        /// </summary>
        public void OmniaPATrafficServiceAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            // Evaluate Installation Type
            InstallationType enumInstallationType = GetInstallationType(bNewInstall);

            if (enumInstallationType != InstallationType.NEW_INSTALLATION)
            {
                String strBackupDir = OmniaPATrafficServiceAdapter_BackupResources(enumInstallationType);

                //*************
                Log("************* End Backup **************");
                //*************

                if (!bNewInstall)
                {
                    // Move log file of the product to update
                    // Target directory
                    String sSourceLogFilePathDir = OSP.TargetDir + "Installer\\OmniaSetupPATrafficServiceAdapterCustomActions";
                    // Matches every file whose name ends in an underscore plus the product log
                    // name, whatever comes before the underscore.
                    String strTargetLogFilesSearchCriteria = String.Format("*_{0}", MS_PATS_ADAPTER_SETUP_PRODUCT_LOG);

                    MoveFileTypeFromDirectory(sSourceLogFilePathDir, strBackupDir, strTargetLogFilesSearchCriteria, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }
        /// <summary>
        /// Only an update writes the start time to the registry as the last product update. A new
        /// installation is just logged.
        /// </summary>
        public void OmniaPATrafficServiceAdapter_SetUpdateInfo(bool bNewInstall)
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
        /// Unregisters the service by name with the Installer folder as the command path. It is
        /// called both before extraction and during uninstall, without checking that the service
        /// exists.
        /// </summary>
        private void OmniaPATrafficServiceAdapter_UnregisterWinServices()
        {
            Log(String.Format("Acyclica Adapter Microservices uninstall"));
            //*****************************
            String cmdPath = OSP.TargetDir + "Installer";
            //*****************************
            UnregisterService("PATrafficServiceAdapter" /* SERVICE NAME */, cmdPath);
        }

        /// <summary>
        /// Registers the service and sets its default recovery options only when
        /// PATrafficServiceAdapter.exe exists. Otherwise it does nothing and logs nothing about it.
        /// </summary>
        private void OmniaPATrafficServiceAdapter_RegisterWinServices()
        {
            Log(String.Format("Omnia Acyclica Adapter Services Install"));
            //*****************************
            String cmdPath = OSP.TargetDir + "Installer";
            //*****************************
            String sProgramFilesDir = OSP.TargetDir;
            String sMicroservices = sProgramFilesDir + "Microservices";
            String sAdapters = sMicroservices + "\\Adapters";
            String sAcyclicaAdapterDir = sAdapters + "\\PATrafficServiceAdapter";
            String sAcyclicaAdapterExePath = sAcyclicaAdapterDir + "\\PATrafficServiceAdapter.exe";

            if (File.Exists(sAcyclicaAdapterExePath))
            {
                RegisterService("PATrafficServiceAdapter" /* SERVICE NAME */, "Omnia Microservice - PATrafficServiceAdapter" /* DISPLAY NAME */, "Omnia Microservice PATrafficServiceAdapter Service" /* DESCRIPTION */, sAcyclicaAdapterExePath /* EXE PATH */);
                RegisterService_SetRecoveryOptionsDefault("PATrafficServiceAdapter");
            }
        }
        /// <summary>
        /// Both the backup and the target folder must exist; otherwise the missing one is logged,
        /// with the backup checked first. It compares the matching files, logs the summary, then
        /// calls CopyBackupDirDataToTargetDirData on the result. Exceptions are logged by message
        /// and swallowed, so a failed merge does not stop the install.
        /// </summary>
        public void UpdateFileConfigJsonPATrafficService(String strIniTargetDirectory, String strIniBackupDirectory, String strFilter)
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

                        // The handler is attached before the copy, so log events raised by
                        // CopyBackupDirDataToTargetDirData reach the installer log.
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
        /// When the registry read fails, this is treated as a new installation and nothing is
        /// merged. A whitespace-only backup path is reported as undefined.
        /// </summary>
        public void OmniaPATrafficServiceAdapter_UpdateActions()
        {
            Log("Update actions");

            bool bGetBackupDirFromRegistryRESULT = OSP.GetBackupDirFromRegistry();

            if (bGetBackupDirFromRegistryRESULT)
            {
                if (OSP.BackupDir.Trim() != String.Empty)
                {
                    // Adapters
                    String sBackupDirMicroservicesAdapters = OSP.BackupDir + "\\Microservices\\Adapters";
                    // The target path appends "Microservices" directly to OSP.TargetDir, which
                    // works only if TargetDir ends in a backslash.
                    String sTargetDirMicroservicesAdapters = OSP.TargetDir + "Microservices\\Adapters";


                    String sTargetPath = sTargetDirMicroservicesAdapters + "\\PATrafficServiceAdapter";
                    String sBackupPath = sBackupDirMicroservicesAdapters + "\\PATrafficServiceAdapter";

                    UpdateFileConfigJsonPATrafficService(sTargetPath, sBackupPath, "*settings.json");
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
        /// Each file is handled inside its own try block, so one failing file is logged with its
        /// full exception and the rest are still processed. An empty or missing folder yields only
        /// a warning.
        /// </summary>
        private void OmniaPATrafficServiceAdapter_SetFileJsonConfig(String strTargetDir)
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

                        //Database
                        ReplaceInFile(sFilePath, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // With no SQL Server instance name, the combined placeholder "server IP,
                        // two backslash characters, instance" is replaced by the IP alone. Two
                        // backslashes are how one backslash is written inside a JSON string. For
                        // example, with placeholders X and Y, the text X\\Y becomes just the
                        // server IP.
                        if(string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                            ReplaceInFile(sFilePath, DEFAULT_DB_SERVER_IP+ "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        else
                        {
                            // With an instance name, the IP and instance placeholders are replaced
                            // separately. X\\Y then becomes the server IP, the escaped backslash,
                            // and the instance name, so the separator in the file survives.
                            ReplaceInFile(sFilePath, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(sFilePath, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }
                        // The two catalog-name placeholders are replaced after the server address,
                        // each with its own database name from OSP.
                        ReplaceInFile(sFilePath, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(sFilePath, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        // NEO
                        ReplaceInFile(sFilePath, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        // The PostgreSQL address, port and database name come from OSP and are
                        // written as plain text into the JSON.
                        ReplaceInFile(sFilePath, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(sFilePath, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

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
        /// Configures only the PATrafficServiceAdapter folder under Microservices\Adapters. A
        /// missing folder produces a warning from the helper.
        /// </summary>
        private void OmniaPATrafficServiceAdapter_SetFileConfig()
        {
            // SERVICES
            String sProgramFilesDir = OSP.TargetDir;
            //*****************************
            // Adapters
            String sMicroservices = sProgramFilesDir + "Microservices";
            String sAdapters = sMicroservices + "\\Adapters";
            String sAcyclicaAdapterDir = sAdapters + "\\PATrafficServiceAdapter";
            //*****************************
            // PATrafficServiceAdapter
            OmniaPATrafficServiceAdapter_SetFileJsonConfig(sAcyclicaAdapterDir);
        }
        /// <summary>
        /// Fills the placeholders, then registers the service, then merges from the backup last, so
        /// the merged settings are applied after the fresh substitution.
        /// </summary>
        public void OmniaPATrafficServiceAdapter_CommitActions()
        {
            OmniaPATrafficServiceAdapter_SetFileConfig();
            //*****************************
            OmniaPATrafficServiceAdapter_RegisterWinServices();
            //*****************************
            OmniaPATrafficServiceAdapter_UpdateActions();
        }
        #endregion // OmniaPATrafficServiceAdapter_Install Methods

        #region OmniaPATrafficServiceAdapter_Uninstall Methods
        /// <summary>
        /// Deletes the adapter folder. It runs only after the backup and unregistration in
        /// UninstallActions.
        /// </summary>
        public void OmniaPATrafficServiceAdapter_DeleteWorkingDirectories()
        {
            String sProgramFilesDir = OSP.TargetDir + "\\Microservices";
            // Adapters
            String sAdapters = sProgramFilesDir + "\\Adapters";
            // Despite its name, this holds the adapter folder, not the exe, and the whole folder
            // is deleted.
            String sAcyclicaAdapterExePath = sAdapters + "\\PATrafficServiceAdapter";
            //*****************************
            // Working directories
            DeletePathRecursively(sAcyclicaAdapterExePath, true);
        }
        /// <summary>
        /// The backup must precede deletion since it copies the folder being deleted. The service
        /// is unregistered before its files are removed.
        /// </summary>
        public void OmniaPATrafficServiceAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia PATrafficServiceAdapter Uninstall actions START");

            // Backup
            OmniaPATrafficServiceAdapter_BackupBeforeUninstall();

            // UnregisterWinServices
            OmniaPATrafficServiceAdapter_UnregisterWinServices();

            //*****************************
            OmniaPATrafficServiceAdapter_DeleteWorkingDirectories();
            //*****************************

            Log("OMNIA Platform Installer - Omnia PATrafficServiceAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion // OmniaPATrafficServiceAdapter_Uninstall Methods

        #endregion // OmniaPATrafficServiceAdapter Source Code
    }
}
