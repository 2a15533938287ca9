/*
 * Installer custom actions for four components: the UTC interface microservice, the NTCIP1203
 * adapter, the database-machine tools and the Elastic adapter, each in its own region. Components
 * generally follow a check-and-unzip step, a backup step, a commit step and an uninstall step, and
 * the commit step substitutes placeholder tokens in the installed settings or config files,
 * registers a Windows service where one exists, then restores settings from the backup. State is
 * shared through OSP, above all TargetDir and BackupDir. The backup step writes BackupDir into the
 * registry, and the update step reads it back, so settings are only restored when an earlier
 * backup recorded a folder. Most failures are logged and swallowed; only the check methods can
 * show a message box and throw InstallException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Configuration.Install;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Data.Common;
using System.Data.SqlClient;

using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region OmniaSetupTools_UTCInterface

        /// <summary>
        /// Restores settings for the UTC interface by comparing the freshly installed folder with
        /// its backed-up copy, filtered by strFilter, and then copying backup data into the target.
        /// The backup directory is checked first, so when both folders are missing only the backup
        /// message is logged. Nothing is thrown to the caller: a missing folder and any exception
        /// from the compare or the copy each end in a single log line.
        /// </summary>
        public void UpdateFileConfigJsonUTCI(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults compareResults = fileConfigDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(compareResults.GetStringInfo());

                        // The handler is attached after the compare has run and its summary has
                        // been logged, so only events raised during the copy below reach
                        // HandleNotify_JsonLogEvent.
                        compareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (compareResults != null)
                        {
                            compareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception exc)
                    {
                        // Only the exception message is logged here, not the stack trace, and the
                        // install continues.
                        Log(String.Format("###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
                    }
                }
                else
                {
                    string strInfo = String.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfo);
                }
            }
            else
            {
                string strInfo = String.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfo);
            }
        }

        /// <summary>
        /// Called last in the commit sequence. It relies on a backup folder that an earlier backup
        /// step stored in the registry, and it does nothing beyond logging when no folder is
        /// recorded or the recorded value is blank.
        /// </summary>
        public void OmniaUTCInterface_UpdateActions()
        {
            #region Aggiorna i dati di configurazione

            Log("Update actions");

            // RECUPERA LA DIRECTORY DI BACKUP DAL CAMPO CHIAVE DEL REGISTRO 
            // NEL QUALE VERRA' INSERITA LA BACKUPDIR COME SOTTOCAMPO

            bool bBackupDirExists = OSP.GetBackupDirFromRegistry();
            // GetBackupDirFromRegistry both reports whether a value exists and loads it into
            // OSP.BackupDir, which the next check reads.
            if (bBackupDirExists)
            {
                // A value made only of whitespace counts as undefined, so no paths are built from
                // it.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // OPERAZIONI PROPEDEUTICHE SULLA DIRECTORY DI DESTINAZIONE

                    string iniBackupDirUTCI = OSP.BackupDir + @"\Microservices\Core";
                    // The backup path is joined with a leading backslash, but the target path is
                    // not, so TargetDir is expected to end with a separator, e.g. "D:\App\" +
                    // "Microservices\Core" gives "D:\App\Microservices\Core".
                    string iniTargetDirCore = OSP.TargetDir + @"Microservices\Core";

                    string iniTargetDir = iniTargetDirCore + @"\UTCInterface";
                    string iniBackupDir = iniBackupDirUTCI + @"\UTCInterface";

                    // The filter "*settings.json" matches any file name ending in settings.json,
                    // for example appsettings.json as well as settings.json.
                    UpdateFileConfigJsonUTCI(iniTargetDir, iniBackupDir, "*settings.json");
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

            #endregion
        }

        /// <summary>
        /// Writes the configured server values into every "*settings.json" under strTargetDir,
        /// including subfolders. A null argument is not equal to String.Empty, but
        /// Directory.Exists(null) returns false, so null ends in the warning branch just like an
        /// empty or missing path.
        /// </summary>
        private void OmniaUTCInterface_SetFileJsonConfig(string strTargetDir)
        {
            if ((strTargetDir != String.Empty) && Directory.Exists(strTargetDir))
            {
                // SearchOption.AllDirectories makes the search recursive, so settings files in
                // nested folders are edited as well.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

                foreach (string sFileTarget in files)
                {
                    // The try block is per file, so a failure on one file is logged with its full
                    // exception text and the loop moves on to the next.
                    try
                    {
                        String strInfoWork = string.Format("Set {0} file", sFileTarget);
                        Log(strInfoWork);

                        // Each call replaces one default token in the file with the matching value
                        // held in OSP.
                        ReplaceInFile(sFileTarget, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // The token layout for the database address depends on whether a named SQL
                        // Server instance is configured.
                        if (String.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            // With no instance name, the combined token "IP\\instance" is replaced
                            // by the bare IP. The verbatim @"\\" is two backslash characters,
                            // which is how a single backslash is written inside a JSON string.
                            // This combined replacement has to happen before any separate IP or
                            // instance replacement, or the pieces would no longer match.
                            ReplaceInFile(sFileTarget, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            // With an instance name, the IP and instance tokens are replaced
                            // separately, which keeps the escaped separator between them in the
                            // file.
                            ReplaceInFile(sFileTarget, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(sFileTarget, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        ReplaceInFile(sFileTarget, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(sFileTarget, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);
                        ReplaceInFile(sFileTarget, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(sFileTarget, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(sFileTarget, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);
                        ReplaceInFile(sFileTarget, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(sFileTarget, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(sFileTarget, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        strInfoWork = string.Format("End of the {0} file setting", sFileTarget);
                        Log(strInfoWork);
                    }
                    catch (Exception exc)
                    {
                        // exc.ToString() logs the exception type and stack trace as well as the
                        // message.
                        string strInfo = String.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", sFileTarget, exc.ToString());
                        Log(strInfo);
                    }
                }
            }
            else
            {
                Log(String.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Builds TargetDir + "Microservices\Core\UTCInterface" and applies the token substitution
        /// there; TargetDir is expected to end with a separator.
        /// </summary>
        private void OmniaUTCInterface_SetFileConfig()
        {
            string iniTargetDirRoot = OSP.TargetDir + "Microservices";
            string iniTargetDir_Winapps = iniTargetDirRoot + @"\Core";
            string iniTargetDir_UTCInterface = iniTargetDir_Winapps + @"\UTCInterface";

            OmniaUTCInterface_SetFileJsonConfig(iniTargetDir_UTCInterface);
        }

        /// <summary>
        /// Order matters here. Placeholders are substituted first, then the service is registered,
        /// and only then are backed-up settings copied over, so anything the restore writes lands
        /// on files that already hold the new values.
        /// </summary>
        public void OmniaUTCInterface_CommitActions()
        {
            OmniaUTCInterface_SetFileConfig();
            OmniaUTCInterface_RegisterWinServices();
            OmniaUTCInterface_UpdateActions();
        }

        /// <summary>
        /// Only the UTCInterface folder is removed; the Microservices and Core parent folders are
        /// left in place.
        /// </summary>
        public void OmniaUTCInterface_DeleteWorkingDirectories()
        {
            string strTargetDir = OSP.TargetDir + @"\Microservices";
            string iniTargetDirRoot = OSP.TargetDir + @"\Microservices";
            string strTargetDir_UTCInterface = iniTargetDirRoot + @"\Core\UTCInterface";

            DeletePathRecursively(strTargetDir_UTCInterface, true);
        }

        /// <summary>
        /// Backup runs before the service is unregistered and the folder is deleted, so the
        /// installed files still exist when they are copied; deleting first would leave nothing to
        /// back up.
        /// </summary>
        public void OmniaUTCInterface_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia UTCInterface Uninstall actions START");
            this.OmniaUTCInterface_BackupBeforeUninstall();
            this.OmniaUTCInterface_UnregisterWinServices();
            this.OmniaUTCInterface_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia UTCInterface Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #region OmniaSetupTools_NTCIP1203Adapter

        /// <summary>
        /// Unregisters the adapter service, then extracts Ntcip1203Adapter.zip next to itself under
        /// Microservices\Adapters. A missing archive is not a failure: File.Exists skips it and the
        /// result stays true. A false return from UnZipFiles or any exception sets the result to
        /// false.
        /// </summary>
        public bool OmniaNTCIP1203Adapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bResult = true;

            // Unregistration happens before extraction and runs even when there is no archive to
            // extract.
            OmniaNTCIP1203Adapter_UnregisterWinServices();

            try
            {
                string strTargetDir = OSP.TargetDir + @"\Microservices";
                string strTargetDir_Microservices = OSP.TargetDir + @"\Microservices";
                string strTargetDir_Applications = strTargetDir_Microservices + @"\Adapters";
                string strTargetDir_Zip = strTargetDir_Applications + @"\Ntcip1203Adapter.zip";

                List<string> fileList = new List<string>();
                fileList.Add(strTargetDir_Zip);

                foreach (string strFileMicroserivices in fileList)
                {
                    if (File.Exists(strFileMicroserivices))
                    {
                        // The archive is extracted into its own folder, which
                        // Path.GetDirectoryName derives from the zip path.
                        if (!UnZipFiles(strFileMicroserivices, Path.GetDirectoryName(strFileMicroserivices), null, false))
                        {
                            bResult = false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception is logged instead of rethrown, so the optional message below still
                // decides whether the install stops.
                bResult = false;
                string strInfo = String.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", exc.Message);
                Log(strInfo);
            }

            // breakpoint for install valid and is not custom mode
            if (bShowMessageAndThrowException && !bResult)
            {
                string strMessage = String.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                // When the caller asks for it, a failure shows an error box and then throws
                // InstallException, so in that mode the method never returns false.
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }

            return bResult;
        }

        /// <summary>
        /// Convenience overload for callers that only need the step count; the size value starts at
        /// -1 and is then discarded.
        /// </summary>
        public void OmniaNTCIP1203Adapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            Int64 lDim = -1;
            this.OmniaNTCIP1203Adapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// Resets iStep to 0 and then lets GetDimAndStep fill both outputs for the whole
        /// Microservices folder under strOmniaNetDirRoot. strOmniaNetDirRoot is joined without a
        /// separator, so it must end with one.
        /// </summary>
        public void OmniaNTCIP1203Adapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref Int64 lDim, ref int iStep)
        {
            iStep = 0;
            string strOmniaNetDir_Applications = strOmniaNetDirRoot + "Microservices";

            this.GetDimAndStep(strOmniaNetDir_Applications, ref lDim, ref iStep);
        }

        /// <summary>
        /// Copies the installed Ntcip1203Adapter folder into the backup folder chosen for
        /// iInstallationType and returns that folder. It also records the backup folder in the
        /// registry, which is what the later update step reads back to find the saved settings.
        /// </summary>
        public string OmniaNTCIP1203Adapter_BackupResources(InstallationType iInstallationType)
        {
            String outputFolder = GetBackupDir(iInstallationType);

            // The timestamp is formatted as two-digit day and month, four-digit year and 24-hour
            // time; the "/" in the format is replaced by the current culture's date separator.
            OSP.LastProductUpdateDate = this._dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = outputFolder;
            // BackupDir is written to the registry before any copying starts, so the registry
            // points at the folder even if the copy below fails partway.
            this.OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            // Only Microservices\Adapters\Ntcip1203Adapter is copied, and the backup keeps the
            // same relative layout so the update step can rebuild the path from BackupDir.
            string strOmniaNetDir_Applications = OSP.TargetDir + @"Microservices\Adapters";
            string backupNetDir_Applications = outputFolder + @"\Microservices\Adapters";

            string strOmniaDir_Ntcip1203Adapter = strOmniaNetDir_Applications + @"\Ntcip1203Adapter";
            string backupDir_Ntcip1203Adapter = backupNetDir_Applications + @"\Ntcip1203Adapter";

            this.CopyDirectory(strOmniaDir_Ntcip1203Adapter, backupDir_Ntcip1203Adapter);

            return outputFolder;
        }

        /// <summary>
        /// Backs up the adapter before uninstall unless the installation type is a new
        /// installation, then moves this adapter's setup logs into the same backup folder.
        /// </summary>
        public void OmniaNTCIP1203Adapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            SetupTools.InstallationType iInstallationType;
            // bNewInstall is false here, so GetInstallationType is asked as for an existing
            // product.
            iInstallationType = this.GetInstallationType(bNewInstall);
            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                string outputFolder = OmniaNTCIP1203Adapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                // Because bNewInstall is false in this method, this branch runs every time a
                // backup was made.
                if (!bNewInstall)
                {
                    string strSourceInstallerFilePath = OSP.TargetDir + @"Installer\OmniaSetupNTCIP1203AdapterCustomActions";
                    // The pattern "*_" followed by the log-name constant matches files whose names
                    // end with an underscore and that constant.
                    string strSearchPattern = string.Format("*_{0}", MS_NTCIP1203_ADAPTER_SETUP_PRODUCT_LOG);

                    this.MoveFileTypeFromDirectory(strSourceInstallerFilePath, outputFolder, strSearchPattern, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Stores the operation start time as the last product update date in the registry, but
        /// only when GetInstallationType does not report a new installation for the given flag.
        /// </summary>
        public void OmniaNTCIP1203Adapter_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType;
            iInstallationType = this.GetInstallationType(bNewInstall);
            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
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
        /// Removes the "NTCIP1203Adapter" service using the Installer folder under TargetDir.
        /// CheckUnzip and the uninstall sequence both call it.
        /// </summary>
        private void OmniaNTCIP1203Adapter_UnregisterWinServices()
        {
            // Stop microservices
            Log(string.Format("NTCIP1203Adapter Services uninstall"));
            string strTheInstallerFolder = OSP.TargetDir + "Installer";

            // The service name passed here must match the one used in RegisterService below.
            this.UnregisterService("NTCIP1203Adapter", strTheInstallerFolder);
        }

        /// <summary>
        /// Registers Ntcip1203Adapter.exe as the "NTCIP1203Adapter" Windows service with its
        /// display name and description, then applies the default recovery options.
        /// </summary>
        private void OmniaNTCIP1203Adapter_RegisterWinServices()
        {
            // Install microservices
            Log(string.Format("NTCIP1203Adapter Services Install"));

            string strTheInstallerFolder = OSP.TargetDir + "Installer";
            string microServicesTargetdir_root = OSP.TargetDir;
            string microServicesTargetdir = microServicesTargetdir_root + "Microservices";
            string strOmniaTargetDir_Applications = microServicesTargetdir + @"\Adapters";
            string strOmniaTargetDir_Ntcip1203Adapter = strOmniaTargetDir_Applications + @"\Ntcip1203Adapter";
            string strPathFileNameToRegisterService = strOmniaTargetDir_Ntcip1203Adapter + @"\Ntcip1203Adapter.exe";
            // When the executable is absent, nothing is registered and nothing is logged beyond
            // the opening line.
            if (File.Exists(strPathFileNameToRegisterService))
            {
                this.RegisterService("NTCIP1203Adapter", "Omnia Microservice - NTCIP1203Adapter", "Omnia Microservice NTCIP1203Adapter Service", strPathFileNameToRegisterService);
                // Recovery options can only be set on a service that has just been registered, so
                // this call stays inside the existence check.
                this.RegisterService_SetRecoveryOptionsDefault("NTCIP1203Adapter");
            }
        }

        /// <summary>
        /// Same restore sequence as the UTC interface version, applied to the NTCIP1203 adapter
        /// folders: both directories must exist, the compare summary is logged, the handler is
        /// attached, then backup data is copied into the target, with failures logged rather than
        /// thrown.
        /// </summary>
        public void UpdateFileConfigJsonNA1203(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults compareResults = fileConfigDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(compareResults.GetStringInfo());

                        // Attached after the summary log, so only events from the copy step are
                        // forwarded.
                        compareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (compareResults != null)
                        {
                            compareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception exc)
                    {
                        Log(String.Format("###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
                    }
                }
                else
                {
                    string strInfo = String.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfo);
                }
            }
            else
            {
                string strInfo = String.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfo);
            }
        }

        /// <summary>
        /// Restores the adapter's settings files from the backup folder recorded in the registry;
        /// with no recorded folder or a blank value it only logs.
        /// </summary>
        public void OmniaNTCIP1203Adapter_UpdateActions()
        {
            #region Aggiorna i dati di configurazione

            Log("Update actions");

            // RECUPERA LA DIRECTORY DI BACKUP DAL CAMPO CHIAVE DEL REGISTRO 
            // NEL QUALE VERRA' INSERITA LA BACKUPDIR COME SOTTOCAMPO

            bool bBackupDirExists = OSP.GetBackupDirFromRegistry();
            if (bBackupDirExists)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // OPERAZIONI PROPEDEUTICHE SULLA DIRECTORY DI DESTINAZIONE

                    string iniBackupDirMicroservices = OSP.BackupDir + @"\Microservices\Adapters";
                    // BackupDir has no trailing separator and TargetDir has one, which is why the
                    // two joins differ by a leading backslash.
                    string iniTargetDirMicroservices = OSP.TargetDir + @"Microservices\Adapters";

                    string iniTargetDir_Ntcip1203 = iniTargetDirMicroservices + @"\Ntcip1203Adapter";
                    string iniBackupDir_Ntcip1203 = iniBackupDirMicroservices + @"\Ntcip1203Adapter";

                    // Only files matching "*settings.json" in these folders take part in the
                    // compare and copy.
                    UpdateFileConfigJsonNA1203(iniTargetDir_Ntcip1203, iniBackupDir_Ntcip1203, "*settings.json");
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

            #endregion
        }

        /// <summary>
        /// Recursive token substitution over the adapter's "*settings.json" files. Unlike the UTC
        /// interface version, no database tokens are touched, only the REST interface IP, Redis IP
        /// and broker type and IP. Null, empty or missing paths end in the warning branch.
        /// </summary>
        private void OmniaNTCIP1203Adapter_SetFileJsonConfig(string strTargetDir)
        {
            if ((strTargetDir != String.Empty) && Directory.Exists(strTargetDir))
            {
                // Files in subfolders of the adapter folder are included.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

                foreach (string sFileTarget in files)
                {
                    try
                    {
                        String strInfoWork = string.Format("Set {0} file", sFileTarget);
                        Log(strInfoWork);

                        // Each file is handled inside its own try block, so one failing file does
                        // not stop the others.
                        ReplaceInFile(sFileTarget, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                        ReplaceInFile(sFileTarget, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(sFileTarget, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(sFileTarget, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        strInfoWork = string.Format("End of the {0} file setting", sFileTarget);
                        Log(strInfoWork);
                    }
                    catch (Exception exc)
                    {
                        string strInfo = String.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", sFileTarget, exc.ToString());
                        Log(strInfo);
                    }
                }
            }
            else
            {
                Log(String.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Builds TargetDir + "Microservices\Adapters\Ntcip1203Adapter" and runs the substitution
        /// there; TargetDir must end with a separator.
        /// </summary>
        private void OmniaNTCIP1203Adapter_SetFileConfig()
        {
            string strOmniaTargetDir = OSP.TargetDir + @"Microservices";
            string strOmniaTargetDir_Applications = strOmniaTargetDir + @"\Adapters";
            string strOmniaTargetDir_Ntcip1203Adapter = strOmniaTargetDir_Applications + @"\Ntcip1203Adapter";

            OmniaNTCIP1203Adapter_SetFileJsonConfig(strOmniaTargetDir_Ntcip1203Adapter);
        }

        /// <summary>
        /// Substitution first, then service registration, then restoring settings from the backup
        /// on top of the substituted files.
        /// </summary>
        public void OmniaNTCIP1203Adapter_CommitActions()
        {
            OmniaNTCIP1203Adapter_SetFileConfig();
            OmniaNTCIP1203Adapter_RegisterWinServices();
            OmniaNTCIP1203Adapter_UpdateActions();
        }

        /// <summary>
        /// Only the Ntcip1203Adapter folder is deleted; the Adapters and Microservices folders
        /// remain.
        /// </summary>
        public void OmniaNTCIP1203Adapter_DeleteWorkingDirectories()
        {
            string strTargetDir = OSP.TargetDir + @"\Microservices";
            string microServicesTargetdir_root = OSP.TargetDir + @"\Microservices";
            string microServicesTargetdir_Ntcip1203Adapter = microServicesTargetdir_root + @"\Adapters\Ntcip1203Adapter";

            DeletePathRecursively(microServicesTargetdir_Ntcip1203Adapter, true);
        }

        /// <summary>
        /// Backup, unregistration and deletion run in that order, so the files are saved before the
        /// folder is removed.
        /// </summary>
        public void OmniaNTCIP1203Adapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia NTCIP1203Adapter Uninstall actions START");
            this.OmniaNTCIP1203Adapter_BackupBeforeUninstall();
            this.OmniaNTCIP1203Adapter_UnregisterWinServices();
            this.OmniaNTCIP1203Adapter_DeleteWorkingDirectories();
            Log("OMNIA Platform Installer - Omnia NTCIP1203Adapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion

        #region OmniaSetupTools_DBMachine

        /// <summary>
        /// Validates the database server reference. An IP that is null or empty fails straight away
        /// and is logged; any other value is passed with the server name to
        /// CheckIfIpAddressOnTheNetwork. A string of blanks is not treated as empty and goes to the
        /// network check.
        /// </summary>
        public bool DbMachineCheckInputData(bool bShowMessageAndThrowException)
        {
            bool bResult = true;

            if (this.OSP.DBServerIP != null && this.OSP.DBServerIP != string.Empty)
            {
                // A false result from the network check only clears the flag; this method adds no
                // log line of its own for that case.
                bool isReferenceOk = this.CheckIfIpAddressOnTheNetwork(this.OSP.DBServerName, this.OSP.DBServerIP);
                if (!isReferenceOk)
                {
                    bResult = false;
                }
            }
            else
            {
                bResult = false;
                Log(string.Format("###ERROR: Wrong references inserted for Database Server ({0})", OSP.DBServerName));
            }

            // breakpoint for install valid and is not custom mode
            if (bShowMessageAndThrowException && !bResult)
            {
                // When the caller asks for it, the message is built from MSG_IP_ADDRESS_BLOCK_4
                // with the server name and IP, shown in an error box, and then InstallException is
                // thrown.
                string strMessage = string.Format(MSG_IP_ADDRESS_BLOCK_4, this.OSP.DBServerName, this.OSP.DBServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }

            return bResult;
        }

        /// <summary>
        /// Step-only overload: the size starts at -1 and the value computed for it is not returned
        /// to the caller.
        /// </summary>
        public void DbMachineBackupResources_GetStep(string strDirRoot, ref int iStep)
        {
            Int64 lDim = -1;
            this.DbMachineBackupResources_GetDimAndStep(strDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// Resets iStep to 0, then accumulates size and step counts over the WinApps folder, the
        /// Script folder and the OmniaDbBuilder folder in turn, each call adding to the same ref
        /// values. strDirRoot is joined without a separator and must end with one.
        /// </summary>
        public void DbMachineBackupResources_GetDimAndStep(string strDirRoot, ref Int64 lDim, ref int iStep)
        {
            iStep = 0;
            string strDir_WinApps = strDirRoot + "WinApps";
            string strDir_Databases = strDirRoot + "Script";

            string iniDir_OmniaDbBuilder = strDir_WinApps + @"\OmniaDbBuilder";

            // OmniaDbBuilder lies inside WinApps, so the third call counts that folder a second
            // time.
            this.GetDimAndStep(strDir_WinApps, ref lDim, ref iStep);
            this.GetDimAndStep(strDir_Databases, ref lDim, ref iStep);
            this.GetDimAndStep(iniDir_OmniaDbBuilder, ref lDim, ref iStep);
        }

        /// <summary>
        /// Backs up the database-machine files into the folder chosen for iInstallationType and
        /// returns it. The method copies WinApps, moves the two builder tools' .log files into the
        /// backup, then copies Databases, raising a progress event after each stage.
        /// </summary>
        public string DbMachineBackupResources(InstallationType iInstallationType)
        {
            String outputFolder = GetBackupDir(iInstallationType);

            // BackupDir is set in OSP and written to the registry first, and
            // DbMachineUpdateActions later reads it back to find the saved .config files.
            OSP.LastProductUpdateDate = this._dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = outputFolder;
            this.OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strOmniaDir = this.OSP.TargetDir;

            string strOmniaDir_WinApps = strOmniaDir + "WinApps";
            string backupDir_WinApps = outputFolder + @"\WinApps";


            int iProgressBarStep = 0;
            // The progress bar is first given the total step count from the step calculation; the
            // later events pass -1 for both values.
            this.DbMachineBackupResources_GetStep(strOmniaDir, ref iProgressBarStep);
            this.FireProgressBarEvent("progress_bar", "DbMachineBackupResources", iProgressBarStep, -1);

            // backup OmniaDBBuilder - MisticDBBuilder winapps
            this.CopyDirectory(strOmniaDir_WinApps, backupDir_WinApps);
            this.FireProgressBarEvent("progress_bar", "DbMachineBackupResources", -1, -1);

            // move OmniaDBBuilder - MisticDBBuilder log files

            string iniDir_DbBuilder = strOmniaDir_WinApps + @"\OmniaDbBuilder";
            string iniDir_DbBuilder_Backup = outputFolder + @"\WinApps\OmniaDbBuilder";
            // The true argument is passed through to MoveFileTypeFromDirectory. Moving the logs,
            // rather than copying them, takes them out of the installed tool folders before those
            // folders are deleted on uninstall.
            this.MoveFileTypeFromDirectory(iniDir_DbBuilder, iniDir_DbBuilder_Backup, "*.log", true);

            string iniDir_MDbBuilder = strOmniaDir_WinApps + @"\MisticDbBuilder";
            string iniDir_MDbBuilder_Backup = outputFolder + @"\WinApps\MisticDbBuilder";
            this.MoveFileTypeFromDirectory(iniDir_MDbBuilder, iniDir_MDbBuilder_Backup, "*.log", true);
            this.FireProgressBarEvent("progress_bar", "DbMachineBackupResources", -1, -1);

            string strOmniaDir_Databases = strOmniaDir + "Databases";
            string backupDir_Databases = outputFolder + @"\Databases";

            // backup Database
            this.CopyDirectory(strOmniaDir_Databases, backupDir_Databases);
            // Third progress event, raised after the Databases copy, which matches the three
            // stages of this backup.
            this.FireProgressBarEvent("progress_bar", "DbMachineBackupResources", -1, -1);

            return outputFolder;
        }

        /// <summary>
        /// Runs the database backup unless the installation type is a new installation, then moves
        /// this component's setup logs from the Installer folder into the same backup folder.
        /// </summary>
        public void DbMachineBackupBeforeUninstall()
        {
            bool bNewInstall = false;

            SetupTools.InstallationType iInstallationType;
            iInstallationType = this.GetInstallationType(bNewInstall);
            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                string outputFolder = DbMachineBackupResources(iInstallationType);

                Log("************* End Backup **************");

                // bNewInstall is false in this method, so the log move runs whenever a backup was
                // taken.
                if (!bNewInstall)
                {
                    string strSourceInstallerFilePath = OSP.TargetDir + @"Installer\OmniaSetupDbComponentsCustomActions";
                    // Matches files whose names end with "_" followed by DBS_SETUP_PRODUCT_LOG.
                    string strSearchPattern = string.Format("*_{0}", DBS_SETUP_PRODUCT_LOG);

                    this.MoveFileTypeFromDirectory(strSourceInstallerFilePath, outputFolder, strSearchPattern, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Writes the operation start time to the registry as the last update date, except when
        /// GetInstallationType reports a new installation for the given flag.
        /// </summary>
        public void DbMachineSetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType;
            iInstallationType = this.GetInstallationType(bNewInstall);
            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = this._dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        private void DbMachineModifyDatabases()
        {
        }

        /// <summary>
        /// Commit step for the database machine. It calls SetDSN(false), removes the OmniaDbBuilder
        /// Scripts folder if present, and substitutes server, instance and install-path tokens in
        /// the two builder .config files and the spatial-library batch file. It then calls
        /// DbMachineUpdateActions, which restores backed-up .config values and finally rewrites
        /// pathDbVersions.
        /// </summary>
        public void DbMachineCommitActions()
        {
            // operazioni preliminari
            this.SetDSN(false);

            // impostazioni files di configurazione OmniaDbBuilder
            string strOmniaDir = OSP.TargetDir;
            string strOmniaDir_WinApps = strOmniaDir + "WinApps";
            string strOmniaDir_OmniaDbBuilderScripts = strOmniaDir_WinApps + @"\OmniaDbBuilder\Scripts";
            // The Scripts folder is deleted only when it exists, so a first install without it
            // goes straight to editing the config files.
            if (Directory.Exists(strOmniaDir_OmniaDbBuilderScripts))
            {
                this.DeletePathRecursively(strOmniaDir_OmniaDbBuilderScripts, true);
            }

            string strFileToEdit = strOmniaDir_WinApps + @"\OmniaDbBuilder\OmniaDbBuilder.exe.config";
            this.ReplaceInFile(strFileToEdit, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
            // An empty instance name replaces the instance token with an empty string; the warning
            // below records that the default SQL Server instance will be used.
            this.ReplaceInFile(strFileToEdit, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
            if (OSP.SqlServerInstanceName == string.Empty)
            {
                this.Log(string.Format("#WARNING: {0} - SqlServerInstanceName not defined - Sql Server default instance is used", strFileToEdit));
            }

            // The literal install path "C:\Omnia\" is replaced by the actual TargetDir, so any
            // paths in the file built on that default now point at the chosen folder.
            this.ReplaceInFile(strFileToEdit, @"C:\Omnia\", strOmniaDir);

            string strFileToEditMisticDbBuilder = strOmniaDir_WinApps + @"\MisticDbBuilder\MisticDbBuilder.exe.config";
            this.ReplaceInFile(strFileToEditMisticDbBuilder, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
            this.ReplaceInFile(strFileToEditMisticDbBuilder, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
            // The placeholder "SUP-DBS-NAME" is replaced with the fixed text "MISTIC", not with a
            // value taken from OSP.
            this.ReplaceInFile(strFileToEditMisticDbBuilder, @"SUP-DBS-NAME", @"MISTIC");
            if (OSP.SqlServerInstanceName == string.Empty)
            {
                this.Log(string.Format("#WARNING: {0} - SqlServerInstanceName not defined - Sql Server default instance is used", strFileToEditMisticDbBuilder));
            }

            this.ReplaceInFile(strFileToEditMisticDbBuilder, @"C:\Omnia\", strOmniaDir);

            #region MODIFY SPATIAL LIBRARIES .BAT SCRIPT

            // The same substitutions are applied to the spatial-library install batch file, which
            // lives under WinApps\MsSqlSpatial.
            string strFileToEditMisticDbBuilder_Script = strOmniaDir_WinApps + @"\MsSqlSpatial\InstallMsSqlSpatialLibrary.bat";
            this.ReplaceInFile(strFileToEditMisticDbBuilder_Script, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
            this.ReplaceInFile(strFileToEditMisticDbBuilder_Script, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
            this.ReplaceInFile(strFileToEditMisticDbBuilder_Script, @"SUP-DBS-NAME", @"MISTIC");
            if (OSP.SqlServerInstanceName == string.Empty)
            {
                this.Log(string.Format("#WARNING: {0} - SqlServerInstanceName not defined - Sql Server default instance is used", strFileToEditMisticDbBuilder_Script));
            }

            this.ReplaceInFile(strFileToEditMisticDbBuilder_Script, @"C:\Omnia\", strOmniaDir);

            #endregion

            this.DbMachineModifyDatabases();
            
            // The restore from backup runs after all token substitutions, so values it copies from
            // the old config files take precedence over freshly substituted ones.
            this.DbMachineUpdateActions();
        }

        /// <summary>
        /// Points OmniaDbBuilder's "pathDbVersions" setting at TargetDir +
        /// "Databases\Omnia\Scripts", whatever value the file held before.
        /// </summary>
        public void DBMachineUpdateFileOmniaDBBuilderConfig(string strFileTarget)
        {
            Log(string.Format("Updating target file: {0} ", strFileTarget));

            // target modify
            string sTargetValue = OSP.TargetDir + @"Databases\Omnia\Scripts";
            // Selects the appSettings add element whose key attribute is "pathDbVersions"; the
            // attribute changed below is "value".
            string absoluteXPathNode = @"/configuration/appSettings/add[@key=""pathDbVersions""]";
            this.DBMachineUpdateFileOmniaDBBuilderConfig_SingleParam(strFileTarget, absoluteXPathNode, @"value", sTargetValue);
        }

        /// <summary>
        /// Updates one attribute, or the text, at absoluteXPathNode in an XML config file. It reads
        /// the current value first and writes only when the read succeeds, logging the old and new
        /// values. A failed read is logged and the file is left unchanged; any exception is logged
        /// with its message and not rethrown.
        /// </summary>
        public void DBMachineUpdateFileOmniaDBBuilderConfig_SingleParam(string strFileTarget, string absoluteXPathNode, string strParamToSet, string strValueToSet)
        {
            try
            {
                ConfigKeyData configKeyDataValue = new ConfigKeyData(strParamToSet, null);
                string strReadValue = string.Empty;

                // The read result is used both as a check that the node exists and to supply the
                // old value for the log line.
                bool result = configKeyDataValue.ConfigReadValueTextOrParam(strFileTarget, absoluteXPathNode, strParamToSet, ref strReadValue);
                if (result)
                {
                    configKeyDataValue.ConfigWriteValueTextOrParam(strFileTarget, absoluteXPathNode, strParamToSet, strValueToSet);

                    Log(string.Format(@"Update file: {0} param: {1} value OLD: {2} value NEW: {3} XPath: {4}", strFileTarget, strParamToSet, strReadValue, strValueToSet, absoluteXPathNode));
                }
                else
                {
                    Log(string.Format(@"###ERROR: Reading file: {0} param: {1} value: {2} XPath: {3} ", strFileTarget, strParamToSet, strReadValue, absoluteXPathNode));
                }
            }
            catch (Exception exc)
            {
                Log(string.Format(@"###ERROR: Updating file: {0} param: {1} XPath: {2} - Error Details: {3}", strFileTarget, strParamToSet, absoluteXPathNode, exc.Message));
            }
        }

        /// <summary>
        /// Compares the .config files of a target folder with those of a backup folder and copies
        /// backup data into the target. Unlike the JSON variants, this method does not check that
        /// either folder exists; any exception from the compare or copy is logged and swallowed.
        /// </summary>
        public void DbMachineUpdateFileConfig(string strConfigTargetDirectory, string strConfigBackupDirectory)
        {
            try
            {
                FileConfigDataParser fileConfigDataParser = new FileConfigDataParser();
                FileConfigDataCompareResults compareResults = fileConfigDataParser.Compare(strConfigTargetDirectory, strConfigBackupDirectory);
                Log(compareResults.GetStringInfo());

                // The handler is attached after the summary log, so it receives only events raised
                // during the copy.
                compareResults.NotifyLogEvent += new NotifyConfigLogEventHandler(HandleNotifyConfigLogEvent);

                if (compareResults != null)
                {
                    compareResults.CopyBackupDirDataToTargetDirData();                    
                }
            }
            catch (Exception exc)
            {
                Log(String.Format("###ERROR: Comparing .config files - Error Details: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Restores OmniaDbBuilder and MisticDbBuilder .config values from the backup folder
        /// recorded in the registry, then forces pathDbVersions to the new install path. With no
        /// recorded backup, a blank BackupDir or a missing WinApps folder on either side, it logs
        /// and changes nothing.
        /// </summary>
        public void DbMachineUpdateActions()
        {
            #region Aggiorna i dati di configurazione

            Log("Update actions");

            // RECUPERA LA DIRECTORY DI BACKUP DAL CAMPO CHIAVE DEL REGISTRO 
            // NEL QUALE VERRA' INSERITA LA BACKUPDIR COME SOTTOCAMPO

            bool bBackupDirExists = OSP.GetBackupDirFromRegistry();
            // The two WinApps paths are logged before BackupDir is checked for blanks, so a blank
            // value shows up in the log as a bare "\WinApps".
            if (bBackupDirExists)
            {
                string strOldOmniaDirWinApps = OSP.BackupDir + @"\WinApps";
                string strNewOmniaDirWinApps = OSP.TargetDir + "WinApps";

                Log(string.Format("Ini Backup Directory: {0}", strOldOmniaDirWinApps));
                Log(string.Format("Ini Target Directory: {0}", strNewOmniaDirWinApps));

                // A whitespace-only BackupDir is treated as undefined.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // START MODIFY PARAMS OmniaDbBuilder.exe.config

                    string strFileToBuilderConfig = OSP.TargetDir + @"WinApps\OmniaDbBuilder\OmniaDbBuilder.exe.config";
                    // Both the backup and the new WinApps folders must exist; each missing one has
                    // its own error message.
                    if (Directory.Exists(strOldOmniaDirWinApps))
                    {
                        if (Directory.Exists(strNewOmniaDirWinApps))
                        {
                            string backupDir_DbBuilder = strOldOmniaDirWinApps + @"\OmniaDbBuilder";
                            string strOmniaDir_DbBuilder = strNewOmniaDirWinApps + @"\OmniaDbBuilder";

                            // Arguments go target first and backup second, matching
                            // DbMachineUpdateFileConfig's parameter order.
                            this.DbMachineUpdateFileConfig(strOmniaDir_DbBuilder, backupDir_DbBuilder);
                            string backupDir_MDbBuilder = strOldOmniaDirWinApps + @"\MisticDbBuilder";
                            string backupDir_MNDbBuilder = strNewOmniaDirWinApps + @"\MisticDbBuilder";
                            // The first argument is the new MisticDbBuilder folder under TargetDir
                            // and the second is its backup, keeping the same target-then-backup
                            // order.
                            this.DbMachineUpdateFileConfig(backupDir_MNDbBuilder, backupDir_MDbBuilder);

                            // This runs after the restore, so pathDbVersions always ends up
                            // pointing at the new TargetDir even when the backed-up config held an
                            // older path.
                            this.DBMachineUpdateFileOmniaDBBuilderConfig(strFileToBuilderConfig);
                        }
                        else
                        {
                            Log(string.Format("###ERROR: Ini Target directory not found - Path: {0}", strNewOmniaDirWinApps));
                        }
                    }
                    else
                    {
                        Log(string.Format("###ERROR: Ini Backup directory not found - Path: {0}", strOldOmniaDirWinApps));
                    }

                    // END MODIFY PARAMS OmniaDbBuilder.exe.config
                }
                else
                {
                    Log("Backup directory not defined");
                }
            }
            else
            {
                Log("New installation - no update action to be performed");
            }

            #endregion
        }

        /// <summary>
        /// Removes the OmniaDbBuilder and MisticDbBuilder folders under TargetDir\WinApps; the rest
        /// of WinApps and the Databases folder are left in place.
        /// </summary>
        public void DbMachineDeleteWorkingDirectories()
        {
            string strOmniaDir = OSP.TargetDir;

            string strOmniaDir_WinApps = strOmniaDir + "WinApps";

            string strOmniaDir_WinApps_OmniaDbBuilder = strOmniaDir_WinApps + @"\OmniaDbBuilder";

            string strOmniaDir_WinApps_MisticDbBuilder = strOmniaDir_WinApps + @"\MisticDbBuilder";

            this.DeletePathRecursively(strOmniaDir_WinApps_OmniaDbBuilder, true);
            this.DeletePathRecursively(strOmniaDir_WinApps_MisticDbBuilder, true);
        }

        /// <summary>
        /// Backs up first, then deletes the builder folders, then removes the product's registry
        /// subkey. No service is unregistered for this component.
        /// </summary>
        public void DbMachineUninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Database Components Uninstall actions START");
            this.DbMachineBackupBeforeUninstall();
            this.DbMachineDeleteWorkingDirectories();
            // The registry subkey is removed after the backup, which itself wrote BackupDir into
            // the registry, so that stored value goes away with the subkey.
            this.OSP.RemoveSubKeyInfoProductInRegistry();
            Log(this.OSP.Info);
            Log("OMNIA Platform Installer - Database Components Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion

        #region OmniaSetupTools_ElasticAdapter

        /// <summary>
        /// Same pattern as the NTCIP1203 check: the Elastic adapter service is unregistered, then
        /// ElasticAdapter.zip under Microservices\Adapters is extracted next to itself if it
        /// exists. A missing archive leaves the result true; an extraction failure or an exception
        /// makes it false.
        /// </summary>
        public bool OmniaElasticAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bResult = true;

            // Unregistration happens before the archive check, so it runs even when there is
            // nothing to extract.
            OmniaElasticAdapter_UnregisterWinServices();

            try
            {
                string strTargetDir = OSP.TargetDir + @"\Microservices";
                string strTargetDir_Microservices = OSP.TargetDir + @"\Microservices";
                string strTargetDir_Applications = strTargetDir_Microservices + @"\Adapters";
                string strTargetDir_Zip = strTargetDir_Applications + @"\ElasticAdapter.zip";

                List<string> fileList = new List<string>();
                fileList.Add(strTargetDir_Zip);

                foreach (string strFileMicroserivices in fileList)
                {
                    // Only an archive that is present is extracted; its absence is not logged.
                    if (File.Exists(strFileMicroserivices))
                    {
                        if (!UnZipFiles(strFileMicroserivices, Path.GetDirectoryName(strFileMicroserivices), null, false))
                        {
                            bResult = false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are turned into a false result and a log line, so the
                // message-and-throw decision below still applies.
                bResult = false;
                string strInfo = String.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", exc.Message);
                Log(strInfo);
            }

            // breakpoint for install valid and is not custom mode
            if (bShowMessageAndThrowException && !bResult)
            {
                string strMessage = String.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                // In message mode a failure shows the error box and throws InstallException, so
                // false is only returned when no message was requested.
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }

            return bResult;
        }

        /// <summary>
        /// Step-only overload; the size starts at -1 and the computed size is discarded.
        /// </summary>
        public void OmniaElasticAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            Int64 lDim = -1;
            this.OmniaElasticAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        public void OmniaElasticAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref Int64 lDim, ref int iStep)
        {
            // iStep is reset before counting, so repeated calls do not accumulate steps across
            // calls.
            iStep = 0;
            string strOmniaNetDir_Applications = strOmniaNetDirRoot + "Microservices";

            // Counts the whole Microservices folder under strOmniaNetDirRoot, which must end with
            // a separator for the join to form a valid path.
            this.GetDimAndStep(strOmniaNetDir_Applications, ref lDim, ref iStep);
        }

        #endregion
    }

    #endregion
}
