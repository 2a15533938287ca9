#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Configuration.Install;

using Elvovia.Setup.ClassLibraries.CustomActions;

using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

#endregion


namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
#pragma warning disable 1591

    public partial class OmniaSetupTools : SetupTools
    {
        #region SET ACYCLICA ADAPTER

        /// <summary>
        /// Builds TargetDir + \Microservices\Adapters\AcyclicaAdapter and hands it to
        /// DeletePathRecursively with true; the separator is added here rather than expected at the
        /// end of TargetDir.
        /// </summary>
        public void OmniaAcyclicaAdapter_DeleteWorkingDirectories()
        {
            string strLocalWorkingDirRoot = OSP.TargetDir + "\\Microservices";
            string strLocalWorkingDir = strLocalWorkingDirRoot + "\\Adapters";
            string strWorkingDir      = strLocalWorkingDir + "\\AcyclicaAdapter";
            DeletePathRecursively(strWorkingDir, true);
        }

        /// <summary>
        /// Uninstall sequence for the first adapter; the separator lines and START/END messages
        /// bracket its steps so they can be picked out of the shared installer log.
        /// </summary>
        public void OmniaAcyclicaAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia AcyclicaAdapter Uninstall actions START");

            // Backup has to run first, while the adapter folder still exists, because the last
            // step deletes the very folder that the backup copies.
            OmniaAcyclicaAdapter_BackupBeforeUninstall();

            OmniaAcyclicaAdapter_UnregisterWinServices();

            // Deletion comes after unregistering, so no registered service still points at an
            // executable inside the removed folder.
            OmniaAcyclicaAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia AcyclicaAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region SET OPCUA ELECTRONIC SIGN SERVER


        /// <summary>
        /// Extracts the component's zip and reports the result: true when the archive is absent or
        /// unpacks, false when UnZipFiles returns false or any exception is thrown. When
        /// bShowMessageAndThrowException is true, a false result becomes a dialog plus an
        /// InstallException instead of a return value.
        /// </summary>
        public bool OmniaOPCUAElectronicSignsServer_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRes = true;

            //Verifico prima se ci sono vecchi servizi attivi ed eventualmente li disistallo
            //e.g. disistallazione prima di un aggiornamento
            OmniaOPCUAElectronicSignsServer_UnregisterWinServices();

          
            // The unregister call sits outside this try, so an exception from it is not caught
            // here and leaves the method before any extraction is tried.
            try
            {
                string strLocalWorkingDirRoot = OSP.TargetDir + "\\Microservices";
                string strCoreDir = OSP.TargetDir + "\\Microservices";
                string strLocalWorkingDir = strCoreDir + "\\Core";
                // The archive is looked for at Microservices\Core\OPCUAElectronicSignsServer.zip
                // below TargetDir.
                string strZipFileOPCOESS = strLocalWorkingDir + "\\OPCUAElectronicSignsServer.zip";
       
                // A one-entry list; any path added to it is handled the same way, and one failed
                // archive marks the whole result false without stopping the others.
                var fileNamesList = new List<string>();
                fileNamesList.Add(strZipFileOPCOESS);

                foreach (string strFile in fileNamesList)
                {
                    // A missing archive is skipped without touching bRes, so absence counts as
                    // success; an existing one is unpacked into its own folder,
                    // Microservices\Core.
                    if (File.Exists(strFile) == true)
                        if (!UnZipFiles(strFile, Path.GetDirectoryName(strFile), null, false))
                        {
                            bRes = false;
                        }
                }
            }
            catch (Exception exc)
            {
                // Any exception turns the result false; only its Message is logged, not the stack
                // trace.
                bRes = false;
                string strErrInfo = String.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", exc.Message);
                Log(strErrInfo);
            }

            // With the flag false, failure is reported only through the return value; with it
            // true, the method never returns false because it throws after the dialog.
            if (bShowMessageAndThrowException == true && bRes == false)
            {
                string strMessage = String.Format(
                                          "Unzip microservices failed!",
                                          OSP.AppServerName, OSP.AppServerIP);

                // The same text serves as dialog text and exception message; MessageBox.Show
                // blocks until OK is pressed, so the exception is raised only after the user
                // closes the dialog.
                MessageBox.Show(strMessage, "Warning",
                                MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                throw new InstallException(strMessage);
            }

            return bRes;
        }

        /// <summary>
        /// Gets the backup folder for the given installation type, records it and the start
        /// timestamp in OSP, persists the folder with SetBackupDirInRegistry, then copies the
        /// component folder into a mirrored path and returns the backup root. TargetDir is joined
        /// without a separator here, so it must already end with one.
        /// </summary>
        public string OmniaOPCUAElectronicSignsServer_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            #region BACKUP RESOURCES
            string strBackupDir = GetBackupDir(iInstallationType);
            // Custom format: two-digit day, month, four-digit year, then 24-hour time; in .NET
            // custom formats "/" and ":" become the current culture's separators. Using
            // _dtStartOperation gives every value written in one run the same time.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            // Persisting the folder here is what lets UpdateActions find it later through
            // GetBackupDirFromRegistry; without it the commit step logs a new installation and
            // merges nothing.
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            // *****************************
            // Backup Core
            // *****************************
            string strLocalWorkingDirRoot = OSP.TargetDir + @"Microservices\Core";
            // The backup mirrors the installed layout: with TargetDir X:\Root\,
            // X:\Root\Microservices\Core\OPCUAElectronicSignsServer is copied to
            // <backup>\Microservices\Core\OPCUAElectronicSignsServer, the same path UpdateActions
            // rebuilds from OSP.BackupDir.
            string strBackupLocalWorkingDirRoot = strBackupDir + @"\Microservices\Core";

            string strLocalWorkingDir = strLocalWorkingDirRoot + @"\OPCUAElectronicSignsServer";
            string strBackupWorkingDir = strBackupLocalWorkingDirRoot + @"\OPCUAElectronicSignsServer";

            CopyDirectory(strLocalWorkingDir, strBackupWorkingDir);

            // Returned so the caller can move the setup log files into the same backup root.
            return strBackupDir;
            #endregion

        }

         /// <summary>
         /// Runs before uninstall: asks GetInstallationType with false, and for any type other than
         /// NEW_INSTALLATION backs up the component folder and moves its setup logs into the backup
         /// root; a new installation only logs.
         /// </summary>
         public void OmniaOPCUAElectronicSignsServer_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            // Check che installazione è UPGRADE o UPDATE
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaOPCUAElectronicSignsServer_BackupResources(iInstallationType);

                Log("************* End Backup **************");


                if (bNewInstall == false)
                {
                    // Logs come from Installer\OmniaSetupOPCUAElectronicSignsServerCustomActions
                    // and land in the backup root itself, not in the component subfolder.
                    string strLogDir = OSP.TargetDir + @"Installer\OmniaSetupOPCUAElectronicSignsServerCustomActions";
                    string strBackupLogDir = strBackupDir;
                    string strLogFilter;

                    // Sposto tutti i file di log
                    strLogFilter = string.Format("*_{0}", MS_OPCUA_SETUP_PRODUCT_LOG);

                    // The filter is "*_" followed by MS_OPCUA_SETUP_PRODUCT_LOG, so only file
                    // names ending in an underscore plus that constant are moved.
                    MoveFileTypeFromDirectory(strLogDir, strBackupLogDir, strLogFilter, true); // Move the log files
                }
            }
            else
            {
                // Nothing is copied, moved or stored in OSP in this branch.
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Writes the start timestamp as last-update info through SetLastProductUpdateInRegistry,
        /// but only when GetInstallationType(bNewInstall) reports something other than
        /// NEW_INSTALLATION.
        /// </summary>
        public void OmniaOPCUAElectronicSignsServer_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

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
        /// Removes the service by the name "OPCUAElectronicSignsServer", passing the Installer
        /// folder; the name has to match the one RegisterWinServices registers.
        /// </summary>
        private void OmniaOPCUAElectronicSignsServer_UnregisterWinServices()
        {
            Log(String.Format("OPCUAElectronicSignsServer Services uninstall"));
            string strLocalWorkingDir = OSP.TargetDir + @"Installer";
            UnregisterService("OPCUAElectronicSignsServer", strLocalWorkingDir);
        }

        /// <summary>
        /// Registers the service only when the executable exists, so a missing or failed extraction
        /// skips registration without an error; the recovery defaults are then applied to the same
        /// service name.
        /// </summary>
        private void OmniaOPCUAElectronicSignsServer_RegisterWinServices()
        {
            Log(String.Format("OPCUAElectronicSignsServer Services Install"));

            string strLocalWorkingDir = OSP.TargetDir + @"Installer";
            string strGenericWorkingDir = OSP.TargetDir;
            string strRootFolder = strGenericWorkingDir + @"Microservices";
            string strCoreFolderWorkingDir = strRootFolder + @"\Core";
            string strCommandLocalWorkingDir = strCoreFolderWorkingDir + @"\OPCUAElectronicSignsServer";
            // With TargetDir X:\Root\, this becomes
            // X:\Root\Microservices\Core\OPCUAElectronicSignsServer\OPCUAElectronicSignsServer.exe.
            string strOPCUAElectronicSignsServerFilePath = strCommandLocalWorkingDir + @"\OPCUAElectronicSignsServer.exe";

            if (File.Exists(strOPCUAElectronicSignsServerFilePath) == true)
            {
                RegisterService("OPCUAElectronicSignsServer",
                   "Omnia Microservice - OPCUAElectronicSignsServer",
                   "Omnia Microservice OPCUAElectronicSignsServer Service",
                   strOPCUAElectronicSignsServerFilePath);

                
                // Applied after RegisterService because it addresses the service by name and needs
                // it to exist.
                RegisterService_SetRecoveryOptionsDefault("OPCUAElectronicSignsServer");
            }
        }

        /// <summary>
        /// Modify Omnia files
        /// </summary>
        public void UpdateFileConfigJsonOESS(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Both the backup and the target folder must exist; each missing one only logs its
            // path, and the backup folder is checked first.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser objIniParser = new FileConfigJsonDataParser();

                        // Compare takes the target folder first and the backup second, with the
                        // file filter; the results object later copies backup data into target
                        // data, carrying previous values into the new files.
                        FileConfigJsonDataCompareResults objComp = objIniParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        Log(objComp.GetStringInfo());

                        // The handler is attached after Compare and GetStringInfo, so only events
                        // raised during the copy step reach HandleNotify_JsonLogEvent.
                        objComp.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (objComp != null)
                        {
                            objComp.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception exc)
                    {
                        // Errors are logged by message only and swallowed, so a failed merge does
                        // not stop the install.
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
                    }
                }
                else
                {
                    string strInfo = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfo);
                }
            }
            else
            {
                string strInfo = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfo);
            }
        }

        /// <summary>
        /// Merges settings from the previous version's backup into the newly installed files; the
        /// backup folder comes from GetBackupDirFromRegistry, and a false result is logged as a new
        /// installation.
        /// </summary>
        public void OmniaOPCUAElectronicSignsServer_UpdateActions()
        {
            Log("Update actions");

            bool bBackupDirFromRegistry = OSP.GetBackupDirFromRegistry();

            if (bBackupDirFromRegistry == true)
            {
                // A blank or whitespace-only backup path is treated as undefined and nothing is
                // merged.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strBackupLocalWorkingDirRoot = OSP.BackupDir + @"\Microservices\Core";
                    // Same layout as BackupResources, so the backup and target subfolders line up
                    // one to one.
                    string strLocalWorkingDirRoot = OSP.TargetDir + @"Microservices\Core";

                    string strLocalWorkingDir = strLocalWorkingDirRoot + @"\OPCUAElectronicSignsServer";
                    string strBackupWorkingDir = strBackupLocalWorkingDirRoot + @"\OPCUAElectronicSignsServer";

                    // The filter "*settings.json" is handed to Compare; which files it selects is
                    // decided there.
                    UpdateFileConfigJsonOESS(strLocalWorkingDir, strBackupWorkingDir, "*settings.json");
                    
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
        /// Walks every *settings.json file under the folder and logs each one in its own try, so a
        /// failing file is reported and the loop goes on to the next.
        /// </summary>
        private void OmniaOPCUAElectronicSignsServer_SetFileJsonConfig(string strTargetDir)
        {

            // *** Config file setting ***
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                // AllDirectories includes subfolders; "*settings.json" matches names such as
                // appsettings.json or settings.json but not settings.dev.json.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", file));

                      
                        Log(string.Format("End of the {0} file setting", file));
                        
                    }
                    catch (Exception exc)
                    {
                        // exc.ToString() logs type and stack trace, unlike the message-only
                        // logging of the merge step.
                        string strInfo = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, exc.ToString());
                        Log(strInfo);
                    }

                }

            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Config root is Microservices\Core\OPCUAElectronicSignsServer below TargetDir, which must
        /// end with a separator.
        /// </summary>
        private void OmniaOPCUAElectronicSignsServer_SetFileConfig()
        {
            string strLocalWorkingDirRoot = OSP.TargetDir + @"Microservices";
            string strRootConfigurationDir = strLocalWorkingDirRoot + @"\Core";

            string strCoreConfigDir = strRootConfigurationDir + @"\OPCUAElectronicSignsServer";

            OmniaOPCUAElectronicSignsServer_SetFileJsonConfig(strCoreConfigDir);
        }

        /// <summary>
        /// Commit for this server registers the service, then merges backed-up settings; the
        /// placeholder-filling step used by the other components is not called here.
        /// </summary>
        public void OmniaOPCUAElectronicSignsServer_CommitActions()
        {
            OmniaOPCUAElectronicSignsServer_RegisterWinServices();      
            OmniaOPCUAElectronicSignsServer_UpdateActions();
        }

        /// <summary>
        /// Both variables hold the same TargetDir\Microservices value; only the
        /// Core\OPCUAElectronicSignsServer folder below it is deleted.
        /// </summary>
        public void OmniaOPCUAElectronicSignsServer_DeleteWorkingDirectories()
        {
            string strLocalWorkingDirRoot = OSP.TargetDir + @"\Microservices";
            string strLocalWorkingDir = OSP.TargetDir + @"\Microservices";
            string strWorkingDir = strLocalWorkingDir + @"\Core\OPCUAElectronicSignsServer";

            DeletePathRecursively(strWorkingDir, true);
        }

        /// <summary>
        /// Same order as the other uninstall sequences: backup while files exist, unregister, then
        /// delete the folder.
        /// </summary>
        public void OmniaOPCUAElectronicSignsServer_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia OPCUAElectronicSignsServer Uninstall actions START");

            OmniaOPCUAElectronicSignsServer_BackupBeforeUninstall();

            OmniaOPCUAElectronicSignsServer_UnregisterWinServices();

            OmniaOPCUAElectronicSignsServer_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia OPCUAElectronicSignsServer Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion


        #region SET LCS ENGINE


        /// <summary>
        /// LCSEngine counterpart of the unzip check, with the same result rules: absent archive
        /// true, failed extraction or exception false, and the flag turns false into a dialog plus
        /// InstallException.
        /// </summary>
        public bool OmniaLCSEngine_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRes = true;

            //Verifico prima se ci sono vecchi servizi attivi ed eventualmente li disistallo
            //e.g. disistallazione prima di un aggiornamento
            OmniaLCSEngine_UnregisterWinServices();

          
            // The unregister call above is outside this try, so its exceptions propagate to the
            // caller.
            try
            {
                string strLocalWorkingDirRoot = OSP.TargetDir + "\\Microservices";
                string strCoreDir = OSP.TargetDir + "\\Microservices";
                string strLocalWorkingDir = strCoreDir + "\\Core";
                // Archive path Microservices\Core\LCSEngine.zip below TargetDir; it unpacks into
                // Microservices\Core.
                string strZipFile = strLocalWorkingDir + "\\LCSEngine.zip";
       
                var fileNamesList = new List<string>();
                fileNamesList.Add(strZipFile);

                foreach (string strFile in fileNamesList)
                {
                    // Absence of the archive leaves bRes true.
                    if (File.Exists(strFile) == true)
                        if (!UnZipFiles(strFile, Path.GetDirectoryName(strFile), null, false))
                        {
                            bRes = false;
                        }
                }
            }
            catch (Exception exc)
            {
                // Only exc.Message reaches the log.
                bRes = false;
                string strErrInfo = String.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", exc.Message);
                Log(strErrInfo);
            }

            // On failure with the flag set, the dialog blocks until OK and the InstallException
            // follows, so no value is returned.
            if (bShowMessageAndThrowException == true && bRes == false)
            {
                string strMessage = String.Format(
                                          "Unzip microservices failed!",
                                          OSP.AppServerName, OSP.AppServerIP);

                MessageBox.Show(strMessage, "Warning",
                                MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                throw new InstallException(strMessage);
            }

            return bRes;
        }

        /// <summary>
        /// Same steps as the server backup but for the LCSEngine folder: stores the start timestamp
        /// and backup folder in OSP, persists the folder, copies the tree and returns the backup
        /// root.
        /// </summary>
        public string OmniaLCSEngine_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            #region BACKUP RESOURCES
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            // Stored so LCSEngine UpdateActions can later read the folder back with
            // GetBackupDirFromRegistry.
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            // *****************************
            // Backup Core
            // *****************************
            string strLocalWorkingDirRoot = OSP.TargetDir + @"Microservices\Core";
            // Example: X:\Root\Microservices\Core\LCSEngine is copied to
            // <backup>\Microservices\Core\LCSEngine; TargetDir must end with a separator for the
            // first path to be well formed.
            string strBackupLocalWorkingDirRoot = strBackupDir + @"\Microservices\Core";

            string strLocalWorkingDir = strLocalWorkingDirRoot + @"\LCSEngine";
            string strBackupWorkingDir = strBackupLocalWorkingDirRoot + @"\LCSEngine";

            CopyDirectory(strLocalWorkingDir, strBackupWorkingDir);

            return strBackupDir;
            #endregion

        }

         /// <summary>
         /// Backs up only when GetInstallationType(false) is not NEW_INSTALLATION, then moves the
         /// LCSEngine setup logs into the backup root.
         /// </summary>
         public void OmniaLCSEngine_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            // Check che installazione è UPGRADE o UPDATE
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaLCSEngine_BackupResources(iInstallationType);

                Log("************* End Backup **************");


                if (bNewInstall == false)
                {
                    // Logs are taken from Installer\OmniaSetupLCSEngineCustomActions.
                    string strLogDir = OSP.TargetDir + @"Installer\OmniaSetupLCSEngineCustomActions";
                    string strBackupLogDir = strBackupDir;
                    string strLogFilter;

                    // Sposto tutti i file di log
                    strLogFilter = string.Format("*_{0}", MS_LCSE_SETUP_PRODUCT_LOG);

                    // Only files ending in an underscore followed by MS_LCSE_SETUP_PRODUCT_LOG are
                    // moved.
                    MoveFileTypeFromDirectory(strLogDir, strBackupLogDir, strLogFilter, true); // Move the log files
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Timestamp is written only for non-new installations, in the same format as the backup
        /// step.
        /// </summary>
        public void OmniaLCSEngine_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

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
        /// Service name "LCSEngine" must match the one used in RegisterWinServices.
        /// </summary>
        private void OmniaLCSEngine_UnregisterWinServices()
        {
            Log(String.Format("LCS Engine Services uninstall"));
            string strLocalWorkingDir = OSP.TargetDir + @"Installer";
            UnregisterService("LCSEngine", strLocalWorkingDir);
        }

        /// <summary>
        /// Registers LCSEngine.exe as a service and applies default recovery options, only if the
        /// executable exists.
        /// </summary>
        private void OmniaLCSEngine_RegisterWinServices()
        {
            Log(String.Format("LCS Engine Services Install"));

            string strLocalWorkingDir = OSP.TargetDir + @"Installer";
            string strGenericWorkingDir = OSP.TargetDir;
            string strRootFolder = strGenericWorkingDir + @"Microservices";
            string strCoreFolderWorkingDir = strRootFolder + @"\Core";
            string strCommandLocalWorkingDir = strCoreFolderWorkingDir + @"\LCSEngine";
            // For TargetDir X:\Root\ this is X:\Root\Microservices\Core\LCSEngine\LCSEngine.exe.
            string strLCSEngineFilePath = strCommandLocalWorkingDir + @"\LCSEngine.exe";

            if (File.Exists(strLCSEngineFilePath) == true)
            {
                RegisterService("LCSEngine",
                   "Omnia Microservice - LCSEngine",
                   "Omnia Microservice LCSEngine Service",
                   strLCSEngineFilePath);

                    // Needs the service registered first, since it targets it by name.
                    RegisterService_SetRecoveryOptionsDefault("LCSEngine");
            }
        }

        /// <summary>
        /// Modify Omnia files
        /// </summary>
        public void UpdateFileConfigJsonLE(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Backup folder checked before target folder; each missing one is logged with its path
            // and nothing is merged.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser objIniParser = new FileConfigJsonDataParser();

                        // Target folder first, backup folder second; the copy step then writes
                        // backup data into the target files.
                        FileConfigJsonDataCompareResults objComp = objIniParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        Log(objComp.GetStringInfo());

                        // Attached after GetStringInfo, so only events from the copy step are
                        // reported through HandleNotify_JsonLogEvent.
                        objComp.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (objComp != null)
                        {
                            objComp.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception exc)
                    {
                        // Swallowed after logging, so commit continues.
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
                    }
                }
                else
                {
                    string strInfo = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfo);
                }
            }
            else
            {
                string strInfo = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfo);
            }
        }

        /// <summary>
        /// Reads the backup folder recorded during the previous uninstall and merges its LCSEngine
        /// settings into the new files.
        /// </summary>
        public void OmniaLCSEngine_UpdateActions()
        {
            Log("Update actions");

            bool bBackupDirFromRegistry = OSP.GetBackupDirFromRegistry();

            if (bBackupDirFromRegistry == true)
            {
                // Whitespace-only counts as undefined.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strBackupLocalWorkingDirRoot = OSP.BackupDir + @"\Microservices\Core";
                    string strLocalWorkingDirRoot = OSP.TargetDir + @"Microservices\Core";

                    string strLocalWorkingDir = strLocalWorkingDirRoot + @"\LCSEngine";
                    string strBackupWorkingDir = strBackupLocalWorkingDirRoot + @"\LCSEngine";

                    // Runs after SetFileConfig in CommitActions, so values merged from the backup
                    // are applied on top of the freshly filled placeholders.
                    UpdateFileConfigJsonLE(strLocalWorkingDir, strBackupWorkingDir, "*settings.json");
                    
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
        /// Fills placeholders in each *settings.json under the LCSEngine folder from OSP values,
        /// one try per file.
        /// </summary>
        private void OmniaLCSEngine_SetFileJsonConfig(string strTargetDir)
        {

            // *** Config file setting ***
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    try
                    {
                        // Replacements run in a fixed order: database server name, then server IP
                        // and instance, then the two database names.
                        Log(string.Format("Set {0} file", file));

                        //rimpiazzo server database
                        ReplaceInFile(file, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        // With no instance name, the combined token is replaced as a whole by the
                        // IP alone; doing the split replacements instead would put an empty
                        // instance after the backslash and leave a dangling separator.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            // "\\\\" in a regular C# literal is two backslash characters, which is
                            // how one backslash appears escaped in JSON text, so the search token
                            // is the default IP, an escaped backslash and the default instance.
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            // With a named instance, the IP and the instance placeholders are
                            // replaced separately, keeping the separator between them.
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(file, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        //rimpiazzo i database
                        ReplaceInFile(file, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        // Database names are replaced after the server values, each placeholder
                        // with its own OSP property.
                        ReplaceInFile(file, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                      
                        Log(string.Format("End of the {0} file setting", file));
                        
                    }
                    catch (Exception exc)
                    {
                        // Full exception text is logged and the next file is processed.
                        string strInfo = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, exc.ToString());
                        Log(strInfo);
                    }

                }

            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Config root is Microservices\Core\LCSEngine below TargetDir.
        /// </summary>
        private void OmniaLCSEngine_SetFileConfig()
        {
            string strLocalWorkingDirRoot = OSP.TargetDir + @"Microservices";
            string strRootConfigurationDir = strLocalWorkingDirRoot + @"\Core";

            string strCoreConfigDir = strRootConfigurationDir + @"\LCSEngine";

            OmniaLCSEngine_SetFileJsonConfig(strCoreConfigDir);
        }

        /// <summary>
        /// Order matters: placeholders are filled first, the service is registered next, and the
        /// backup merge runs last so preserved settings win over the defaults written just before.
        /// </summary>
        public void OmniaLCSEngine_CommitActions()
        {
            OmniaLCSEngine_SetFileConfig();
            OmniaLCSEngine_RegisterWinServices();      
            OmniaLCSEngine_UpdateActions();
        }

        /// <summary>
        /// Deletes TargetDir\Microservices\Core\LCSEngine through DeletePathRecursively with true.
        /// </summary>
        public void OmniaLCSEngine_DeleteWorkingDirectories()
        {
            string strLocalWorkingDirRoot = OSP.TargetDir + @"\Microservices";
            string strLocalWorkingDir = OSP.TargetDir + @"\Microservices";
            string strWorkingDir = strLocalWorkingDir + @"\Core\LCSEngine";

            DeletePathRecursively(strWorkingDir, true);
        }

        /// <summary>
        /// Backup, unregister, delete, in that order, so the copy is taken before the folder is
        /// removed.
        /// </summary>
        public void OmniaLCSEngine_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia LCSEngine Uninstall actions START");

            OmniaLCSEngine_BackupBeforeUninstall();

            OmniaLCSEngine_UnregisterWinServices();

            OmniaLCSEngine_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia LCSEngine Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion


        #region SET WONDERWARE ADAPTER

        /// <summary>
        /// Adapter counterpart of the unzip check: same result rules, but the archive lives under
        /// Microservices\Adapters.
        /// </summary>
        public bool OmniaWonderwareAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRes = true;

            //Verifico prima se ci sono vecchi servizi attivi ed eventualmente li disistallo
            //e.g. disistallazione prima di un aggiornamento
            OmniaWonderwareAdapter_UnregisterWinServices();

          
            // The unregister call above is outside this try, so its exceptions propagate to the
            // caller.
            try
            {
                string strAdapterDir = OSP.TargetDir + "\\Microservices";
                string strLocalWorkingDir = strAdapterDir + "\\Adapters";
                // The archive unpacks into its own folder, Microservices\Adapters.
                string strZipFileWonderwareAdapter = strLocalWorkingDir + "\\WonderwareAdapter.zip";
       
                var fileNamesList = new List<string>();
                fileNamesList.Add(strZipFileWonderwareAdapter);

                foreach (string strFile in fileNamesList)
                {
                    // A missing archive is skipped and counts as success.
                    if (File.Exists(strFile) == true)
                        if (!UnZipFiles(strFile, Path.GetDirectoryName(strFile), null, false))
                        {
                            bRes = false;
                        }
                }
            }
            catch (Exception exc)
            {
                // Only the message is logged.
                bRes = false;
                string strErrInfo = String.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", exc.Message);
                Log(strErrInfo);
            }

            // With the flag set, failure becomes a blocking dialog followed by InstallException.
            if (bShowMessageAndThrowException == true && bRes == false)
            {
                string strMessage = String.Format(
                                          "Unzip microservices failed!",
                                          OSP.AppServerName, OSP.AppServerIP);

                MessageBox.Show(strMessage, "Warning",
                                MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                throw new InstallException(strMessage);
            }

            return bRes;
        }

        /// <summary>
        /// Backs up the adapter: records timestamp and backup folder in OSP, persists the folder,
        /// copies the adapter tree and returns the backup root.
        /// </summary>
        public string OmniaWonderwareAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            #region BACKUP RESOURCES
            string strBackupDir = GetBackupDir(iInstallationType);
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            // *****************************
            // Backup Adapters
            // *****************************
            string strLocalWorkingDirRoot = OSP.TargetDir + @"Microservices";
            // Unlike the Core components, the mirrored root is Microservices and the Adapters
            // subfolder is added below, giving <backup>\Microservices\Adapters\WonderwareAdapter,
            // the path UpdateActions rebuilds.
            string strBackupLocalWorkingDirRoot = strBackupDir + @"\Microservices";

            string strLocalWorkingDir = strLocalWorkingDirRoot + @"\Adapters\WonderwareAdapter";
            string strBackupWorkingDir = strBackupLocalWorkingDirRoot + @"\Adapters\WonderwareAdapter";

            // With TargetDir X:\Root\, the source is
            // X:\Root\Microservices\Adapters\WonderwareAdapter.
            CopyDirectory(strLocalWorkingDir, strBackupWorkingDir);

            return strBackupDir;
            #endregion

        }

         /// <summary>
         /// Backs up only for non-new installations, then moves the adapter's setup logs from its
         /// custom-actions folder into the backup root.
         /// </summary>
         public void OmniaWonderwareAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            // Check che installazione è UPGRADE o UPDATE
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupDir = OmniaWonderwareAdapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");


                if (bNewInstall == false)
                {
                    // Files matched by "*_" plus MS_WOND_ADAPTER_SETUP_PRODUCT_LOG are moved out
                    // of Installer\OmniaSetupWonderwareAdapterCustomActions.
                    string strLogDir = OSP.TargetDir + @"Installer\OmniaSetupWonderwareAdapterCustomActions";
                    string strBackupLogDir = strBackupDir;
                    string strLogFilter;

                    // Sposto tutti i file di log
                    strLogFilter = string.Format("*_{0}", MS_WOND_ADAPTER_SETUP_PRODUCT_LOG);

                    MoveFileTypeFromDirectory(strLogDir, strBackupLogDir, strLogFilter, true); // Move the log files
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Last-update timestamp is written only when the installation type is not
        /// NEW_INSTALLATION.
        /// </summary>
        public void OmniaWonderwareAdapter_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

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
        /// Service name "WonderwareAdapter" must match the one RegisterWinServices uses.
        /// </summary>
        private void OmniaWonderwareAdapter_UnregisterWinServices()
        {
            Log(String.Format("Wonderware Adapter Microservices uninstall"));
            string strLocalWorkingDir = OSP.TargetDir + @"Installer";
            UnregisterService("WonderwareAdapter", strLocalWorkingDir);
        }

        /// <summary>
        /// Registers the adapter executable as a service with default recovery options, only if the
        /// file exists after extraction.
        /// </summary>
        private void OmniaWonderwareAdapter_RegisterWinServices()
        {
            Log(String.Format("Omnia Wonderware Adapter Services Install"));

            string strLocalWorkingDir = OSP.TargetDir + @"Installer";
            string strGenericWorkingDir = OSP.TargetDir;
            string strRootFolder = strGenericWorkingDir + @"Microservices";
            string strAdapterFolderWorkingDir = strRootFolder + @"\Adapters";
            string strCommandLocalWorkingDir = strAdapterFolderWorkingDir + @"\WonderwareAdapter";
            // Resolves to TargetDir +
            // Microservices\Adapters\WonderwareAdapter\WonderwareAdapter.exe.
            string strWonderwareAdapterFilePath = strCommandLocalWorkingDir + @"\WonderwareAdapter.exe";

            if (File.Exists(strWonderwareAdapterFilePath) == true)
            {
                RegisterService("WonderwareAdapter",
                   "Omnia Microservice - WonderwareAdapter",
                   "Omnia Microservice WonderwareAdapter Service",
                   strWonderwareAdapterFilePath);

                    // Applied after registration, by the same service name.
                    RegisterService_SetRecoveryOptionsDefault("WonderwareAdapter");
            }
        }

        /// <summary>
        /// Modify Omnia files
        /// </summary>
        public void UpdateFileConfigJsonWonderware(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Requires both folders; the backup folder is checked first and each missing one is
            // only logged.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser objIniParser = new FileConfigJsonDataParser();

                        // Compare gets target then backup; the copy step then writes backup values
                        // into the target files.
                        FileConfigJsonDataCompareResults objComp = objIniParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        Log(objComp.GetStringInfo());

                        // Only events raised after this point, during the copy, reach
                        // HandleNotify_JsonLogEvent.
                        objComp.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (objComp != null)
                        {
                            objComp.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception exc)
                    {
                        // Merge errors are logged and swallowed.
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
                    }
                }
                else
                {
                    string strInfo = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfo);
                }
            }
            else
            {
                string strInfo = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfo);
            }
        }

        /// <summary>
        /// Merges the previous adapter settings from the backup folder read through
        /// GetBackupDirFromRegistry; false means a new installation, a blank path means undefined.
        /// </summary>
        public void OmniaWonderwareAdapter_UpdateActions()
        {
            Log("Update actions");

            bool bBackupDirFromRegistry = OSP.GetBackupDirFromRegistry();

            if (bBackupDirFromRegistry == true)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // The Adapters roots here match the mirrored layout written by
                    // BackupResources.
                    string strBackupLocalADWorkingDirRoot = OSP.BackupDir + @"\Microservices\Adapters";
                    string strLocalADWorkingDirRoot = OSP.TargetDir + @"Microservices\Adapters";

                    //Wonderware adapter
                    string strWondADWorkingDir = strLocalADWorkingDirRoot + @"\WonderwareAdapter";
                    string strBackupWondADWorkingDir = strBackupLocalADWorkingDirRoot + @"\WonderwareAdapter";

                    // Runs after SetFileConfig in CommitActions, so merged backup values override
                    // the placeholders filled just before.
                    UpdateFileConfigJsonWonderware(strWondADWorkingDir, strBackupWondADWorkingDir, "*settings.json");
                    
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
        /// Fills the adapter's *settings.json placeholders from OSP: database server and instance,
        /// database names, the DEFAULT_NEO_* server values, the Redis IP, broker type and IP, and
        /// the REST interface IP.
        /// </summary>
        private void OmniaWonderwareAdapter_SetFileJsonConfig(string strTargetDir)
        {

            // *** Config file setting ***
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                // Includes files in subfolders.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", file));

                        //rimpiazzo server database
                        ReplaceInFile(file, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        // Same instance handling as LCSEngine: without an instance name the
                        // combined IP, escaped backslash and instance token collapses to the IP
                        // alone.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            // With a named instance, IP and instance placeholders are replaced one
                            // after the other.
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(file, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        //rimpiazzo i database
                        ReplaceInFile(file, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        // Database names follow the server values.
                        ReplaceInFile(file, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        //neo server
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        // IP, port and database name of that server are each swapped for the
                        // matching OSP.PostGreSQL* value, in that order.
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        //Redis server
                        ReplaceInFile(file, DEFAULT_REDIS_IP, OSP.RedisIP);

                        //Broker server
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        // Broker type is replaced before broker IP.
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        // Last substitution; any placeholder not listed here stays as shipped.
                        ReplaceInFile(file, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                      
                        Log(string.Format("End of the {0} file setting", file));
                        
                    }
                    catch (Exception exc)
                    {
                        // Full exception text is logged and the loop moves to the next file.
                        string strInfo = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, exc.ToString());
                        Log(strInfo);
                    }

                }

            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Config root is Microservices\Adapters\WonderwareAdapter below TargetDir, which must end
        /// with a separator.
        /// </summary>
        private void OmniaWonderwareAdapter_SetFileConfig()
        {
            string strLocalWorkingDirRoot = OSP.TargetDir + @"Microservices";
            string strRootConfigurationDir = strLocalWorkingDirRoot + @"\Adapters";

            string strAdapterConfigDir = strRootConfigurationDir + @"\WonderwareAdapter";

            OmniaWonderwareAdapter_SetFileJsonConfig(strAdapterConfigDir);
        }

        /// <summary>
        /// Fill placeholders, register the service, then merge backed-up settings, so preserved
        /// values are written last.
        /// </summary>
        public void OmniaWonderwareAdapter_CommitActions()
        {
            // Runs before registration so the service's settings already hold the OSP values.
            OmniaWonderwareAdapter_SetFileConfig();
            OmniaWonderwareAdapter_RegisterWinServices();      
            // Without a recorded backup folder this only logs and the freshly filled settings stay
            // in place.
            OmniaWonderwareAdapter_UpdateActions();
        }

        /// <summary>
        /// Adds its own separator after TargetDir and deletes
        /// Microservices\Adapters\WonderwareAdapter.
        /// </summary>
        public void OmniaWonderwareAdapter_DeleteWorkingDirectories()
        {
            string strLocalWorkingDirRoot = OSP.TargetDir + @"\Microservices";
            string strLocalWorkingDir = strLocalWorkingDirRoot + @"\Adapters";
            string strWorkingDir = strLocalWorkingDir + @"\WonderwareAdapter";

            // The true argument goes to DeletePathRecursively as for the other components.
            DeletePathRecursively(strWorkingDir, true);
        }

        /// <summary>
        /// Backup, unregister, delete, each bracketed by the START/END log lines.
        /// </summary>
        public void OmniaWonderwareAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia WonderwareAdapter Uninstall actions START");

            OmniaWonderwareAdapter_BackupBeforeUninstall();

            OmniaWonderwareAdapter_UnregisterWinServices();

            // Runs last so the backup copy is taken and the service removed before its folder
            // disappears.
            OmniaWonderwareAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia WonderwareAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion
    }

#pragma warning restore 1591

}
