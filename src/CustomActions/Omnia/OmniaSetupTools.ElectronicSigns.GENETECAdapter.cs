/*
 * Provides installer custom actions for two groups of microservices. The first is the
 * electronic-signs services under Microservices\Core; the second is an adapter and a video manager
 * under Microservices\Adapters, each shipped in an SDK 5.10 folder and an SDK 5.8 folder. On
 * commit, both groups replace placeholder tokens in their settings files with values held in OSP,
 * register Windows services, and then merge settings from the previous installation's backup. The
 * adapter group first also relocates its MediaDownload content and registers it with WSM. On
 * uninstall, files are backed up, services are unregistered and working folders are deleted. OSP
 * is the shared state throughout: target, backup and storage folders, server and database values.
 * The registry persists the backup folder, update time and storage folder between runs.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;

using Microsoft.Win32;
using System.Configuration.Install;
using System.Management.Instrumentation;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using System.Linq;
using Elvovia.Setup.ClassLibraries.FileJsonParser;
using System.Windows.Forms;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region OmniaElectronicSigns Actions
        /// <summary>
        /// Restores settings from the previous installation into the three core microservice
        /// folders. It does this only when the registry yields a backup folder that is not blank;
        /// otherwise it logs why it skipped and changes nothing.
        /// </summary>
        public void OmniaElectronicSigns_UpdateActions()
        {
            Log("Update actions");
            // A false result is taken to mean no earlier installation exists, so there is nothing
            // to merge.
            bool bGetBackup = OSP.GetBackupDirFromRegistry();
            if (bGetBackup == true)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    //Check new core installed packages
                    string strBackupCoreDir = OSP.BackupDir + @"\Microservices\Core";
                    // TargetDir is joined without a leading separator while BackupDir gets one, so
                    // TargetDir is expected to end with a backslash and BackupDir not to.
                    string strTargetCoreDir = OSP.TargetDir + @"Microservices\Core";

                    string strTargetEmpathmmDir = strTargetCoreDir + @"\EmpathMessageManager";
                    string strTargetEmpathmtDir = strTargetCoreDir + @"\EmpathMessageTasks";

                    string strBackupEmpathmmDir = strBackupCoreDir + @"\EmpathMessageManager";
                    string strBackupEmpathmtDir = strBackupCoreDir + @"\EmpathMessageTasks";

                    string strTargetMexnDir = strTargetCoreDir + @"\MessageExpirationNotificator";
                    string strBackupMexnDir = strBackupCoreDir + @"\MessageExpirationNotificator";

                    //json updates
                    UpdateFileConfigJsonES(strTargetEmpathmmDir, strBackupEmpathmmDir, "*settings.json"); //empathmm imported settings!
                    // Each call pairs a freshly installed folder with its mirror in the backup and
                    // restricts the merge to files whose names end in settings.json, searched by
                    // the same filter used when the placeholders were substituted.
                    UpdateFileConfigJsonES(strTargetEmpathmtDir, strBackupEmpathmtDir, "*settings.json"); //empathmt imported settings!

                    UpdateFileConfigJsonES(strTargetMexnDir, strBackupMexnDir, "*settings.json"); //mexn imported settings!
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
        /// Substitutes installation values into every file matching *settings.json under the
        /// folder, including subfolders. Each file has its own try block, so one failing file is
        /// logged and the loop moves on to the rest. An empty or missing folder only produces a
        /// warning.
        /// </summary>
        private void OmniaElectronicSigns_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] strFilesPath = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

                foreach (var path in strFilesPath)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", path));

                        // The database server name is replaced before the IP and instance tokens,
                        // so those later replacements work on text that already has the server
                        // name in place.
                        ReplaceInFile(path, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // With no named SQL instance, the combined token IP\\INSTANCE (two literal
                        // backslashes, the escaped form inside JSON text) collapses to the
                        // configured IP alone; with an instance, the IP and instance tokens are
                        // replaced separately, leaving the escaped separator between them.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            ReplaceInFile(path, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(path, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(path, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        ReplaceInFile(path, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(path, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        ReplaceInFile(path, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(path, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(path, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        ReplaceInFile(path, DEFAULT_APP_SERVER_IP, OSP.AppServerIP);
                        ReplaceInFile(path, DEFAULT_WEB_SERVER_IP, OSP.WebServerIP);
                        // An unset web port is resolved before substitution, so the port
                        // placeholder is never replaced with an empty value: SetWebPort is tried
                        // first and, if it reports failure, the port falls back to "80".
                        if (OSP.WebServerPort == null || OSP.WebServerPort == string.Empty)
                        {
                            Log(string.Format("#WARNING: {0} - Web port not configured", path));
                            if (!OSP.SetWebPort()) OSP.WebServerPort = "80";
                        }
                        ReplaceInFile(path, DEFAULT_WEB_SERVER_PORT, OSP.WebServerPort);

                        Log(string.Format("End of the {0} file setting", path));
                    }
                    catch (Exception ex)
                    {
                        string strError = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", path, ex.ToString());
                        Log(strError);
                    }

                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Builds the three core microservice folder paths under TargetDir and applies the JSON
        /// placeholder substitution to each in turn.
        /// </summary>
        private void OmniaElectronicSigns_SetFileConfig()
        {
            string TargetMsDir = OSP.TargetDir + @"Microservices";
            string TargetCoreDir = TargetMsDir + @"\Core";

            string TargetEmpathmmDir = TargetCoreDir + @"\EmpathMessageManager";
            string TargetEmpathmtDir = TargetCoreDir + @"\EmpathMessageTasks";

            string TargetMexnDir = TargetCoreDir + @"\MessageExpirationNotificator";

            OmniaElectronicSigns_SetFileJsonConfig(TargetEmpathmmDir);
            OmniaElectronicSigns_SetFileJsonConfig(TargetEmpathmtDir);

            OmniaElectronicSigns_SetFileJsonConfig(TargetMexnDir);
        }

        /// <summary>
        /// Order matters: placeholders are substituted first, services are registered next, and the
        /// merge from the backup runs last, so restored settings are applied on top of the freshly
        /// substituted files.
        /// </summary>
        public void OmniaElectronicSigns_CommitActions()
        {
            OmniaElectronicSigns_SetFileConfig();

            OmniaElectronicSigns_RegisterWinServices();

            OmniaElectronicSigns_UpdateActions();
        }

        /// <summary>
        /// Removes the three core microservice folders recursively; TargetMsDir is built but the
        /// deletes go through WorkingDirsRoot, which holds the same path.
        /// </summary>
        public void OmniaElectronicSigns_DeleteWorkingDirectories()
        {
            string TargetMsDir = OSP.TargetDir + @"\Microservices";

            string WorkingDirsRoot = OSP.TargetDir + @"\Microservices";
            //Microservices/Core/EmpathMessageManager
            string WorkingDirPath1 = WorkingDirsRoot + @"\Core\EmpathMessageManager";
            //Microservices/Core/EmpathMessageTasks
            string WorkingDirPath2 = WorkingDirsRoot + @"\Core\EmpathMessageTasks";
            //Microservices/Core/MessageExpirationNotificator
            string WorkingDirPath3 = WorkingDirsRoot + @"\Core\MessageExpirationNotificator";

            DeletePathRecursively(WorkingDirPath1, true);
            DeletePathRecursively(WorkingDirPath2, true);
            DeletePathRecursively(WorkingDirPath3, true);
        }

        /// <summary>
        /// The backup runs first because the later steps unregister the services and delete the
        /// very folders the backup copies from.
        /// </summary>
        public void OmniaElectronicSigns_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia ElectronicSigns Uninstall actions START");

            OmniaElectronicSigns_BackupBeforeUninstall();
            OmniaElectronicSigns_UnregisterWinServices();
            OmniaElectronicSigns_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia ElectronicSigns Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region OmniaGENETECAdapter Actions

        /// <summary>
        /// Extracts the adapter and video-manager archives for both SDK versions in place and
        /// reports whether every extraction succeeded. The services are unregistered before
        /// anything is unpacked. With bShowMessageAndThrowException set, a failure shows a message
        /// box and aborts through InstallException; otherwise the caller just gets false.
        /// </summary>
        public bool OmniaGENETECAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRetCode = true;

            OmniaGENETECAdapter_UnregisterWinServices();

            try
            {
                string strTargetDir = OSP.TargetDir + @"\Microservices";

                string strTargetAdaptersDir = OSP.TargetDir + @"\Microservices";
                string strSourceGAZipFileName = strTargetAdaptersDir + @"\Adapters\GenetecAdapter-sdk-5.8.zip";
                string strInstallerGAZipFileName = strTargetAdaptersDir + @"\Adapters\GenetecAdapter-sdk-5.10.zip";

                string strSourceGVZipFileName = strTargetAdaptersDir + @"\Adapters\GenetecVideoManager-sdk-5.8.zip";
                string strInstallerGVZipFileName = strTargetAdaptersDir + @"\Adapters\GenetecVideoManager-sdk-5.10.zip";

                List<string> lstZippedFilesPath = new List<string>();
                // Archives are tried in this order: adapter 5.10, adapter 5.8, video manager 5.10,
                // video manager 5.8. An archive that is absent is skipped silently and does not
                // count as a failure.
                lstZippedFilesPath.Add(strInstallerGAZipFileName);
                lstZippedFilesPath.Add(strSourceGAZipFileName);
                lstZippedFilesPath.Add(strInstallerGVZipFileName);
                lstZippedFilesPath.Add(strSourceGVZipFileName);

                foreach (var strZipFileName in lstZippedFilesPath)
                {
                    if (File.Exists(strZipFileName))
                    {
                        // Each archive is unpacked into the folder that contains it. A failed
                        // extraction clears the result but the loop still tries the remaining
                        // archives.
                        if (!UnZipFiles(strZipFileName, Path.GetDirectoryName(strZipFileName), null, false))
                        {
                            bRetCode = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRetCode = false;
                string strError = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strError);
            }

            // The result is true only if no extraction failed and no exception occurred; only then
            // does the method return without the message and exception.
            if (bShowMessageAndThrowException && !bRetCode)
            {
                string strError = string.Format("Unzip microservices failed!",OSP.AppServerName,OSP.AppServerIP);
                MessageBox.Show(strError, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strError);
            }

            return bRetCode;
        }

        /// <summary>
        /// Copies the four adapter folders into a backup folder chosen from the installation type
        /// and returns that folder. It also records the operation start time and the backup folder
        /// in OSP, and writes the backup folder to the registry so a later
        /// OmniaGENETECAdapter_UpdateActions run can find it through GetBackupDirFromRegistry.
        /// </summary>
        public string OmniaGENETECAdapter_BackupResources(InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);

            // The timestamp is formatted day first with a 24-hour clock; only the backup folder is
            // written to the registry here, while the update date stays in OSP until
            // SetLastProductUpdateInRegistry is called.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");
            //Microservices/Adapters
            string strTargetMsAdapterDir = OSP.TargetDir + @"Microservices\Adapters";
            string strTargetMsAdapterBackupDir = strBackupDir + @"\Microservices\Adapters";

            string strTargetMsAdapterDir1 = strTargetMsAdapterDir + @"\GenetecAdapter-sdk-5.10";
            string strTargetMsAdapterDir2 = strTargetMsAdapterDir + @"\GenetecVideoManager-sdk-5.10";

            string strTargetMsAdapterDir3 = strTargetMsAdapterDir + @"\GenetecAdapter-sdk-5.8";
            string strTargetMsAdapterDir4 = strTargetMsAdapterDir + @"\GenetecVideoManager-sdk-5.8";

            string strTargetMsAdapterBackupDir1 = strTargetMsAdapterBackupDir + @"\GenetecAdapter-sdk-5.10";
            string strTargetMsAdapterBackupDir2 = strTargetMsAdapterBackupDir + @"\GenetecVideoManager-sdk-5.10";

            string strTargetMsAdapterBackupDir3 = strTargetMsAdapterBackupDir + @"\GenetecAdapter-sdk-5.8";
            string strTargetMsAdapterBackupDir4 = strTargetMsAdapterBackupDir + @"\GenetecVideoManager-sdk-5.8";

            // Each version folder is mirrored to the same relative path under the backup, which is
            // the layout OmniaGENETECAdapter_UpdateActions expects when it pairs target and backup
            // folders.
            CopyDirectory(strTargetMsAdapterDir1, strTargetMsAdapterBackupDir1);
            CopyDirectory(strTargetMsAdapterDir3, strTargetMsAdapterBackupDir3);

            CopyDirectory(strTargetMsAdapterDir2, strTargetMsAdapterBackupDir2);
            CopyDirectory(strTargetMsAdapterDir4, strTargetMsAdapterBackupDir4);

            return strBackupDir;
        }


        /// <summary>
        /// Backs up the adapter folders before an uninstall unless the installation type is judged
        /// a new installation, and then moves the setup log files into the backup folder that was
        /// just created.
        /// </summary>
        public void OmniaGENETECAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            SetupTools.InstallationType iInstallationType = SetupTools.InstallationType.NEW_INSTALLATION;

            // bNewInstall is false when passed in, so the installation type depends on whatever
            // GetInstallationType detects rather than on a caller's request.
            iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                string strESBackupDir = OmniaGENETECAdapter_BackupResources(iInstallationType);
                Log("************* End Backup **************");

                // bNewInstall is a local set to false and never reassigned, so this branch runs
                // every time a backup was taken.
                if (bNewInstall == false)
                {
                    //Move product config log file
                    string InstallFolder = OSP.TargetDir + @"Installer\OmniaSetupGENETECAdapterCustomActions";
                    // The pattern matches any file whose name ends with an underscore followed by
                    // the product log file name held in MS_GENETEC_ADAPTER_SETUP_PRODUCT_LOG.
                    string LogFileSearchPattern = string.Format("*_{0}", MS_GENETEC_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(InstallFolder, strESBackupDir, LogFileSearchPattern, true);

                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }

        }

        /// <summary>
        /// Writes the operation start time to the registry as the last product update, but only
        /// when the installation type is not a new installation.
        /// </summary>
        public void OmniaGENETECAdapter_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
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
        /// Both SDK versions register their services under the same two names, so these two calls
        /// remove whichever version is currently installed.
        /// </summary>
        private void OmniaGENETECAdapter_UnregisterWinServices()
        {
            Log(string.Format("GENETECAdapter Services uninstall"));
            string TargetInstallDir = OSP.TargetDir + @"Installer";

            UnregisterService("GenetecAdapter", TargetInstallDir);
            UnregisterService("GenetecVideoManager", TargetInstallDir);
        }

        /// <summary>
        /// Registers the adapter and video-manager executables as Windows services, choosing the
        /// SDK folder from the GSC_SDK environment variable. Each service is registered only if its
        /// executable exists in the chosen folder, and default recovery options are applied right
        /// after each registration.
        /// </summary>
        private void OmniaGENETECAdapter_RegisterWinServices()
        {
            Log(string.Format("GENETECAdapter Services Install"));
            string TargetInstallDir = OSP.TargetDir + @"Installer";

            string Targetdir = OSP.TargetDir;
            string TargetAdaptersDir = Targetdir + @"Microservices";

            //Microservices/Adapters
            string TargetMSAGDir = TargetAdaptersDir + @"\Adapters";

            //CHECK ENV VARIABLE
            string envGenetecSDK = Environment.GetEnvironmentVariable("GSC_SDK");
            // This check only decides which message is logged; a whitespace-only value logs the
            // warning here but is still passed to the version test below.
            if (!string.IsNullOrEmpty(envGenetecSDK) && envGenetecSDK.Trim() != string.Empty)
            {
                string genetecDirLog = string.Format("Genetec SDK FOUND: {0}", envGenetecSDK);
                Log(genetecDirLog);
            }
            else
            {
                string sGenetecEnvVarMessage = "#WARNING: Genetec SDK NOT FOUND";
                Log(sGenetecEnvVarMessage);
            }

            // Any value containing "5.10" selects the 5.10 folders; every other case, including an
            // unset variable or one mentioning 5.8, falls through to the 5.8 folders.
            if (!string.IsNullOrEmpty(envGenetecSDK) && envGenetecSDK.Contains("5.10"))
            {
                string tempLog = string.Format("Registering GENETEC for SDK 5.10");
                Log(tempLog);
                string TargetGenetecAdapterDir = TargetMSAGDir + @"\GenetecAdapter-sdk-5.10\GenetecAdapter.exe";
                if (File.Exists(TargetGenetecAdapterDir))
                {
                    RegisterService("GenetecAdapter", "Omnia GenetecAdapter - GenetecAdapter", "Omnia Microservice GenetecAdapter Service", TargetGenetecAdapterDir);
                    RegisterService_SetRecoveryOptionsDefault("GenetecAdapter");
                }

                string TargetGenetecVideoManagerDir = TargetMSAGDir + @"\GenetecVideoManager-sdk-5.10\GenetecVideoManager.exe";
                if (File.Exists(TargetGenetecVideoManagerDir))
                {
                    RegisterService("GenetecVideoManager", "Omnia GenetecAdapter - GenetecVideoManager", "Omnia Microservice GenetecVideoManager Service", TargetGenetecVideoManagerDir);
                    RegisterService_SetRecoveryOptionsDefault("GenetecVideoManager");
                }
            }
            else
            {
                //Genetec SDK 5.8
                string tempLog = string.Format("Registering GENETEC for SDK 5.8");
                Log(tempLog);
                string TargetGenetecAdapterDir = TargetMSAGDir + @"\GenetecAdapter-sdk-5.8\GenetecAdapter.exe";
                if (File.Exists(TargetGenetecAdapterDir))
                {
                    // The service names match the 5.10 branch, so unregistering works the same for
                    // either version; only the display names differ between the branches.
                    RegisterService("GenetecAdapter", "Omnia GENETEC Adapter - GenetecAdapter", "Omnia Microservice GenetecAdapter Service", TargetGenetecAdapterDir);
                    RegisterService_SetRecoveryOptionsDefault("GenetecAdapter");
                }

                string TargetGenetecVideoManagerDir = TargetMSAGDir + @"\GenetecVideoManager-sdk-5.8\GenetecVideoManager.exe";
                if (File.Exists(TargetGenetecVideoManagerDir))
                {
                    RegisterService("GenetecVideoManager", "Omnia GENETEC Adapter - GenetecVideoManager", "Omnia Microservice GenetecVideoManager Service", TargetGenetecVideoManagerDir);
                    RegisterService_SetRecoveryOptionsDefault("GenetecVideoManager");
                }
            }

        }

        /// <summary>
        /// Merges JSON settings from a backup folder into the matching installed folder. Both
        /// folders must exist; if either is missing, the method logs which one and does nothing.
        /// The parser compares the two trees using strFilter, the summary is logged, and then the
        /// backup data is copied onto the target. Exceptions are logged with their message only.
        /// </summary>
        public void UpdateFileJsonGA(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        // create config parser
                        FileConfigJsonDataParser ciParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults ciCompResults = ciParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(ciCompResults.GetStringInfo());

                        // Used to track the status of file comparing process
                        ciCompResults.NotifyLogEvent += HandleNotify_JsonLogEvent;

                        if (ciCompResults != null)
                        {
                            ciCompResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string temp = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(temp);
                }
            }
            else
            {
                string temp = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(temp);
            }
        }


        /// <summary>
        /// Same flow as UpdateFileJsonGA but uses the .config parser, which takes no file filter,
        /// so the comparison covers whatever files that parser selects in the two folders.
        /// </summary>
        public void UpdateFileConfigGA(string strIniTargetDirectory, string strIniBackupDirectory)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        // create config parser
                        FileConfigDataParser ciParser = new FileConfigDataParser();
                        FileConfigDataCompareResults ciCompResults = ciParser.Compare(strIniTargetDirectory, strIniBackupDirectory);
                        Log(ciCompResults.GetStringInfo());

                        // Used to track the status of file comparing process
                        ciCompResults.NotifyLogEvent += HandleNotifyConfigLogEvent;

                        if (ciCompResults != null)
                        {
                            ciCompResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .config files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string temp = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(temp);
                }
            }
            else
            {
                string temp = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(temp);
            }
        }

        /// <summary>
        /// Restores the adapter settings from the previous installation's backup, gated the same
        /// way as the electronic-signs update. Adapter folders are merged as JSON settings and
        /// video-manager folders as .config files. Both SDK versions are attempted; a version whose
        /// folder is absent only logs a not-found message.
        /// </summary>
        public void OmniaGENETECAdapter_UpdateActions()
        {
            Log("Update actions");
            bool bGetBackup = OSP.GetBackupDirFromRegistry();
            if (bGetBackup == true)
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {

                //Check new adapters installed packages
                string strBackupMSADir = OSP.BackupDir + @"\Microservices\Adapters";
                string strTargetMSADir = OSP.TargetDir + @"Microservices\Adapters";

                string GA_tmpFolderName_ImportedSettings_10 = strTargetMSADir + @"\GenetecAdapter-sdk-5.10";
                string GVM_tmpFolderName_ImportedSettings_10 = strTargetMSADir + @"\GenetecVideoManager-sdk-5.10";

                string GA_tmpFolderName_ImportedSettings_8 = strTargetMSADir + @"\GenetecAdapter-sdk-5.8";
                string GVM_tmpFolderName_ImportedSettings_8 = strTargetMSADir + @"\GenetecVideoManager-sdk-5.8";

                string GA_tmpFolderName_BackedUp_Settings_10 = strBackupMSADir + @"\GenetecAdapter-sdk-5.10";
                string GVM_tmpFolderName_BackedUp_Settings_10 = strBackupMSADir + @"\GenetecVideoManager-sdk-5.10";

                string GA_tmpFolderName_BackedUp_Settings_8 = strBackupMSADir + @"\GenetecAdapter-sdk-5.8";
                string GVM_tmpFolderName_BackedUp_Settings_8 = strBackupMSADir + @"\GenetecVideoManager-sdk-5.8";

                // The target folders come first and the backup folders second, matching the
                // parameter order of UpdateFileJsonGA and UpdateFileConfigGA.
                UpdateFileJsonGA(GA_tmpFolderName_ImportedSettings_10, GA_tmpFolderName_BackedUp_Settings_10,
                    "*settings.json");
                UpdateFileJsonGA(GA_tmpFolderName_ImportedSettings_8, GA_tmpFolderName_BackedUp_Settings_8,
                    "*settings.json");


                UpdateFileConfigGA(GVM_tmpFolderName_ImportedSettings_10, GVM_tmpFolderName_BackedUp_Settings_10);
                UpdateFileConfigGA(GVM_tmpFolderName_ImportedSettings_8, GVM_tmpFolderName_BackedUp_Settings_8);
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


        /// <summary>
        /// Applies the adapter placeholder substitutions to one file: the database server, IP and
        /// instance (with the same combined-token rule as the electronic-signs files), then the
        /// database name, Redis IP, broker type and IP, the adapter server IP and the REST
        /// interface IP. Any exception is logged with the file path and does not propagate.
        /// </summary>
        private void OmniaGENETECAdapter_ReplaceInFile(string strFilePath)
        {
            try
            {
                Log(string.Format("Set {0} file", strFilePath));
                ReplaceInFile(strFilePath, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                {
                    // Without a named instance, the escaped IP\\INSTANCE token becomes just the
                    // configured IP; with one, the IP and instance tokens are replaced separately.
                    ReplaceInFile(strFilePath, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                }
                else
                {
                    ReplaceInFile(strFilePath, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                    ReplaceInFile(strFilePath, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                }

                ReplaceInFile(strFilePath, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                ReplaceInFile(strFilePath, DEFAULT_REDIS_IP, OSP.RedisIP);
                ReplaceInFile(strFilePath, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                ReplaceInFile(strFilePath, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                ReplaceInFile(strFilePath, DEFAULT_GENETEC_SERVER_IP, OSP.GenetecServerIP);
                ReplaceInFile(strFilePath, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                Log(string.Format("End of the {0} file setting", strFilePath));
            }
            catch (Exception ex)
            {
                string strError = string.Format("###ERROR: setting configuration files - Path: {0} Error Details: {1}", strFilePath, ex.ToString());
                Log(strError);
            }
        }

        /// <summary>
        /// Runs OmniaGENETECAdapter_ReplaceInFile on each *settings.json found under the folder and
        /// its subfolders. Each file handles its own errors, so one failure does not stop the rest.
        /// </summary>
        private void OmniaGENETECAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] strFilesPath = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

                foreach (var path in strFilesPath)
                {
                    OmniaGENETECAdapter_ReplaceInFile(path);
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// strTargetDir holds the path of a single exe.config file here, which is why File.Exists
        /// is the guard. A missing file only logs a warning, and any exception while replacing is
        /// caught and logged.
        /// </summary>
        private void OmniaGENETECAdapter_SetFileExeConfig(string strTargetDir)
        {
            try
            {
                if (strTargetDir != string.Empty && File.Exists(strTargetDir))
                {
                    ReplaceInFile(strTargetDir, DEFAULT_GENETEC_SERVER_IP, OSP.GenetecServerIP);

                    ReplaceInFile(strTargetDir, DEFAULT_APP_SERVER_IP, OSP.AppServerIP);

                    // The literal folder text C:\Omnia\ in the file is replaced with the root of
                    // StorageDir; for example, a StorageDir of D:\Video\MediaDownload has the root
                    // D:\, so every C:\Omnia\ becomes D:\. When StorageDir already contains
                    // C:\Omnia\, the replacement is skipped.
                    if (OSP.StorageDir.Contains(@"C:\Omnia\"))
                    {
                        Log(string.Format("Replacing OLD 'C:\\Omnia\\' not necessary - same new value"));
                    }
                    else
                    {
                        ReplaceInFile(strTargetDir, @"C:\Omnia\", Directory.GetDirectoryRoot(OSP.StorageDir));
                    }

                    ReplaceInFile(strTargetDir, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                    // The instance token is replaced with SqlServerInstanceName even when that is
                    // empty; the empty case only produces the warning logged below.
                    ReplaceInFile(strTargetDir, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                    ReplaceInFile(strTargetDir, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);

                    if (OSP.SqlServerInstanceName == string.Empty)
                    {
                        Log(string.Format("#WARNING: {0} - SqlServerInstanceName not defined - Sql Server default instance is used", strTargetDir));
                    }
                }
                else
                {
                    Log(string.Format("###WARNING: {0} file not present", strTargetDir));
                }
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: setting {0} file - Error Details: {1}", strTargetDir, ex.ToString()));
            }
        }

        /// <summary>
        /// Applies JSON placeholder substitution to both adapter version folders, then config-file
        /// substitution to the video-manager exe.config in both version folders; a version that is
        /// not installed only produces warnings.
        /// </summary>
        private void OmniaGENETECAdapter_SetFileConfig()
        {
            string Targetdir = OSP.TargetDir;
            string TargetAdaptersDir = Targetdir + @"Microservices";

            //Microservices/Adapters/GenetecAdapter
            string TargetMSAGDir = TargetAdaptersDir + @"\Adapters";
            string TargetMSAGDir2 = TargetMSAGDir + @"\GenetecAdapter-sdk-5.8";
            string TargetMSAGDir3 = TargetMSAGDir + @"\GenetecAdapter-sdk-5.10";

            OmniaGENETECAdapter_SetFileJsonConfig(TargetMSAGDir3);
            OmniaGENETECAdapter_SetFileJsonConfig(TargetMSAGDir2);

            //Microservices/Adapters/GenetecVideoManager
            string TargetMSAGVDir = TargetAdaptersDir + @"\Adapters";

            string TargetMSAGVDir3 = TargetMSAGVDir + @"\GenetecVideoManager-sdk-5.10";
            string TargetMSAGVDir2 = TargetMSAGVDir + @"\GenetecVideoManager-sdk-5.8";

            string pathExeConfig1 = TargetMSAGVDir3 + @"\GenetecVideoManager.exe.config";
            string pathExeConfig2 = TargetMSAGVDir2 + @"\GenetecVideoManager.exe.config";

            // These calls read OSP.StorageDir, so they depend on
            // OmniaGENETECAdapter_ManageMediaDownload having already fixed the final storage
            // folder during commit.
            OmniaGENETECAdapter_SetFileExeConfig(pathExeConfig1);
            OmniaGENETECAdapter_SetFileExeConfig(pathExeConfig2);

        }

        /// <summary>
        /// Settles the final MediaDownload storage folder, persists it, copies the shipped content
        /// there and re-creates the WSM application for it. It has three stages. First it checks
        /// the proposed destination. Next it may prompt the user for another folder. Finally it
        /// normalises the path. Any failure along the way falls back to TargetDir\MediaDownload.
        /// </summary>
        public void OmniaGENETECAdapter_ConfigureMediaDownload(string strMediaDownloadOrig, string strMediaDownloadDest)
        {
            bool bMediaDownloadDestValid = true;

            Log("Update operations on Storage Video Download");
            try
            {
                // The destination counts as valid only if it is non-empty, exists and contains
                // "MediaDownload"; reading its access control list is part of the check, so an
                // exception there also marks it invalid.
                if (!(string.IsNullOrEmpty(strMediaDownloadDest)) && Directory.Exists(strMediaDownloadDest) && strMediaDownloadDest.Contains("MediaDownload"))
                {
                    DirectoryInfo infoMediaDownloadFolder = new DirectoryInfo(strMediaDownloadDest);
                    DirectorySecurity dSecurityMediaDownloadFolder = null;

                    dSecurityMediaDownloadFolder = infoMediaDownloadFolder.GetAccessControl();
                }
                else
                {
                    bMediaDownloadDestValid = false;
                }
            }
            catch (Exception ex)
            {
                bMediaDownloadDestValid = false;
                Log(string.Format("###ERROR: Genetec MediaDownload Update Operations. Error: {0} \n ", ex.Message));
            }

            try
            {
                // The && clause means the prompt appears only when the destination lacks
                // "MediaDownload". For example, "D:\Video" triggers the prompt, while
                // "C:\Data\MediaDownload" is kept as given. A null destination makes Contains
                // throw, so the catch below substitutes TargetDir\MediaDownload.
                if ((!bMediaDownloadDestValid || string.IsNullOrEmpty(strMediaDownloadDest) ||
                    Directory.GetDirectoryRoot(strMediaDownloadDest).Contains("C:")) && !strMediaDownloadDest.Contains("MediaDownload"))
                {
                    DialogResult dr = DialogResult.Cancel;
                    using (var form = new Form { TopMost = true })
                    {
                        // The owner form is created with TopMost set, and ServiceNotification is
                        // passed so the warning can show from the installer process.
                        dr = MessageBox.Show("It is strongly recommend to change the videostorage directory", "Warning Videostorage Directory", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                    }

                    if (dr == DialogResult.OK)
                    {
                        using (FolderBrowserDialog OMN_VideoMM_BrowseDlg = new FolderBrowserDialog())
                        {
                            OMN_VideoMM_BrowseDlg.Description = "Browse on videoStorage folder";
                            OMN_VideoMM_BrowseDlg.RootFolder = Environment.SpecialFolder.MyComputer;
                            OMN_VideoMM_BrowseDlg.SelectedPath = strMediaDownloadDest;

                            DialogResult result = OMN_VideoMM_BrowseDlg.ShowDialog(new Form { TopMost = true });

                            // A selected path without "MediaDownload" gets that folder appended,
                            // with the trailing separator handled: "E:\" becomes
                            // "E:\MediaDownload" and "E:\Video" becomes "E:\Video\MediaDownload".
                            if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(OMN_VideoMM_BrowseDlg.SelectedPath) && !OMN_VideoMM_BrowseDlg.SelectedPath.Contains("MediaDownload"))
                            {
                                if (OMN_VideoMM_BrowseDlg.SelectedPath.Length > 1 && OMN_VideoMM_BrowseDlg.SelectedPath[OMN_VideoMM_BrowseDlg.SelectedPath.Length - 1] == '\\')
                                {
                                    strMediaDownloadDest = OMN_VideoMM_BrowseDlg.SelectedPath.TrimEnd() + @"MediaDownload";
                                }
                                else
                                {
                                    strMediaDownloadDest = OMN_VideoMM_BrowseDlg.SelectedPath.TrimEnd() + @"\MediaDownload";
                                }
                            }
                            else if (!OMN_VideoMM_BrowseDlg.SelectedPath.Contains("MediaDownload"))
                            {
                                strMediaDownloadDest = OSP.TargetDir + @"\MediaDownload";
                                Log(string.Format("###Warning: Genetec MediaDownload Storage not properly configured - Will use [TARGETDIR] {1}", strMediaDownloadDest, OSP.TargetDir));
                            }
                            else
                            {
                                // A selection that already contains "MediaDownload" is used
                                // exactly as chosen.
                                strMediaDownloadDest = OMN_VideoMM_BrowseDlg.SelectedPath;
                            }
                        }

                    }
                    else
                    {
                        // Declining the warning also falls back to TargetDir\MediaDownload rather
                        // than keeping the original destination.
                        strMediaDownloadDest = OSP.TargetDir + @"\MediaDownload";
                        Log(string.Format("###Warning: Genetec MediaDownload Storage not properly configured - Will use [TARGETDIR] {1}", strMediaDownloadDest, OSP.TargetDir));
                    }
                }
                else
                {
                    // other wise we continue with the provided directory, which is correct
                }
            }
            catch (Exception ex)
            {
                strMediaDownloadDest = OSP.TargetDir + @"\MediaDownload";
                Log(string.Format("###Error: Genetec MediaDownload Storage not properly configured. Error: {0} \n Will use [TARGETDIR] {1}", ex.Message, strMediaDownloadDest));
            }

            try
            {
                // For drive paths, the root such as "D:\" never contains "MediaDownload", so
                // normalisation normally runs. GetFullPath turns the path into an absolute one,
                // and doubled backslashes, such as those produced by TargetDir + @"\MediaDownload"
                // when TargetDir ends in a separator, are collapsed to one.
                if (!Directory.GetDirectoryRoot(strMediaDownloadDest).Contains("MediaDownload"))
                {
                    strMediaDownloadDest = Path.GetFullPath(strMediaDownloadDest).Replace(@"\\", @"\");
                }
                
                String strLog = "VideoStorage directory set to: " + strMediaDownloadDest;
                Log(strLog);
            }
            catch (Exception ex)
            {
                strMediaDownloadDest = OSP.TargetDir + @"\MediaDownload";
                Log(string.Format("###Error: Genetec MediaDownload Storage not properly configured. Path error: {0} \n Will use [TARGETDIR] {1}", ex.Message, strMediaDownloadDest));
            }

            // StorageDir is updated before the old application is removed, so
            // OmniaUnregisterAppPoolMediaDownload is called with the new folder, not the previous
            // one.
            OSP.StorageDir = strMediaDownloadDest;
            OSP.SetStorageDirInRegistry(OSP.StorageDir);

            // The shipped MediaDownload content is copied from the installed video-manager folder
            // to the chosen storage folder before the application is pointed at it.
            CopyDirectory(strMediaDownloadOrig, strMediaDownloadDest);
            OmniaUnregisterAppPoolMediaDownload();

            // The pool "AP - OmniaGenetec" is created with the arguments "v4.0" and "Integrated",
            // and the "MediaDownload" application is added at the final storage folder under that
            // pool.
            WSM.CreateApplicationPool("AP - OmniaGenetec", "v4.0", "Integrated");
            WSM.AddApplication("MediaDownload", strMediaDownloadDest, "AP - OmniaGenetec");
        }

        /// <summary>
        /// Picks the video-manager MediaDownload source folder using the same GSC_SDK rule as
        /// service registration, where "5.10" selects 5.10 and anything else selects 5.8. It then
        /// hands the source and the current OSP.StorageDir to
        /// OmniaGENETECAdapter_ConfigureMediaDownload. If the source folder is missing, it logs an
        /// error and leaves storage and the WSM setup untouched.
        /// </summary>
        public void OmniaGENETECAdapter_ManageMediaDownload()
        {
            //Editing configurartion
            string TargetAdaptersDir = OSP.TargetDir + @"Microservices";

            //Microservices/Adapters/GenetecVideoManager
            string TargetMSAGDir = TargetAdaptersDir + @"\Adapters";

            //Check SDK Genetec 
            string EnvGenetecSdk = Environment.GetEnvironmentVariable("GSC_SDK");
            if (string.IsNullOrEmpty(EnvGenetecSdk))
            {
                //Missing Genetec SDK dependencies
                string sGenetecEnvVarMessage = "#WARNING: Genetec SDK NOT FOUND";
                Log(sGenetecEnvVarMessage);
            }

            // A missing variable was already logged as a warning above and still leads to the 5.8
            // branch here.
            if (!string.IsNullOrEmpty(EnvGenetecSdk) && EnvGenetecSdk.Contains("5.10"))
            {
                string tempLog = string.Format("Registering MediaDownload for SDK 5.10");
                Log(tempLog);
                //Microservices/Adapters/GenetecVideoManager-sdk-5.10     
                string TargetMSAGVDir = TargetMSAGDir + @"\GenetecVideoManager-sdk-5.10";

                //Editing configurartion
                string strMediaDownload3 = TargetMSAGVDir + @"\MediaDownload";

                if (Directory.Exists(strMediaDownload3))
                {
                    Log(string.Format("Manage MediaDownload from {0} to {1}",strMediaDownload3, OSP.StorageDir));
                    OmniaGENETECAdapter_ConfigureMediaDownload(strMediaDownload3, OSP.StorageDir);
                }
                else
                {
                    Log(string.Format("###ERROR: Genetec MediaDownload Storage directory not found - Path: {0}", strMediaDownload3));
                }
            }
            else
            {
                string tempLog = string.Format("Registering MediaDownload for Genetec 5.8");
                Log(tempLog);
                //Microservices/Adapters/GenetecVideoManager-sdk-5.8
                string TargetMSAGVDir = TargetMSAGDir + @"\GenetecVideoManager-sdk-5.8";

                //Editing configurartion
                string strMediaDownload2 = TargetMSAGVDir + @"\MediaDownload";

                if (Directory.Exists(strMediaDownload2))
                {
                    Log(string.Format("Manage MediaDownload from {0} to {1}", strMediaDownload2, OSP.StorageDir));
                    OmniaGENETECAdapter_ConfigureMediaDownload(strMediaDownload2, OSP.StorageDir);
                }
                else
                {
                    Log(string.Format("###ERROR: Genetec MediaDownload Storage directory not found - Path: {0}", strMediaDownload2));
                }
            }
        }

        /// <summary>
        /// Removes the "MediaDownload" application and its pool, using the same names that
        /// OmniaGENETECAdapter_ConfigureMediaDownload creates. It runs just before that method
        /// creates them again.
        /// </summary>
        private void OmniaUnregisterAppPoolMediaDownload()
        {
            WSM.RemoveApplication("MediaDownload", OSP.StorageDir, "AP - OmniaGenetec");
            WSM.RemoveApplicationPool("AP - OmniaGenetec");
        }

        /// <summary>
        /// OmniaGENETECAdapter_ManageMediaDownload runs first because it fixes OSP.StorageDir,
        /// which the exe.config substitution then reads. Placeholder substitution precedes service
        /// registration, and the merge from the backup runs last, so restored settings are applied
        /// to files that have already been substituted.
        /// </summary>
        public void OmniaGENETECAdapter_CommitActions()
        {
            OmniaGENETECAdapter_ManageMediaDownload();

            OmniaGENETECAdapter_SetFileConfig();

            OmniaGENETECAdapter_RegisterWinServices();

            OmniaGENETECAdapter_UpdateActions();
        }

        /// <summary>
        /// Deletes the adapter and video-manager folders for both SDK versions recursively;
        /// TargetMsDir holds the same path as WorkingDirsRoot, and only WorkingDirsRoot is used.
        /// </summary>
        public void OmniaGENETECAdapter_DeleteWorkingDirectories()
        {
            string TargetMsDir = OSP.TargetDir + @"\Microservices";

            string WorkingDirsRoot = OSP.TargetDir + @"\Microservices";

            //Microservices/Adapters/GenetecAdapter-sdk-5.10
            string WorkingDirPath1 = WorkingDirsRoot + @"\Adapters\GenetecAdapter-sdk-5.10";
            //Microservices/Adapters/GenetecVideoManager-sdk-5.10
            string WorkingDirPath2 = WorkingDirsRoot + @"\Adapters\GenetecVideoManager-sdk-5.10";

            //Microservices/Adapters/GenetecAdapter-sdk-5.8
            string WorkingDirPath3 = WorkingDirsRoot + @"\Adapters\GenetecAdapter-sdk-5.8";
            //Microservices/Adapters/GenetecVideoManager-sdk-5.8
            string WorkingDirPath4 = WorkingDirsRoot + @"\Adapters\GenetecVideoManager-sdk-5.8";

            DeletePathRecursively(WorkingDirPath1, true);
            DeletePathRecursively(WorkingDirPath3, true);

            DeletePathRecursively(WorkingDirPath2, true);
            DeletePathRecursively(WorkingDirPath4, true);
        }

        /// <summary>
        /// Removes the application "Omnia" at the current storage folder, registered under the pool
        /// "AP - Omnia Genetec MediaDownload", and then removes the pool named "AP - Omnia
        /// Genetec".
        /// </summary>
        public void OmniaGENETECAdapter_RemAppPool()
        {
            WSM.RemoveApplication("Omnia", OSP.StorageDir, "AP - Omnia Genetec MediaDownload");
            WSM.RemoveApplicationPool("AP - Omnia Genetec");
        }


    }
}
