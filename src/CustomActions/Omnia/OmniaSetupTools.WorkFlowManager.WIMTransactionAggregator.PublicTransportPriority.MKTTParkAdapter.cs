/*
 * Installer custom actions for four groups of Omnia microservices: WorkFlowManager with
 * RoutingEngine, WIMTransactionAggregator, SremManager (under PublicTransportPriority) and
 * MKTTParkAdapter. CheckUnzip unregisters a group's Windows service and extracts its archive into
 * the archive's own folder. A backup step copies the service folder under a backup directory and
 * stores that directory in the registry through OSP. A commit step fills placeholders in
 * *settings.json files, registers the service, and then merges settings from the backup folder it
 * reads back from the registry. Uninstall backs up, unregisters and then deletes the folder, and
 * OSP and _dtStartOperation carry the shared paths, server values and start time.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Configuration.Install;

using Elvovia.Setup.ClassLibraries.CustomActions;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region Omnia Workflow Manager Services
        // Set Workflow Manager Services configuration 
        private void OmniaWorkFlowManager_SetFileConfig()
        {
            // Workflow Manager Microservices and Adapters configuration  
            string sOmniaTargetDir = OSP.TargetDir + @"Microservices";
            // Paths are joined by plain concatenation, so this form only gives a proper path when
            // TargetDir already ends with a separator: a TargetDir of C:\Omnia\ yields
            // C:\Omnia\Microservices\Core, and both services configured below live in that Core
            // folder.
            string sOwmDir = sOmniaTargetDir + @"\Core";

            // Workflow Manager configuration 
            string sSremManagerTargetDir = sOwmDir + @"\WorkFlowManager";
            // WorkFlowManager and RoutingEngine go through the same JSON configuration routine,
            // one folder per call, so both receive the same placeholder substitutions.
            OmniaWorkFlowManager_SetFileJsonConfig(sSremManagerTargetDir);

            // Routing Engine configuration 
            string sVehicleInFieldSyncTargetDir = sOwmDir + @"\RoutingEngine";
            OmniaWorkFlowManager_SetFileJsonConfig(sVehicleInFieldSyncTargetDir);
        }

   
        // Commit actions 
        public void OmniaWorkFlowManager_CommitActions()
        {
            // Set File configuration 
            OmniaWorkFlowManager_SetFileConfig();

            // Register Windows Services 
            OmniaWorkFlowManager_RegisterWinServices();

            // Do Updating actions 
            OmniaWorkFlowManager_UpdateActions();
        }

        // Delete Working directories
        public void OmniaWorkFlowManager_DeleteWorkingDirectories()
        {
            // OmniaServer path 
            string sOmniaTargetDir = OSP.TargetDir + @"\Microservices";

            // Workflow Manager Microservices path 
            string sMsDir = OSP.TargetDir + @"\Microservices";
            // Only the WorkFlowManager and RoutingEngine subfolders of Microservices\Core are
            // deleted, each with everything under it; other services in Core, such as
            // WIMTransactionAggregator or SremManager, stay in place.
            string sWorkFlowManagerPath = sMsDir + @"\Core\WorkFlowManager";
            base.DeletePathRecursively(sWorkFlowManagerPath, true);

            // Routing Engine Microservice folder 
            string sRoutingEnginePath = sMsDir + @"\Core\RoutingEngine";
            base.DeletePathRecursively(sRoutingEnginePath, true);
        }
        
        // Uninstall actions 
        public void OmniaWorkFlowManager_UninstallActions()
        {
            // Order matters here: the backup step runs while the service folders still exist,
            // unregistration follows, and deletion comes last, so the backup copies are taken from
            // the very files that are about to be removed.
            base.Log(@"---------------------------------------------------------------------------------------");
            base.Log(@"OMNIA Platform Installer - Omnia WorkFlowManager Uninstall actions START");

            // Do Uninstall actions 
            OmniaWorkFlowManager_BackupBeforeUninstall();

            // Unregister Windows Services 
            OmniaWorkFlowManager_UnregisterWinServices();

            // Delete Working directories
            OmniaWorkFlowManager_DeleteWorkingDirectories();

            base.Log(@"OMNIA Platform Installer - Omnia WorkFlowManager Uninstall actions END");
            base.Log(@"---------------------------------------------------------------------------------------");
        }

        #endregion // Omnia Workflow Manager Services

        #region Omnia WIMTransactionAggregator

        /// <summary>
        /// Returns true unless an extraction reported failure or threw; a missing archive is not an
        /// error, so true also comes back when nothing was extracted. With
        /// bShowMessageAndThrowException set, a failure never returns: the user sees a message box
        /// and an InstallException ends the custom action.
        /// </summary>
        public bool OmniaWIMTransactionAggregator_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Return true if unzip is OK
            bool bRes = true;

            // ***** Remove registrations 
            OmniaWIMTransactionAggregator_UnregisterWinServices();
            // Unregistration sits outside the try block, so an exception from UnregisterService
            // propagates to the caller instead of becoming a false result, and no extraction is
            // attempted.
            try
            {
                // Omnia Target path 
                string sOmniaTargetDir = OSP.TargetDir + @"\Microservices";
                
                // Microservices Directory 
                string sMsDir = OSP.TargetDir + @"\Microservices";

                // List of Microservice folders 
                string sMsCoreFolder = sMsDir + @"\Core";
                // The archive is expected in Microservices\Core and is extracted into that same
                // folder, the zip's own directory:
                // ...\Microservices\Core\WIMTransactionAggregator.zip unpacks into
                // ...\Microservices\Core.
                string sWIMTransactionAggregator_MsName = sMsCoreFolder + @"\WIMTransactionAggregator.zip";

                // The list holds a single archive, but the loop treats every entry alike: a
                // failing entry only clears bRes, and later entries are still extracted.
                List<string> msFilesNameToUnzipList = new List<string>();                
                msFilesNameToUnzipList.Add(sWIMTransactionAggregator_MsName);

                // Unzip each file in asd destination directory 
                foreach (string zipFileName in msFilesNameToUnzipList)
                {
                    // A missing archive is skipped without touching bRes, so when no zip is
                    // present the method reports success.
                    if(File.Exists(zipFileName))
                    {
                        // Unzip file into destination directories 
                        if (!base.UnZipFiles(zipFileName, Path.GetDirectoryName(zipFileName), null, false))
                        {
                            // A false return from UnZipFiles marks the whole check as failed,
                            // while the loop goes on with any remaining archives.
                            bRes = false;
                        }
                    }
                }
            }
            catch(System.Exception exc)
            {
                // Check Unzip ERROR 
                bRes = false;

                // Only exc.Message reaches the log, not the stack trace; the exception itself is
                // absorbed here and surfaces only through bRes.
                string sMessage = string.Format(@"###ERROR: CheckUnzip FAILED - Error Details: {0}", exc.Message);
                base.Log(sMessage);
            }

            // With the flag off the caller just receives false and no UI is shown; with it on, a
            // false result never returns.
            if (bShowMessageAndThrowException && !bRes)
            { 
                // Show to User
                string sUserMessage = string.Format(@"Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                // The format string has no {0} or {1} placeholders, so OSP.AppServerName and
                // OSP.AppServerIP do not appear in the text. MessageBox.Show blocks until the user
                // presses OK, so the InstallException below is thrown only after the box is
                // closed, and it carries the same text.
                MessageBox.Show(sUserMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                // Throw an exception 
                throw new InstallException(sUserMessage);
            }

            // Return OK/ERROR
            return bRes;
        }
       
        // Backup before Install
        public string OmniaWIMTransactionAggregator_BackupResources(InstallationType iInstallationType)
        {
            // Set Backup directory 
            string sBackupDir = GetBackupDir(iInstallationType);

            // Set Last Update Date 
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            // Update Registry 
            OSP.BackupDir = sBackupDir;
            // OSP.LastProductUpdateDate is filled above from _dtStartOperation as dd/MM/yyyy
            // HH:mm:ss, with two-digit day and month, a 24-hour clock, and '/' and ':' taken from
            // the current culture. The backup directory goes to the registry before any copying,
            // and OmniaWIMTransactionAggregator_UpdateActions later reads it back through
            // GetBackupDirFromRegistry to find the saved settings.
            OSP.SetBackupDirInRegistry();

            // Backup 
            base.Log(@"---------------------------------------------------------------------------------------");

            // ********* Microservice Omnia Backup   
            string targetPath =  OSP.TargetDir + @"Microservices\Core";
            // The backup mirrors the layout under TargetDir: with TargetDir C:\Omnia\ and backup
            // directory D:\Bk, C:\Omnia\Microservices\Core maps to D:\Bk\Microservices\Core.
            string backupPath = sBackupDir + @"\Microservices\Core";

            // ********* Microservice WIMTransactionAggregator Backup 
            string targetMsPath = targetPath + @"\WIMTransactionAggregator";
            string backupMsPath = backupPath + @"\WIMTransactionAggregator";
            // Copies the whole service folder, settings files included; this copy is the backup
            // side that UpdateFileConfigJsonWA later compares with the newly installed folder. The
            // backup directory is returned so the caller can move the installer logs into it.
            base.CopyDirectory(targetMsPath, backupMsPath);

            // Return Backup 
            return sBackupDir;
        }

        // Uninstall backup 
        public void OmniaWIMTransactionAggregator_BackupBeforeUninstall()
        {
            // bNewInstall is fixed at false, so GetInstallationType is asked with false, and the
            // if (!bNewInstall) check below lets the log move run whenever a backup is taken.
            bool bNewInstall = false;

            // Check if uninstall or maintance 
            InstallationType curInstallationType = GetInstallationType(bNewInstall);

            // If update do backup 
            if (curInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // ************* Start Backup 
                string sBackupDir = OmniaWIMTransactionAggregator_BackupResources(curInstallationType);

                base.Log(@"************* End Backup **************");
                if(!bNewInstall)
                {     
                    // Move to Backup directory
                    string sLogSource = OSP.TargetDir + @"Installer\OmniaSetupWIMTransactionAggregatorCustomActions";
                    // For a log-name constant L the pattern becomes *_L, which matches any file in
                    // the installer subfolder whose name ends with an underscore followed by L.
                    string sLogFileWithPattern = string.Format(@"*_{0}", MS_WIMT_SETUP_PRODUCT_LOG);
                    // Logs go to the root of the backup directory, not under Microservices\Core,
                    // and only from the OmniaSetupWIMTransactionAggregatorCustomActions subfolder
                    // of Installer.
                    base.MoveFileTypeFromDirectory(sLogSource, sBackupDir, sLogFileWithPattern, true);
                }
            }
            else
            {
                // Only a NEW_INSTALLATION result skips both the folder copy and the registry entry
                // for the backup directory.
                base.Log(@"New installation - no backup to be performed");
            }
        }
        
        // Update Info
        public void OmniaWIMTransactionAggregator_SetUpdateInfo(bool bNewInstall)
        {
            // New Install 
            InstallationType curInstallationType = GetInstallationType(bNewInstall);

            // If update do backup 
            if (curInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Set Last Update Date 
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

                // Update Registry 
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                // New Install - Empty log destination directory 
                base.Log(@"New installation - no update time will be inserted in the registry");
            }
        }

        // Unregister Omnia Windows Services 
        private void OmniaWIMTransactionAggregator_UnregisterWinServices()
        {
            // The service name passed to UnregisterService must match the one RegisterService uses
            // below, since both sides identify the service only by WIMTransactionAggregator.
            base.Log(string.Format(@"WorkFlow Manager Services uninstall"));

            // Installer folder contains the InstalUtil executable file to call.
            string installerDir = OSP.TargetDir + @"Installer";

            base.UnregisterService("WIMTransactionAggregator", installerDir);
        }

        // Register WIMTransactionAggregator Windows Services
        private void OmniaWIMTransactionAggregator_RegisterWinServices()
        {
            base.Log(string.Format(@"Data Sync Services Install"));

            // Installer folder contains the InstalUtil executable file to call.
            string installerDir = OSP.TargetDir + @"Installer";

            string sOmniaTargetDir = OSP.TargetDir;
            string sMsDir = sOmniaTargetDir + @"Microservices";

            // Register Microservices and modules as Windows Service form path 
            string sMsCoreFolder = sMsDir + @"\Core";
            string sWIMTransactionAggregator_MsFolder = sMsCoreFolder + @"\WIMTransactionAggregator";
            // With TargetDir C:\Omnia\ this resolves to
            // C:\Omnia\Microservices\Core\WIMTransactionAggregator\WIMTransactionAggregator.exe,
            // the file the archive extraction is expected to produce.
            string sWIMTransactionAggregator_MsName = sWIMTransactionAggregator_MsFolder + @"\WIMTransactionAggregator.exe";

            // WIMTransactionAggregator 
            if (File.Exists(sWIMTransactionAggregator_MsName))
            {
                // Registration happens only when the executable exists, so an absent file leaves
                // the service unregistered with no message logged here; recovery options are set
                // only for a service registered in this call.
                base.RegisterService("WIMTransactionAggregator",
                    "Omnia WorkFlow Manager - WIMTransactionAggregator",
                    "Omnia Microservice WIMTransactionAggregator Service",
                    sWIMTransactionAggregator_MsName);

                // Set Recovery options 
                base.RegisterService_SetRecoveryOptionsDefault("WIMTransactionAggregator");
            }
        }
      
        // Update FileConfigJson
        public void UpdateFileConfigJsonWA(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Check Backup 
            if (Directory.Exists(strIniBackupDirectory))
            {
                // Check Target 
                if (Directory.Exists(strIniTargetDirectory))
                {
                    // The backup folder is checked first and the target second, so when both are
                    // absent only the backup message is logged. Inside the try, any exception from
                    // the parser, the summary or the copy is logged and swallowed, so the commit
                    // sequence carries on.
                    try
                    {
                        // Valorize Configuration 
                        FileConfigJsonDataParser fileDataParser = new FileConfigJsonDataParser();
                        // Compare pairs the target and backup directories using the file filter,
                        // *settings.json from the update step; its result drives both the log
                        // summary and the copy.
                        FileConfigJsonDataCompareResults compareResult = fileDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        base.Log(compareResult.GetStringInfo());
                        // The handler is attached after Compare and GetStringInfo have run, so
                        // only notifications raised from here on, during the copy, reach
                        // HandleNotify_JsonLogEvent.
                        compareResult.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        // Copy 
                        if (compareResult != null)
                        {
                            // In a commit this copy runs after the placeholder substitution, so
                            // whatever it writes lands on top of the values substituted from OSP.
                            compareResult.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (System.Exception exc)
                    {
                        // If Compare throws, nothing is copied for this service, and only the
                        // exception message is logged.
                        base.Log(string.Format(@"###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
                    }
                }
                else
                {
                    // With no target folder nothing is merged, and the commit continues with a log
                    // line.
                    string sTmp = string.Format(@"Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    base.Log(sTmp);
                }
            }
            else
            {
                string sTmp = string.Format(@"Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                base.Log(sTmp);
            }
        }

        // Do Omnia Microservice Update actions - Called by Commit actions 
        public void OmniaWIMTransactionAggregator_UpdateActions()
        {
            // Reached at the end of OmniaWIMTransactionAggregator_CommitActions; it relies on the
            // backup directory that OmniaWIMTransactionAggregator_BackupResources stored in the
            // registry.
            base.Log(@"Update actions");

            // Check Backup directory for Upgrade actions 
            bool bOk = OSP.GetBackupDirFromRegistry();
            // A false result from GetBackupDirFromRegistry is treated as a new installation, so no
            // settings are carried over.
            if(bOk)
            {
                // A registry value that is empty or only whitespace also stops the merge, with its
                // own log line.
                if (OSP.BackupDir.Trim() != string.Empty)
                {                          
                    // Backup and target folders are paired per service: with BackupDir D:\Bk and
                    // TargetDir C:\Omnia\, D:\Bk\Microservices\Core\WIMTransactionAggregator is
                    // merged into C:\Omnia\Microservices\Core\WIMTransactionAggregator.
                    string sOmniaBackupDir = OSP.BackupDir + @"\Microservices\Core";

                    // Register Microservices and modules as Windows Service form path 
                    string sSremManager_MsFolder = OSP.TargetDir + @"Microservices\Core";
                    string sSRWIMTransactionAggregatorMsFolder = sSremManager_MsFolder + @"\WIMTransactionAggregator";
                    string sSRWIMTransactionAggregatorMsNameBackup = sOmniaBackupDir + @"\WIMTransactionAggregator";

                    // The filter is the same *settings.json pattern the placeholder step searches
                    // for.
                    UpdateFileConfigJsonWA(sSRWIMTransactionAggregatorMsFolder, sSRWIMTransactionAggregatorMsNameBackup, @"*settings.json");
                }
                else
                {
                    base.Log(@"Backup directory not defined");
                }
            }
            else
            {
                base.Log(@"New installation - no update action will be performed");
            }
        }
        
        #region CopyConfigurationFromBackUp
        /// <summary>
        /// Set target configuration directory
        /// </summary>
        /// <param name="strTargetDir"></param>
        private void OmniaWIMTransactionAggregator_SetFileJsonConfig(string strTargetDir)
        {
            // Microservice settings
            if ((strTargetDir != string.Empty) && Directory.Exists(strTargetDir))
            {
                // Search all *settings.json files 
                string[] fileConfigList = Directory.GetFiles(strTargetDir, @"*settings.json", SearchOption.AllDirectories);

                // Loop for all file found and edit the DB parameters 
                foreach (string fileConfigName in fileConfigList)
                {
                    // Files come from every subfolder because of SearchOption.AllDirectories, and
                    // *settings.json matches names ending in settings.json, such as
                    // appsettings.json but not appsettings.Development.json. Each file has its own
                    // try, so an error in one file is logged and the loop moves on to the next.
                    try
                    {
                        // Log
                        base.Log(string.Format(@"Set {0} file", fileConfigName));

                        // Microservices 
                        base.ReplaceInFile(fileConfigName, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // With no instance name, the file holds the server IP placeholder and the
                        // instance placeholder joined by an escaped backslash; the C# literal
                        // "\\\\" is two backslash characters, the JSON form of one. That joined
                        // token is replaced with the bare IP, so no instance part is left behind.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                            // replace and escape double "\" -> "\\" (in json double \\ are need to backslash correctly)
                            base.ReplaceInFile(fileConfigName, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        else
                        {
                            // With an instance name the two placeholders are replaced one by one,
                            // so the escaped backslash between them stays and the token becomes
                            // DBServerIP\\SqlServerInstanceName. Replacing only the IP placeholder
                            // in the empty-instance case would leave the instance placeholder in
                            // the file, which is why that branch replaces the joined token.
                            base.ReplaceInFile(fileConfigName, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            base.ReplaceInFile(fileConfigName, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }
                        // Each remaining call maps one placeholder constant to one OSP value. This
                        // routine also fills the PostgreSQL IP, port and database name, which the
                        // SremManager routine does not, and it does not fill the REST interface IP
                        // that the SremManager routine sets.
                        base.ReplaceInFile(fileConfigName, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        base.ReplaceInFile(fileConfigName, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);
                        base.ReplaceInFile(fileConfigName, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        base.ReplaceInFile(fileConfigName, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        base.ReplaceInFile(fileConfigName, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);
                        base.ReplaceInFile(fileConfigName, DEFAULT_REDIS_IP, OSP.RedisIP);
                        base.ReplaceInFile(fileConfigName, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        base.ReplaceInFile(fileConfigName, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        // Log
                        base.Log(string.Format(@"End of the {0} file setting", fileConfigName));
                    }
                    catch (System.Exception exc)
                    {
                        // The full exc.ToString(), stack trace included, is logged together with
                        // the file path, unlike the message-only logging elsewhere in this file.
                        string sTmp = string.Format(@"###ERROR: setting .json files - Path: {0} Error Details: {1}", fileConfigName, exc.ToString());
                        base.Log(sTmp);
                    }
                }
            }
            else
            {
                // Reached for an empty path and for a folder that does not exist; a null path also
                // lands here, because Directory.Exists returns false for null.
                base.Log(string.Format(@"###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Set File Configuration
        /// </summary>
        private void OmniaWIMTransactionAggregator_SetFileConfig()
        {
            // Microservices directory 
            string sOmniaTargetDir = OSP.TargetDir + @"Microservices";

            // Core Microservices configuration  
            string sMsCoreFolder = sOmniaTargetDir + @"\Core";

            // Set WIMTransactionAggregator configuration  
            string sSRWIMTransactionAggregatorMsFolder = sMsCoreFolder + @"\WIMTransactionAggregator";
            // Microservices\Core\WIMTransactionAggregator is the only folder configured for this
            // group, including any settings files in its subfolders.
            OmniaWIMTransactionAggregator_SetFileJsonConfig(sSRWIMTransactionAggregatorMsFolder);
        }
        #endregion // CopyConfigurationFromBackUp

        // Commit actions 
        public void OmniaWIMTransactionAggregator_CommitActions()
        {
            // Set File configuration 
            OmniaWIMTransactionAggregator_SetFileConfig();

            // Register Windows Services 
            OmniaWIMTransactionAggregator_RegisterWinServices();

            // Do Updating actions 
            OmniaWIMTransactionAggregator_UpdateActions();
        }

        // Delete Working directories
        public void OmniaWIMTransactionAggregator_DeleteWorkingDirectories()
        {
            // OmniaServer path 
            string sOmniaTargetDir = OSP.TargetDir + @"\Microservices";

            // WIMT Microservices and Adapters path 
            string sMsDir = OSP.TargetDir + @"\Microservices";
            string sWIMTransactionAggregatorPath = sMsDir + @"\Core\WIMTransactionAggregator";
            // Deletes only the WIMTransactionAggregator folder under Microservices\Core, with its
            // contents; during uninstall the backup copy has already been made by then.
            base.DeletePathRecursively(sWIMTransactionAggregatorPath, true);
        }

        // Uninstall actions 
        public void OmniaWIMTransactionAggregator_UninstallActions()
        {
            // Same three-step order as the WorkFlowManager uninstall: the backup copies the folder
            // and moves the installer logs, unregistration removes the service, and deletion
            // removes the folder.
            base.Log(@"---------------------------------------------------------------------------------------");
            base.Log(@"OMNIA Platform Installer - Omnia WIMTransactionAggregator Uninstall actions START");

            // Do Uninstall actions 
            OmniaWIMTransactionAggregator_BackupBeforeUninstall();

            // Unregister Windows Services 
            OmniaWIMTransactionAggregator_UnregisterWinServices();

            // Delete Working directories
            OmniaWIMTransactionAggregator_DeleteWorkingDirectories();

            base.Log(@"OMNIA Platform Installer - Omnia WIMTransactionAggregator Uninstall actions END");
            base.Log(@"---------------------------------------------------------------------------------------");
        }

        #endregion // Omnia WIMTransactionAggregator

        #region Omnia PublicTransportPriority

        /// <summary>
        /// Same check as OmniaWIMTransactionAggregator_CheckUnzip, applied to SremManager.zip in
        /// Microservices\Core and to the SremManager service; the return value and exception rules
        /// are the same.
        /// </summary>
        public bool OmniaPublicTransportPriority_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Return true if unzip is OK
            bool bRes = true;

            // ***** Remove registrations 
            OmniaPublicTransportPriority_UnregisterWinServices();
            // As in the other checks, the unregistration above runs before this try, so an
            // exception there is not caught here.
            try
            {
                // Omnia Target path 
                string sOmniaTargetDir = OSP.TargetDir + @"\Microservices";
                
                // Microservices Directory 
                string sMsDir = OSP.TargetDir + @"\Microservices";

                // List of Microservice folders 
                string sMsCoreFolder = sMsDir + @"\Core";
                // The extraction target is Microservices\Core, the zip's own folder; the
                // registration step later looks for Core\SremManager\SremManager.exe.
                string sSremManager_MsName = sMsCoreFolder + @"\SremManager.zip";

                List<string> msFilesNameToUnzipList = new List<string>();                
                msFilesNameToUnzipList.Add(sSremManager_MsName);

                // Unzip each file in asd destination directory 
                foreach (string zipFileName in msFilesNameToUnzipList)
                {
                    // A missing SremManager.zip leaves bRes true.
                    if(File.Exists(zipFileName))
                    {
                        // Unzip file into destination directories 
                        if (!base.UnZipFiles(zipFileName, Path.GetDirectoryName(zipFileName), null, false))
                        {
                            bRes = false;
                        }
                    }
                }
            }
            catch(System.Exception exc)
            {
                // Check Unzip ERROR 
                bRes = false;

                string sMessage = string.Format(@"###ERROR: CheckUnzip FAILED - Error Details: {0}", exc.Message);
                base.Log(sMessage);
            }

            if (bShowMessageAndThrowException && !bRes)
            { 
                // Show to User
                string sUserMessage = string.Format(@"Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                // The box shows the fixed text, and the InstallException thrown after it is closed
                // carries the same text.
                MessageBox.Show(sUserMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                // Throw an exception 
                throw new InstallException(sUserMessage);
            }

            // Return OK/ERROR
            return bRes;
        }
       
        // Backup before Install
        public string OmniaPublicTransportPriority_BackupResources(InstallationType iInstallationType)
        {
            // Set Backup directory 
            string sBackupDir = GetBackupDir(iInstallationType);

            // Set Last Update Date 
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            // Update Registry 
            OSP.BackupDir = sBackupDir;
            // The registry entry is written before the copy, so even if CopyDirectory throws, a
            // later update step still finds this backup directory.
            OSP.SetBackupDirInRegistry();

            // Backup 
            base.Log(@"---------------------------------------------------------------------------------------");

            // ********* Microservice Omnia Backup   
            string targetPath =  OSP.TargetDir + @"Microservices\Core";
            string backupPath = sBackupDir + @"\Microservices\Core";

            // ********* Microservice SremManager Backup 
            string targetMsPath = targetPath + @"\SremManager";
            string backupMsPath = backupPath + @"\SremManager";
            // Copies Microservices\Core\SremManager to the same relative path under the backup
            // directory: with TargetDir C:\Omnia\ and backup D:\Bk, the copy goes from
            // C:\Omnia\Microservices\Core\SremManager to D:\Bk\Microservices\Core\SremManager.
            base.CopyDirectory(targetMsPath, backupMsPath);

            // Return Backup 
            return sBackupDir;
        }

        // Uninstall backup 
        public void OmniaPublicTransportPriority_BackupBeforeUninstall()
        {
            // As in the WIMTransactionAggregator variant, bNewInstall stays false, so every
            // installation that is not new both backs up the folder and moves the logs.
            bool bNewInstall = false;

            // Check if uninstall or maintance 
            InstallationType curInstallationType = GetInstallationType(bNewInstall);

            // If update do backup 
            if (curInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // ************* Start Backup 
                string sBackupDir = OmniaPublicTransportPriority_BackupResources(curInstallationType);

                base.Log(@"************* End Backup **************");
                if(!bNewInstall)
                {     
                    // Move to Backup directory
                    string sLogSource = OSP.TargetDir + @"Installer\OmniaSetupPublicTransportPriorityCustomActions";
                    // Logs are taken from
                    // Installer\OmniaSetupPublicTransportPriorityCustomActions, matching *_
                    // followed by MS_PUBLIC_MTP_SETUP_PRODUCT_LOG, and moved into the root of the
                    // backup directory.
                    string sLogFileWithPattern = string.Format(@"*_{0}", MS_PUBLIC_MTP_SETUP_PRODUCT_LOG);
                    base.MoveFileTypeFromDirectory(sLogSource, sBackupDir, sLogFileWithPattern, true);
                }
            }
            else
            {
                base.Log(@"New installation - no backup to be performed");
            }
        }
        
        // Update Info
        public void OmniaPublicTransportPriority_SetUpdateInfo(bool bNewInstall)
        {
            // New Install 
            InstallationType curInstallationType = GetInstallationType(bNewInstall);

            // If update do backup 
            if (curInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Set Last Update Date 
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

                // Update Registry 
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                // New Install - Empty log destination directory 
                base.Log(@"New installation - no update time will be inserted in the registry");
            }
        }

        // Unregister Omnia Windows Services 
        private void OmniaPublicTransportPriority_UnregisterWinServices()
        {
            base.Log(string.Format(@"Public Transport Priority Services uninstall"));

            // Installer folder contains the InstalUtil executable file to call.
            string installerDir = OSP.TargetDir + @"Installer";

            // Unregisters by the name SremManager, the same name RegisterService uses below.
            base.UnregisterService("SremManager", installerDir);
        }

        // Register Public Transport Priority Windows Services
        private void OmniaPublicTransportPriority_RegisterWinServices()
        {
            base.Log(string.Format(@"Public Transport Priority Services Install"));

            // Installer folder contains the InstalUtil executable file to call.
            string installerDir = OSP.TargetDir + @"Installer";

            string sOmniaTargetDir = OSP.TargetDir;
            string sMsDir = sOmniaTargetDir + @"Microservices";

            // Register Microservices and modules as Windows Service form path 
            string sMsCoreFolder = sMsDir + @"\Core";
            string sSremManager_MsFolder = sMsCoreFolder + @"\SremManager";
            // Registration below depends only on this executable existing after SremManager.zip
            // has been extracted into Core.
            string sSremManager_MsName = sSremManager_MsFolder + @"\SremManager.exe";

            // SremManager 
            if (File.Exists(sSremManager_MsName))
            {
                // SremManager is the key used for unregistration and for the recovery options; the
                // display name and description are passed exactly as written.
                base.RegisterService("SremManager",
                    "Omnia PublicTransportPriority - SremManager",
                    "Omnia Microservice AssetManager Service",
                    sSremManager_MsName);

                // Set Recovery options 
                base.RegisterService_SetRecoveryOptionsDefault("SremManager");
            }
        }
      
        // Update FileConfigJson
        public void UpdateFileConfigJsonPTP(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Check Backup 
            if (Directory.Exists(strIniBackupDirectory))
            {
                // Check Target 
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        // Valorize Configuration 
                        FileConfigJsonDataParser fileDataParser = new FileConfigJsonDataParser();
                        // Same compare-and-copy flow as UpdateFileConfigJsonWA, with the backup
                        // folder checked first and exceptions logged and swallowed.
                        FileConfigJsonDataCompareResults compareResult = fileDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        base.Log(compareResult.GetStringInfo());
                        // The handler is attached after Compare and the summary log, so only
                        // events raised during the copy are forwarded.
                        compareResult.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        // Copy 
                        if (compareResult != null)
                        {
                            compareResult.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (System.Exception exc)
                    {
                        base.Log(string.Format(@"###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
                    }
                }
                else
                {
                    string sTmp = string.Format(@"Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    base.Log(sTmp);
                }
            }
            else
            {
                // The backup folder is checked before the target, so a missing backup leaves it
                // unreported whether the target exists.
                string sTmp = string.Format(@"Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                base.Log(sTmp);
            }
        }

        // Do Omnia Microservice Update actions - Called by Commit actions 
        public void OmniaPublicTransportPriority_UpdateActions()
        {
            base.Log(@"Update actions");

            // Check Backup directory for Upgrade actions 
            bool bOk = OSP.GetBackupDirFromRegistry();
            if(bOk)
            {
                // The registry backup directory must be non-blank; otherwise the SremManager
                // settings are not merged.
                if (OSP.BackupDir.Trim() != string.Empty)
                {                          
                    string sOmniaBackupDir = OSP.BackupDir + @"\Microservices\Core";

                    // Register Microservices and modules as Windows Service form path 
                    string sOmniaTargetDir = OSP.TargetDir + @"Microservices\Core";
                    string sSremManager_MsFolder = sOmniaTargetDir + @"\SremManager";
                    // With BackupDir D:\Bk and TargetDir C:\Omnia\, this pairs
                    // D:\Bk\Microservices\Core\SremManager with
                    // C:\Omnia\Microservices\Core\SremManager.
                    string sSremManager_MsNameBackup = sOmniaBackupDir + @"\SremManager";

                    // Hands the SremManager target folder, the backup folder and the
                    // *settings.json filter to UpdateFileConfigJsonDS.
                    UpdateFileConfigJsonDS(sSremManager_MsFolder, sSremManager_MsNameBackup, @"*settings.json");
                }
                else
                {
                    base.Log(@"Backup directory not defined");
                }
            }
            else
            {
                base.Log(@"New installation - no update action will be performed");
            }
        }
        
        #region CopyConfigurationFromBackUp
        /// <summary>
        /// Set target configuration directory
        /// </summary>
        /// <param name="strTargetDir"></param>
        private void OmniaPublicTransportPriority_SetFileJsonConfig(string strTargetDir)
        {
            // Microservice settings
            if ((strTargetDir != string.Empty) && Directory.Exists(strTargetDir))
            {
                // Search all *settings.json files 
                string[] fileConfigList = Directory.GetFiles(strTargetDir, @"*settings.json", SearchOption.AllDirectories);

                // Loop for all file found and edit the DB parameters 
                foreach (string fileConfigName in fileConfigList)
                {
                    try
                    {
                        // Log
                        base.Log(string.Format(@"Set {0} file", fileConfigName));

                        // Microservices 
                        base.ReplaceInFile(fileConfigName, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // Same SQL Server handling as the WIMTransactionAggregator routine: an
                        // empty instance name turns the escaped IP-and-instance token into the
                        // bare IP; otherwise the IP and the instance are filled in separately.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                            // replace and escape double "\" -> "\\" (in json double \\ are need to backslash correctly)
                            base.ReplaceInFile(fileConfigName, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        else
                        {
                            base.ReplaceInFile(fileConfigName, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            base.ReplaceInFile(fileConfigName, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }
                        base.ReplaceInFile(fileConfigName, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        base.ReplaceInFile(fileConfigName, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);
                        // Unlike the WIMTransactionAggregator routine, no PostgreSQL values are
                        // filled in here.
                        base.ReplaceInFile(fileConfigName, DEFAULT_REDIS_IP, OSP.RedisIP);
                        base.ReplaceInFile(fileConfigName, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        base.ReplaceInFile(fileConfigName, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                        // The REST interface IP placeholder is filled only in this group's
                        // routine, from OSP.OmniaServerRestInterfaceIP.
                        base.ReplaceInFile(fileConfigName, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                        // Log
                        base.Log(string.Format(@"End of the {0} file setting", fileConfigName));
                    }
                    catch (System.Exception exc)
                    {
                        string sTmp = string.Format(@"###ERROR: setting .json files - Path: {0} Error Details: {1}", fileConfigName, exc.ToString());
                        base.Log(sTmp);
                    }
                }
            }
            else
            {
                base.Log(string.Format(@"###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Set File Configuration
        /// </summary>
        private void OmniaPublicTransportPriority_SetFileConfig()
        {
            // Microservices directory 
            string sOmniaTargetDir = OSP.TargetDir + @"Microservices";

            // Core Microservices configuration  
            string sMsCoreFolder = sOmniaTargetDir + @"\Core";

            // Set SremManager configuration  
            string sSremManagerMsFolder = sMsCoreFolder + @"\SremManager";
            // The SremManager folder under Microservices\Core is the only folder configured in
            // this group.
            OmniaPublicTransportPriority_SetFileJsonConfig(sSremManagerMsFolder);
        }
        #endregion // CopyConfigurationFromBackUp

        // Commit actions 
        public void OmniaPublicTransportPriority_CommitActions()
        {
            // Set File configuration 
            OmniaPublicTransportPriority_SetFileConfig();

            // Register Windows Services 
            OmniaPublicTransportPriority_RegisterWinServices();

            // Do Updating actions 
            OmniaPublicTransportPriority_UpdateActions();
        }

        // Delete Working directories
        public void OmniaPublicTransportPriority_DeleteWorkingDirectories()
        {
            // OmniaServer path 
            string sOmniaTargetDir = OSP.TargetDir + @"\Microservices";

            // SremManager Microservice path 
            string sMsDir = OSP.TargetDir + @"\Microservices";
            string sSremManagerPath = sMsDir + @"\Core\SremManager";
            // Removes only Microservices\Core\SremManager and its contents, leaving the other Core
            // services in place.
            base.DeletePathRecursively(sSremManagerPath, true);
        }

        // Uninstall actions 
        public void OmniaPublicTransportPriority_UninstallActions()
        {
            // Same order of backup, unregistration and deletion as the other groups, applied to
            // SremManager.
            base.Log(@"---------------------------------------------------------------------------------------");
            base.Log(@"OMNIA Platform Installer - Omnia PublicTransportPriority Uninstall actions START");

            // Do Uninstall actions 
            OmniaPublicTransportPriority_BackupBeforeUninstall();

            // Unregister Windows Services 
            OmniaPublicTransportPriority_UnregisterWinServices();

            // Delete Working directories
            OmniaPublicTransportPriority_DeleteWorkingDirectories();

            base.Log(@"OMNIA Platform Installer - Omnia PublicTransportPriority Uninstall actions END");
            base.Log(@"---------------------------------------------------------------------------------------");
        }

        #endregion // Omnia SremManager

        #region Omnia MKTTParkAdapter

        /// <summary>
        /// Same check for the MKTTParkAdapter service, but the archive lives in
        /// Microservices\Adapters rather than Core and is extracted into Adapters.
        /// </summary>
        public bool OmniaMKTTParkAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Return true if unzip is OK
            bool bRes = true;

            // ***** Remove registrations 
            OmniaMKTTParkAdapter_UnregisterWinServices();
            try
            {                
                // Microservices Directory 
                string sMsDir = OSP.TargetDir + @"\Microservices";

                // List of Microservice folders 
                string sAdapterFolder = sMsDir + @"\Adapters";
                // Extraction goes into the Adapters folder that holds the zip, where the
                // registration step later expects MKTTParkAdapter\MKTTParkAdapter.exe.
                string sMKTTParkAdapter_MsName = sAdapterFolder + @"\MKTTParkAdapter.zip";

                List<string> msFilesNameToUnzipList = new List<string>();                
                msFilesNameToUnzipList.Add(sMKTTParkAdapter_MsName);

                // Unzip each file in asd destination directory 
                foreach (string zipFileName in msFilesNameToUnzipList)
                {
                    if(File.Exists(zipFileName))
                    {
                        // Unzip file into destination directories 
                        if (!base.UnZipFiles(zipFileName, Path.GetDirectoryName(zipFileName), null, false))
                        {
                            bRes = false;
                        }
                    }
                }
            }
            catch(System.Exception exc)
            {
                // Check Unzip ERROR 
                bRes = false;

                string sMessage = string.Format(@"###ERROR: CheckUnzip FAILED - Error Details: {0}", exc.Message);
                base.Log(sMessage);
            }

            if (bShowMessageAndThrowException && !bRes)
            { 
                // Show to User
                string sUserMessage = string.Format(@"Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(sUserMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                // Throw an exception 
                throw new InstallException(sUserMessage);
            }

            // Return OK/ERROR
            return bRes;
        }
       
        // Backup before Install
        public string OmniaMKTTParkAdapter_BackupResources(InstallationType iInstallationType)
        {
            // Set Backup directory 
            string sBackupDir = GetBackupDir(iInstallationType);

            // Set Last Update Date 
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            // Update Registry 
            OSP.BackupDir = sBackupDir;
            // The registry entry again precedes the copy, and this backup directory is the one
            // OmniaMKTTParkAdapter_UpdateActions reads back.
            OSP.SetBackupDirInRegistry();

            // Backup 
            base.Log(@"---------------------------------------------------------------------------------------");

            // ********* Microservice Omnia Backup   
            string targetPath =  OSP.TargetDir + @"Microservices";
            // The mapping starts one level higher than for the Core services: Microservices maps
            // to the backup's Microservices folder, and Adapters\MKTTParkAdapter is appended below
            // on both sides.
            string backupPath = sBackupDir + @"\Microservices";

            // ********* Microservice MKTTParkAdapter Backup 
            string targetMsPath = targetPath + @"\Adapters\MKTTParkAdapter";
            string backupMsPath = backupPath + @"\Adapters\MKTTParkAdapter";
            // Copies Microservices\Adapters\MKTTParkAdapter to the same relative path under the
            // backup directory.
            base.CopyDirectory(targetMsPath, backupMsPath);

            // Return Backup 
            return sBackupDir;
        }

        // Uninstall backup 
        public void OmniaMKTTParkAdapter_BackupBeforeUninstall()
        {
            // bNewInstall stays false here as well, so the log move always follows a backup.
            bool bNewInstall = false;

            // Check if uninstall or maintance 
            InstallationType curInstallationType = GetInstallationType(bNewInstall);

            // If update do backup 
            if (curInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // ************* Start Backup 
                string sBackupDir = OmniaMKTTParkAdapter_BackupResources(curInstallationType);

                base.Log(@"************* End Backup **************");
                if(!bNewInstall)
                {     
                    // Move to Backup directory
                    string sLogSource = OSP.TargetDir + @"Installer\OmniaSetupMKTTParkAdapterCustomActions";
                    // The log pattern is *_ followed by MS_MKTTP_ADAPTER_SETUP_PRODUCT_LOG, and
                    // files are taken from Installer\OmniaSetupMKTTParkAdapterCustomActions.
                    string sLogFileWithPattern = string.Format(@"*_{0}", MS_MKTTP_ADAPTER_SETUP_PRODUCT_LOG);
                    base.MoveFileTypeFromDirectory(sLogSource, sBackupDir, sLogFileWithPattern, true);
                }
            }
            else
            {
                base.Log(@"New installation - no backup to be performed");
            }
        }
        
        // Update Info
        public void OmniaMKTTParkAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // New Install 
            InstallationType curInstallationType = GetInstallationType(bNewInstall);

            // If update do backup 
            if (curInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Set Last Update Date 
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

                // Update Registry 
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                // New Install - Empty log destination directory 
                base.Log(@"New installation - no update time will be inserted in the registry");
            }
        }

        // Unregister Omnia Windows Services 
        private void OmniaMKTTParkAdapter_UnregisterWinServices()
        {
            base.Log(string.Format(@"Acyclica Adapter Microservices uninstall"));

            // Installer folder contains the InstalUtil executable file to call.
            string installerDir = OSP.TargetDir + @"Installer";

            // The name MKTTParkAdapter matches the name used for registration and recovery options
            // below.
            base.UnregisterService("MKTTParkAdapter", installerDir);
        }

        // Register MKTTParkAdapter Windows Services
        private void OmniaMKTTParkAdapter_RegisterWinServices()
        {
            base.Log(string.Format(@"Omnia Acyclica Adapter Services Install"));

            // Installer folder contains the InstalUtil executable file to call.
            string installerDir = OSP.TargetDir + @"Installer";

            string sOmniaTargetDir = OSP.TargetDir;
            string sMsDir = sOmniaTargetDir + @"Microservices";

            // Register Microservices and modules as Windows Service form path 
            string sAdapterFolder = sMsDir + @"\Adapters";
            string sMKTTParkAdapter_MsFolder = sAdapterFolder + @"\MKTTParkAdapter";
            // The executable is expected at
            // Microservices\Adapters\MKTTParkAdapter\MKTTParkAdapter.exe; if it is absent, no
            // service is registered and nothing is logged about it.
            string sMKTTParkAdapter_MsName = sMKTTParkAdapter_MsFolder + @"\MKTTParkAdapter.exe";

            // MKTTParkAdapter 
            if (File.Exists(sMKTTParkAdapter_MsName))
            {
                // Only in that case are the service and its default recovery options set.
                base.RegisterService("MKTTParkAdapter",
                    "Omnia Microservice - MKTTParkAdapter",
                    "Omnia Microservice MKTTParkAdapter Service",
                    sMKTTParkAdapter_MsName);

                // Set Recovery options 
                base.RegisterService_SetRecoveryOptionsDefault("MKTTParkAdapter");
            }
        }
      
        // Update FileConfigJson
        public void UpdateFileConfigJsonMKTTPark(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Check Backup 
            if (Directory.Exists(strIniBackupDirectory))
            {
                // Check Target 
                if (Directory.Exists(strIniTargetDirectory))
                {
                    // Same compare-and-copy flow as UpdateFileConfigJsonWA: both folders must
                    // exist, and any exception is logged with its message and swallowed.
                    try
                    {
                        // Valorize Configuration 
                        FileConfigJsonDataParser fileDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults compareResult = fileDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        base.Log(compareResult.GetStringInfo());
                        // Attached after the summary is logged, so only notifications raised
                        // during the copy reach HandleNotify_JsonLogEvent.
                        compareResult.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        // Copy 
                        if (compareResult != null)
                        {
                            compareResult.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (System.Exception exc)
                    {
                        base.Log(string.Format(@"###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
                    }
                }
                else
                {
                    string sTmp = string.Format(@"Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    base.Log(sTmp);
                }
            }
            else
            {
                // The backup folder is checked first, so this message wins when both folders are
                // missing.
                string sTmp = string.Format(@"Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                base.Log(sTmp);
            }
        }

        // Do Omnia Microservice Update actions - Called by Commit actions 
        public void OmniaMKTTParkAdapter_UpdateActions()
        {
            // Update step for the adapter; it depends on the registry backup directory written by
            // OmniaMKTTParkAdapter_BackupResources.
            base.Log(@"Update actions");

            // Check Backup directory for Upgrade actions 
            bool bOk = OSP.GetBackupDirFromRegistry();
            if(bOk)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {                          
                    // Both sides point into Adapters: with BackupDir D:\Bk and TargetDir
                    // C:\Omnia\, D:\Bk\Microservices\Adapters\MKTTParkAdapter is merged into
                    // C:\Omnia\Microservices\Adapters\MKTTParkAdapter.
                    string sOmniaBackupDir = OSP.BackupDir + @"\Microservices\Adapters";

                    // Register Microservices and modules as Windows Service form path 
                    string sOmniaTargetDir = OSP.TargetDir + @"Microservices\Adapters";
                    string sMKTTParkAdapter_MsFolder = sOmniaTargetDir + @"\MKTTParkAdapter";
                    string sMKTTParkAdapter_MsNameBackup = sOmniaBackupDir + @"\MKTTParkAdapter";

                    UpdateFileConfigJsonMKTTPark(sMKTTParkAdapter_MsFolder, sMKTTParkAdapter_MsNameBackup, @"*settings.json");
                }
                else
                {
                    base.Log(@"Backup directory not defined");
                }
            }
            else
            {
                // A failed registry lookup is logged as a new installation, and no settings are
                // merged.
                base.Log(@"New installation - no update action will be performed");
            }
        }
        #endregion // Omnia MKTTParkAdapter
    }
}
