/*
 * Installer custom actions for three adapter microservices that live under Microservices\Adapters
 * in the target directory: FluxAdapter, AdamAdapter and CitilogAdapter. Each adapter's commit
 * sequence writes the configured host values from OSP into its *settings.json files, registers its
 * Windows service, and then compares the new settings with those in a previous backup and applies
 * the result. Each uninstall sequence backs up the adapter folder, unregisters the service and
 * deletes the folder. State is shared through OSP (target and backup directories, server
 * addresses) and _dtStartOperation. The backup directory is written to the registry during backup
 * and read back during update actions, so a backup taken by one run feeds the settings merge of a
 * later run.
 */
using System;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Data.SqlClient;


using Microsoft.Win32;

using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;



namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    /// <summary>
    /// OMNIA Platform Setup Tools implementation class.
    /// This class provide tools to install/update/backup/restore OMNIA Platform Services/Components.
    /// </summary>
    /// 
    public partial class OmniaSetupTools : SetupTools
    {

        /// <summary>
        /// Update Flux config files from backup ones
        /// </summary>
        #region Flux Adapter configuration files management

        public void UpdateFileConfigJsonFluxAdapter(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // The parser is created fresh on each call, and its compare result is the only object
            // used afterwards to log and apply changes.
            FileConfigJsonDataParser fileJsonParser;
            FileConfigJsonDataCompareResults compareResults;
            string strLogMessage;

            // The backup folder is checked before the target folder. Either one missing is logged
            // and the method returns without comparing or throwing, so the commit sequence carries
            // on.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    // Any exception from parsing, comparing or copying is caught here and logged
                    // with only its message. A failed merge therefore never aborts the calling
                    // CommitActions sequence.
                    try
                    {
                        // Create an instance of the Default parser 
                        //
                        fileJsonParser = new FileConfigJsonDataParser();

                        // Update target file data from backup file(s) data
                        //
                        compareResults = fileJsonParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        // The summary is logged before the log handler is attached below. Only
                        // notifications raised after that point, during the copy step, reach
                        // HandleNotify_JsonLogEvent.
                        Log(compareResults.GetStringInfo());

                        // Subscribe HandleNotify_JsonLogEvent to the parser file log notification event
                        //
                        compareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (compareResults != null)
                        {
                            // Apply changes
                            //
                            {
                                // The comparison is applied to the target folder's files only
                                // after the handler is attached, so per-file notifications from
                                // this step go to the installer log.
                                compareResults.CopyBackupDirDataToTargetDirData();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    // A missing target folder usually means the adapter was not deployed. The
                    // backup is then left unused.
                    strLogMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strLogMessage);
                }
            }
            else
            {
                // This branch covers a first installation and any backup that was removed after
                // its path was recorded in the registry.
                strLogMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strLogMessage);
            }
        }

        #endregion


        #region _3TC OMNIA_FLUX_ADAPTER UPDATE, BACKUP, UNINSTALL ACTIONS...


        /// <summary>
        /// On OMNIA Platform Service installation Upgrade
        /// </summary>
        public void OmniaFLUXAdapter_UpdateActions()
        {
            // The settings merge depends on a backup path saved by an earlier backup step.
            // GetBackupDirFromRegistry both reports success and fills OSP.BackupDir.
            Log("Update actions");

            // A false result is treated as a new installation, so no merge is attempted.
            bool result = OSP.GetBackupDirFromRegistry();
            
            if (result)
            {
                // A blank or whitespace-only backup path is treated as undefined rather than as a
                // relative folder.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // BackupDir gets a leading backslash, while TargetDir is concatenated
                    // directly, so TargetDir is expected to end with a separator. For example, a
                    // TargetDir of "C:\App\" gives "C:\App\Microservices\Adapters".
                    string strBkpBaseDir = OSP.BackupDir + "\\Microservices\\Adapters";
                    string strTrgBaseDir = OSP.TargetDir + "Microservices\\Adapters";

                    {
                      
                        string strBkpTrgDir = strTrgBaseDir + "\\FluxAdapter";
                        string strBkpSrcDir = strBkpBaseDir + "\\FluxAdapter";
                        // The installed folder is the target (first argument) and the backup
                        // folder is the source. The filter matches any file name ending in
                        // settings.json, such as appsettings.json.
                        UpdateFileConfigJsonFluxAdapter(strBkpTrgDir, strBkpSrcDir, "*settings.json");
                    }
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
        /// this function update the setting json file
        /// </summary>
        private void OmniaFLUXAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // Update Config .json file
            //          

            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                // The search is recursive, so settings files in subfolders of the adapter folder
                // are also rewritten.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    // The try is per file: a failure on one settings file is logged and the loop
                    // moves on to the next file.
                    try
                    {
                        // Logged before any replacement, so an error entry can be matched to the
                        // file being processed.
                        Log(string.Format("Set {0} file", file));

                        // Each ReplaceInFile call swaps one DEFAULT_ placeholder for the matching
                        // OSP value. A file that lacks a placeholder is left as it is for that
                        // pair.
                        ReplaceInFile(file, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        // The REST interface and FLUX server placeholders are substituted only for
                        // this adapter and the Citilog adapter's settings, not for AdamAdapter.
                        ReplaceInFile(file, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                        ReplaceInFile(file, DEFAULT_FLUX_SERVER_IP, OSP.FluxServerIP);
                        ReplaceInFile(file, DEFAULT_FLUX_SERVER_PORT, OSP.FluxServerPort);


                        Log(string.Format("End of the {0} file setting", file));
                    }
                    catch (Exception ex)
                    {
                        // The full exception text, including the stack trace, is logged together
                        // with the file path.
                        string strLogMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, ex.ToString());
                        Log(strLogMessage);
                    }
                }
            }
            else
            {
                // Also reached when strTargetDir is an empty string, because the emptiness check
                // short-circuits before Directory.Exists.
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }
       
        /// <summary>
        /// Set Files configuration 
        /// </summary>
        private void OmniaFLUXAdapter_SetFileConfig()
        {           
            // TargetDir is expected to end with a separator. For example, "C:\App\" yields
            // "C:\App\Microservices\Adapters\FluxAdapter".
            string mictoservicesDir = OSP.TargetDir + "Microservices";

            string baseDir = mictoservicesDir + "\\Adapters";
            string singleMsDir = baseDir + "\\FluxAdapter";

            OmniaFLUXAdapter_SetFileJsonConfig(singleMsDir);
        }

        /// <summary>
        /// OMNIA Adapter Services Customization Actions
        /// </summary>
        public void OmniaFLUXAdapter_CommitActions()
        {           
            // Placeholders are filled from OSP first, so the later merge works on files that
            // already hold the current installation's values.
            OmniaFLUXAdapter_SetFileConfig();
            
            // Registration happens between substitution and merge. It needs only the executable,
            // which substitution does not change.
            OmniaFLUXAdapter_RegisterWinServices();

            // Runs last. On a new installation it only logs, because no backup path is registered.
            OmniaFLUXAdapter_UpdateActions();
        }

        /// <summary>
        /// OMNIA Platform Servoces Uninstall actions
        /// </summary>
        public void OmniaFLUXAdapter_DeleteWorkingDirectories()
        {
            // Remove working directories
            //
            string baseMSDir = OSP.TargetDir + "\\Microservices";
            // The working path is rooted at TargetDir plus Microservices, then narrowed to the
            // FluxAdapter folder, so other adapters' folders are left in place.
            string baseMSServicesDir = OSP.TargetDir + "\\Microservices";
            string strSingleMsDir = baseMSServicesDir + "\\Adapters\\FluxAdapter";


            // Only the FluxAdapter subfolder is passed, so sibling adapters under Adapters survive
            // this adapter's uninstall.
            DeletePathRecursively(strSingleMsDir, true);
        }


        /// <summary>
        /// Uninstall
        /// </summary>
        public void OmniaFLUXAdapter_UninstallActions()
        {
            // The banner lines bracket the uninstall steps so they can be found in a shared log.
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia FLUXAdapter Uninstall actions START");

            // The backup runs first, while the adapter folder still exists; deleting first would
            // leave nothing to copy.
            OmniaFLUXAdapter_BackupBeforeUninstall();

            // The service is unregistered before its folder is deleted.
            OmniaFLUXAdapter_UnregisterWinServices();

            // Runs last, after the backup has copied the folder and the service has been removed.
            OmniaFLUXAdapter_DeleteWorkingDirectories();



            Log("OMNIA Platform Installer - Omnia FLUXAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion

        #region _4_00 OMNIA_ADAM_ADAPTER UPDATE, BACKUP, UNINSTALL ACTIONS...

        /// <summary>
        /// Check Unzip
        /// </summary>
        public bool OmniaADAMAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Stays true unless extraction reports failure or throws. A missing zip leaves it
            // true.
            bool bResult = true;

            // Stop Windows Services
            OmniaADAMAdapter_UnregisterWinServices();

            // Everything after unregistering the service is guarded, so any exception becomes a
            // false result instead of escaping.
            try
            {
                // These paths put a backslash after TargetDir, unlike most paths in this file that
                // concatenate "Microservices" directly.
                string baseMSDir = OSP.TargetDir + "\\Microservices";
                string baseMSServicesDir = OSP.TargetDir + "\\Microservices";

                // Unzip Adapters zip if present
                string strMSAdapterZipDir = baseMSServicesDir + "\\Adapters";
                // Only this single archive is looked for; the list below holds just this one
                // entry.
                string strAdamAdapterFileName = "AdamAdapter.zip";
                string strAdamAdapterPathFileName = strMSAdapterZipDir + "\\" + strAdamAdapterFileName;

                // Collecting archives in a list lets the loop handle each one the same way and
                // mark failure if any one fails.
                List<string> zipFiles = new List<string>();
                zipFiles.Add(strAdamAdapterPathFileName);


                foreach (string filezip in zipFiles)
                {
                    // An absent archive is skipped silently and does not count as a failure.
                    if (File.Exists(filezip))
                    {
                        // Extraction goes into the archive's own folder, Adapters, so its content
                        // lands beside the other adapter folders.
                        if (!UnZipFiles(filezip, Path.GetDirectoryName(filezip), null, false))
                        {
                            bResult = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A thrown exception counts as a failed extraction, and its message is logged.
                bResult = false;
                string strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", e.Message);                
                Log(strMsg);
            }

            // The user is alerted and the install aborted only when the caller asks for it and
            // extraction failed. Otherwise the result is just returned.
            if (bShowMessageAndThrowException && !bResult)
            {
                string strMsg = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

                // A modal box is shown before the exception, so the user sees the failure even if
                // the exception is caught further up.
                MessageBox.Show(strMsg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                // InstallException propagates to the installer caller, which stops this custom
                // action.
                throw new InstallException(strMsg);
            }


            // False here means at least one present archive failed to extract or an exception
            // occurred.
            return bResult;
        }


        /// <summary>
        /// Backup resources
        /// </summary>
        /// 
        public void OmniaADAMAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            // The size is not needed by this overload, so a throwaway value starting at -1 is
            // passed by reference and discarded.
            long ldim = -1;
            OmniaADAMAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref ldim, ref iStep);
        }

        /// <summary>
        /// Fills lDim and iStep for the Microservices folder under the given root. The root is
        /// expected to end with a separator.
        /// </summary>
        public void OmniaADAMAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {

            // iStep is reset to zero before GetDimAndStep is called, so the value left in the
            // caller's variable is ignored.
            iStep = 0;



            // The whole Microservices folder is measured, not just the AdamAdapter subfolder.
            string omniaFluxAdapterDir = strOmniaNetDirRoot + "Microservices";
            GetDimAndStep(omniaFluxAdapterDir, ref lDim, ref iStep);
        }


        /// <summary>
        /// OMNIA Adapter old application resource backup in case of update or uninstall
        /// </summary>
        public string OmniaADAMAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            // The backup folder chosen depends on the installation type passed in by the caller.
            string strCompleteBackupDir = GetBackupDir(iInstallationType);

            // Stored as day/month/year with a 24-hour clock, taken from the start of the current
            // operation rather than from the current time.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            // Written to OSP and then to the registry, so a later UpdateActions run reads this
            // same path back.
            OSP.BackupDir = strCompleteBackupDir;
            OSP.SetBackupDirInRegistry();

            // The separator line marks the start of the copy in the log.
            Log("---------------------------------------------------------------------------------------");

            // The live folder uses TargetDir with a trailing separator, while the backup root gets
            // an explicit backslash.
            string baseMSDir = OSP.TargetDir + "Microservices";
            string baseMSBkpDir = strCompleteBackupDir + "\\Microservices";


            
            {
                string strAdamAdapterDir = baseMSDir + "\\Adapters\\AdamAdapter";
                
                string strAdapterBkpDir = baseMSBkpDir + "\\Adapters\\AdamAdapter";
                // Only the AdamAdapter folder is copied. Its relative layout under
                // Microservices\Adapters is kept, which is what the update merge expects when it
                // rebuilds the path.
                CopyDirectory(strAdamAdapterDir, strAdapterBkpDir);
            }


            // Returned so the caller can move installer logs into the same backup folder.
            return strCompleteBackupDir;
        }


        /// <summary>
        /// Backup before uninstall
        /// </summary>
        public void OmniaADAMAdapter_BackupBeforeUninstall()
        {
            // Fixed to false, so GetInstallationType is always asked as for an existing
            // installation during uninstall.
            const bool bNewInstall = false;
            SetupTools.InstallationType iInstallationType;

            // If no previous installation is detected, a NEW_INSTALLATION result skips the whole
            // backup.
            iInstallationType = GetInstallationType(bNewInstall);


            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Execute backup actions
                string strCompleteDestDir = OmniaADAMAdapter_BackupResources(iInstallationType);
                // Logged only after the copy has finished.
                Log("************* End Backup **************");

                // Move Installation Log
                if (!bNewInstall)
                {
                    // The custom-action log files are expected in this Installer subfolder.
                    string strSrcDir = OSP.TargetDir + "Installer\\OmniaSetupADAMAdapterCustomActions";
                    // The filter is "*_" followed by the log constant, so it matches any file
                    // whose name ends with an underscore plus that log name.
                    string filterFileType = string.Format("*_{0}", MS_ADAM_ADAPTER_SETUP_PRODUCT_LOG);
                    // The logs are moved into the backup folder returned above, keeping them with
                    // the backed-up adapter files.
                    MoveFileTypeFromDirectory(strSrcDir, strCompleteDestDir, filterFileType, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }


        /// <summary>
        /// Insert update program info into registry
        /// </summary>
        public void OmniaADAMAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // The type comes from the caller's new-install flag. Only a non-new installation
            // records an update time.
            InstallationType iInstallationType;

            iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Uses the same start-of-operation timestamp and format as the backup step, so
                // both registry values agree for one run.
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

                // Persists the timestamp just set on OSP; setting the property alone does not
                // write the registry.
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }


        /// <summary>
        /// this function uninstalls the OMNIA asynchronous system windows services
        /// </summary>
        private void OmniaADAMAdapter_UnregisterWinServices()
        {
            // Microservices Adapters
            //
            Log(string.Format("AdamAdapter Services uninstall"));

            // The installer folder is passed along with the service name to UnregisterService.
            string strInstallerPathName = OSP.TargetDir + "Installer";
            
            // Only the AdamAdapter service is removed here, even though the installer folder is
            // shared with the other adapters.
            UnregisterService("AdamAdapter", strInstallerPathName);
        }

        /// <summary>
        /// this function install the windows services
        /// </summary>
        private void OmniaADAMAdapter_RegisterWinServices()
        {
            // Microservices Adapters
            //
            Log(string.Format("AdamAdapter Services Install"));

            // Built here but not passed to RegisterService, which takes the executable path
            // instead.
            string strInstallerPathName = OSP.TargetDir + "Installer";

            string baseMSDir = OSP.TargetDir;
            string baseMSServicesDir = OSP.TargetDir + "Microservices";


            // The executable is expected directly inside the AdamAdapter folder under
            // Microservices\Adapters.
            string strAdamAdapterFullPathFile = baseMSServicesDir + "\\Adapters" + "\\AdamAdapter";

            string strFullFileExePath = strAdamAdapterFullPathFile + "\\AdamAdapter.exe";


            // Registration is skipped without a log entry when the executable is absent, for
            // example when the zip was never extracted.
            if (File.Exists(strFullFileExePath))
            {
                // Arguments are the service name, display name, description and executable path.
                // The same service name is used for unregistration and for setting recovery
                // options.
                RegisterService("AdamAdapter", "Omnia Microservice - AdamAdapter", "Omnia Microservice AdamAdapter Service", strFullFileExePath);
                // Setup service recovery options
                //
                RegisterService_SetRecoveryOptionsDefault("AdamAdapter");
            }

        }



        /// <summary>
        /// Update Adam Adapter config files from backup ones
        /// </summary>
        #region Adam Adapter configuration files management

        public void UpdateFileConfigJsonAdamAdapter(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Same flow as the FluxAdapter variant, with AdamAdapter folders supplied by
            // OmniaADAMAdapter_UpdateActions.
            FileConfigJsonDataParser fileJsonParser;
            FileConfigJsonDataCompareResults compareResults;
            string strLogMessage;

            // Both folders must exist; a missing one is logged and the method returns without
            // touching any file.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    // Any failure while comparing or copying is logged with its message only, and
                    // the caller continues.
                    try
                    {
                        // Create an instance of the Default parser 
                        //
                        fileJsonParser = new FileConfigJsonDataParser();

                        // Update target file data from backup file(s) data
                        //
                        compareResults = fileJsonParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        // The summary is written before the handler is attached, so it is logged
                        // directly rather than through the event.
                        Log(compareResults.GetStringInfo());

                        // Subscribe HandleNotify_JsonLogEvent to the parser file log notification event
                        //
                        compareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (compareResults != null)
                        {
                            // Apply changes
                            //
                            {
                                // Changes from the comparison are applied here, with notifications
                                // routed through the handler attached above.
                                compareResults.CopyBackupDirDataToTargetDirData();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    // Logged when the installed AdamAdapter folder is absent.
                    strLogMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strLogMessage);
                }
            }
            else
            {
                // Logged when the recorded backup no longer holds an AdamAdapter folder.
                strLogMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strLogMessage);
            }
        }

        #endregion


        /// <summary>
        /// On OMNIA Platform Service installation Upgrade
        /// </summary>
        public void OmniaADAMAdapter_UpdateActions()
        {
            // Mirrors the FluxAdapter update path but builds AdamAdapter folders.
            Log("Update actions");

            // Fills OSP.BackupDir from the registry. False means no earlier backup is recorded.
            bool result = OSP.GetBackupDirFromRegistry();
            
            if (result)
            {
                // Whitespace-only paths are rejected along with empty ones.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strBkpBaseDir = OSP.BackupDir + "\\Microservices\\Adapters";
                    string strTrgBaseDir = OSP.TargetDir + "Microservices\\Adapters";

                    {
                      
                        // The installed folder is the target and the backup copy is the source,
                        // matching the parameter order of UpdateFileConfigJsonAdamAdapter.
                        string strBkpTrgDir = strTrgBaseDir + "\\AdamAdapter";
                        string strBkpSrcDir = strBkpBaseDir + "\\AdamAdapter";
                        // The same settings.json suffix filter is used as in the substitution
                        // step, so exactly the files that were rewritten are merged.
                        UpdateFileConfigJsonAdamAdapter(strBkpTrgDir, strBkpSrcDir, "*settings.json");
                    }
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
        /// this function update the setting json file
        /// </summary>
        private void OmniaADAMAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // Update Config .json file
            //          

            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                // The recursive search also picks up settings files in nested folders.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    try
                    {
                        // Logged per file so an error entry below can be matched to its file.
                        Log(string.Format("Set {0} file", file));

                       
                        // This adapter substitutes only the broker type, broker IP and REST
                        // interface placeholders. The Redis and FLUX placeholders are left as they
                        // are in its files.
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        ReplaceInFile(file, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);


                        Log(string.Format("End of the {0} file setting", file));
                    }
                    catch (Exception ex)
                    {
                        // A failing file is logged with its full exception and the loop continues
                        // with the next file.
                        string strLogMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, ex.ToString());
                        Log(strLogMessage);
                    }
                }
            }
            else
            {
                // Also reached for an empty path, because of the short-circuit check above.
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }
       
        /// <summary>
        /// Set Files configuration 
        /// </summary>
        private void OmniaADAMAdapter_SetFileConfig()
        {           
            // TargetDir is expected to end with a separator, as elsewhere in this file.
            string mictoservicesDir = OSP.TargetDir + "Microservices";

            string baseDir = mictoservicesDir + "\\Adapters";
            string singleMsDir = baseDir + "\\AdamAdapter";

            // Only the AdamAdapter folder tree is searched for settings files.
            OmniaADAMAdapter_SetFileJsonConfig(singleMsDir);
        }

        /// <summary>
        /// OMNIA Adapter Services Customization Actions
        /// </summary>
        public void OmniaADAMAdapter_CommitActions()
        {           
            // Substitution before the merge means the merge starts from files that already hold
            // the current OSP values.
            OmniaADAMAdapter_SetFileConfig();
            
            // Registration happens only if AdamAdapter.exe is present, so it relies on a prior
            // extraction.
            OmniaADAMAdapter_RegisterWinServices();

            // Runs last. It only logs when no backup path is registered.
            OmniaADAMAdapter_UpdateActions();
        }

        /// <summary>
        /// OMNIA Platform Servoces Uninstall actions
        /// </summary>
        public void OmniaADAMAdapter_DeleteWorkingDirectories()
        {
            // Remove working directories
            //
            string baseMSDir = OSP.TargetDir + "\\Microservices";
            // Narrowed below to the AdamAdapter folder so sibling adapters are kept.
            string baseMSServicesDir = OSP.TargetDir + "\\Microservices";
            string strSingleMsDir = baseMSServicesDir + "\\Adapters\\AdamAdapter";


            // Only the AdamAdapter subfolder is passed for deletion.
            DeletePathRecursively(strSingleMsDir, true);
        }


        /// <summary>
        /// Uninstall
        /// </summary>
        public void OmniaADAMAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia ADAMAdapter Uninstall actions START");

            // Backup first, while the folder and its logs still exist.
            OmniaADAMAdapter_BackupBeforeUninstall();

            // The service is removed before its files are deleted.
            OmniaADAMAdapter_UnregisterWinServices();

            // Deletion runs last, after the backup has been copied.
            OmniaADAMAdapter_DeleteWorkingDirectories();



            Log("OMNIA Platform Installer - Omnia ADAMAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }


        #endregion

        #region _4_00 OMNIA_CITILOG_ADAPTER UPDATE, BACKUP, UNINSTALL ACTIONS...

        /// <summary>
        /// Check Unzip
        /// </summary>
        public bool OmniaCitilogAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Stays true unless extraction fails or throws; a missing CitilogAdapter.zip is not a
            // failure.
            bool bResult = true;

            // Stop Windows Services
            OmniaCitilogAdapter_UnregisterWinServices();

            // Guards the extraction so exceptions turn into a false result.
            try
            {
                string baseMSDir = OSP.TargetDir + "\\Microservices";
                string baseMSServicesDir = OSP.TargetDir + "\\Microservices";

                // Unzip Adapters zip if present
                string strMSAdapterZipDir = baseMSServicesDir + "\\Adapters";
                // The only archive looked for in this method.
                string strCitilogAdapterFileName = "CitilogAdapter.zip";
                string strCitilogAdapterPathFileName = strMSAdapterZipDir + "\\" + strCitilogAdapterFileName;

                // A one-entry list so the loop below handles the archive like the AdamAdapter
                // check does.
                List<string> zipFiles = new List<string>();
                zipFiles.Add(strCitilogAdapterPathFileName);


                foreach (string filezip in zipFiles)
                {
                    // A missing archive is skipped without changing the result.
                    if (File.Exists(filezip))
                    {
                        // Extracts into the Adapters folder that holds the archive.
                        if (!UnZipFiles(filezip, Path.GetDirectoryName(filezip), null, false))
                        {
                            bResult = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception marks failure and logs its message.
                bResult = false;
                string strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", e.Message);                
                Log(strMsg);
            }

            // Alerts and aborts only when the caller requests it and extraction failed.
            if (bShowMessageAndThrowException && !bResult)
            {
                string strMsg = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

                // The modal warning appears before the exception is thrown.
                MessageBox.Show(strMsg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

                // Propagates InstallException to the installer so this custom action stops.
                throw new InstallException(strMsg);
            }


            // False means a present archive failed to extract or an exception was caught.
            return bResult;
        }

        /// <summary>
        /// OMNIA Adapter old application resource backup in case of update or uninstall
        /// </summary>
        public string OmniaCitilogAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            // The backup folder depends on the installation type from the caller.
            string strCompleteBackupDir = GetBackupDir(iInstallationType);

            // The timestamp comes from the operation start, in day/month/year 24-hour form.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            // Recorded in OSP and the registry so OmniaCitilogAdapter_UpdateActions can find the
            // copy later.
            OSP.BackupDir = strCompleteBackupDir;
            OSP.SetBackupDirInRegistry();

            // Marks the start of the copy in the log.
            Log("---------------------------------------------------------------------------------------");

            string baseMSDir = OSP.TargetDir + "Microservices";
            string baseMSBkpDir = strCompleteBackupDir + "\\Microservices";

            {
                // The live CitilogAdapter folder is copied, keeping its Microservices\Adapters
                // layout inside the backup.
                string strCitilogAdapterDir = baseMSDir + "\\Adapters\\CitilogAdapter";
                string strAdapterBkpDir = baseMSBkpDir + "\\Adapters\\CitilogAdapter";
                // Only this adapter's folder is copied.
                CopyDirectory(strCitilogAdapterDir, strAdapterBkpDir);
            }


            // Returned so the caller can move installer logs alongside the copy.
            return strCompleteBackupDir;
        }


        /// <summary>
        /// Backup before uninstall
        /// </summary>
        public void OmniaCitilogAdapter_BackupBeforeUninstall()
        {
            // Always false, so detection runs as for an existing installation.
            const bool bNewInstall = false;
            SetupTools.InstallationType iInstallationType;

            // A NEW_INSTALLATION result means there is nothing to back up.
            iInstallationType = GetInstallationType(bNewInstall);


            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Execute backup actions
                string strCompleteDestDir = OmniaCitilogAdapter_BackupResources(iInstallationType);
                // Written once the folder copy has returned.
                Log("************* End Backup **************");

                // Move Installation Log
                if (!bNewInstall)
                {
                    // Installer logs for this adapter are expected in this Installer subfolder.
                    string strSrcDir = OSP.TargetDir + "Installer\\OmniaSetupCitilogAdapterCustomActions";
                    // Matches file names ending with an underscore followed by the log constant.
                    string filterFileType = string.Format("*_{0}", MS_CLOG_ADAPTER_SETUP_PRODUCT_LOG);
                    // The logs move into the same backup folder as the adapter files.
                    MoveFileTypeFromDirectory(strSrcDir, strCompleteDestDir, filterFileType, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }


        /// <summary>
        /// Insert update program info into registry
        /// </summary>
        public void OmniaCitilogAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // Derived from the caller's flag; only non-new installations get a timestamp.
            InstallationType iInstallationType;

            // The same detection helper as the backup step, so both steps agree on new versus
            // update.
            iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // The same start-of-operation timestamp and format as the backup step.
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

                // Writes the value just set to the registry.
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                // A new installation leaves the registry value untouched.
                Log("New installation - no update time will be inserted in the registry");
            }
        }



        /// <summary>
        /// this function uninstalls the OMNIA asynchronous system windows services
        /// </summary>
        private void OmniaCitilogAdapter_UnregisterWinServices()
        {
            // Microservices Adapters
            //
            Log(string.Format("Citilog Adapter Microservices uninstall"));

            // The installer folder is passed to UnregisterService along with the service name.
            string strInstallerPathName = OSP.TargetDir + "Installer";
            
            // Removes only the CitilogAdapter service.
            UnregisterService("CitilogAdapter", strInstallerPathName);
        }

        /// <summary>
        /// this function install the windows services
        /// </summary>
        private void OmniaCitilogAdapter_RegisterWinServices()
        {
            // Microservices Adapters
            //
            Log(string.Format("Omnia Citilog Adapter Services Install"));

            // Computed but not used for registration, which takes the executable path.
            string strInstallerPathName = OSP.TargetDir + "Installer";

            // Unused below; the services path is rebuilt from TargetDir.
            string baseMSDir = OSP.TargetDir;
            string baseMSServicesDir = OSP.TargetDir + "Microservices";


            // The executable is expected directly inside the CitilogAdapter folder.
            string strCitilogAdapterFullPathFile = baseMSServicesDir + "\\Adapters" + "\\CitilogAdapter";

            string strFullFileExePath = strCitilogAdapterFullPathFile + "\\CitilogAdapter.exe";


            // Registration is skipped silently when the executable is missing.
            if (File.Exists(strFullFileExePath))
            {
                // Same service name as used in UnregisterService and for recovery options, so
                // install and uninstall act on one service.
                RegisterService("CitilogAdapter", "Omnia Microservice - CitilogAdapter", "Omnia Microservice CitilogAdapter Service", strFullFileExePath);
                // Setup service recovery options
                //
                RegisterService_SetRecoveryOptionsDefault("CitilogAdapter");
            }

        }



        /// <summary>
        /// Update Citilog config files from backup ones
        /// </summary>
        #region Citilog configuration files management

        public void UpdateFileConfigJsonCitilog(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Same flow as the other adapters' merge methods; the folders come from
            // OmniaCitilogAdapter_UpdateActions.
            FileConfigJsonDataParser fileJsonParser;
            FileConfigJsonDataCompareResults compareResults;
            string strLogMessage;

            // Both folders must exist; otherwise the method logs and returns.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    // Failures during compare or copy are logged and not rethrown.
                    try
                    {
                        // Create an instance of the Default parser 
                        //
                        fileJsonParser = new FileConfigJsonDataParser();

                        // Update target file data from backup file(s) data
                        //
                        compareResults = fileJsonParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        // Logged directly, before the handler is attached below.
                        Log(compareResults.GetStringInfo());

                        // Subscribe HandleNotify_JsonLogEvent to the parser file log notification event
                        //
                        compareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (compareResults != null)
                        {
                            // Apply changes
                            //
                            {
                                // Applies the comparison, with per-file notifications reaching the
                                // handler attached above.
                                compareResults.CopyBackupDirDataToTargetDirData();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    // Logged when the installed CitilogAdapter folder is missing.
                    strLogMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strLogMessage);
                }
            }
            else
            {
                // Logged when the recorded backup lacks this adapter's folder.
                strLogMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strLogMessage);
            }
        }

        #endregion


        /// <summary>
        /// On OMNIA Platform Service installation Upgrade
        /// </summary>
        public void OmniaCitilogAdapter_UpdateActions()
        {
            // The same update path as the other adapters, using the CitilogAdapter folders.
            Log("Update actions");

            // Fills OSP.BackupDir; false means no earlier backup is on record.
            bool result = OSP.GetBackupDirFromRegistry();
            
            if (result)
            {
                // A blank path is treated as undefined.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strBkpBaseDir = OSP.BackupDir + "\\Microservices\\Adapters";
                    string strTrgBaseDir = OSP.TargetDir + "Microservices\\Adapters";

                    {
                      
                        // The installed folder is the target and the backup copy the source.
                        string strBkpTrgDir = strTrgBaseDir + "\\CitilogAdapter";
                        string strBkpSrcDir = strBkpBaseDir + "\\CitilogAdapter";
                        // Uses the same settings.json suffix filter as the substitution step.
                        UpdateFileConfigJsonCitilog(strBkpTrgDir, strBkpSrcDir, "*settings.json");
                    }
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
        /// this function update the setting json file
        /// </summary>
        private void OmniaCitilogAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // Update Config .json file
            //          

            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                // A recursive search, so nested settings files are also rewritten.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    try
                    {
                        // Logged before the replacements so errors can be matched to their file.
                        Log(string.Format("Set {0} file", file));

                        // The database server name is substituted before the address and instance
                        // handling.
                        ReplaceInFile(file, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        // The server address and instance share one placeholder shape in the file.
                        // This check decides whether the pair collapses to a bare address or is
                        // substituted as two parts.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            // The pattern uses two literal backslashes, which is how one backslash
                            // appears escaped in JSON. For example, a value of placeholder-IP, two
                            // backslashes, placeholder-instance becomes just OSP.DBServerIP, so no
                            // instance part is left behind.
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            // With an instance name, the address and the instance are replaced
                            // separately, so the escaped separator between them stays in the file.
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(file, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // The two database name placeholders are replaced independently of the
                        // server and instance handling above.
                        ReplaceInFile(file, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(file, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        // The address, port and database name for the PostGreSQL connection are
                        // filled from OSP.
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        // Redis and broker placeholders are substituted last, the same set the
                        // FluxAdapter uses for these values.
                        ReplaceInFile(file, DEFAULT_REDIS_IP, OSP.RedisIP);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(file, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);


                        Log(string.Format("End of the {0} file setting", file));
                    }
                    catch (Exception ex)
                    {
                        // A failing file is logged with its full exception, and the loop continues
                        // with the next file.
                        string strLogMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, ex.ToString());
                        Log(strLogMessage);
                    }
                }
            }
            else
            {
                // Also reached when the path is empty.
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Set Files configuration 
        /// </summary>
        private void OmniaCitilogAdapter_SetFileConfig()
        {           
            // TargetDir is expected to end with a separator.
            string mictoservicesDir = OSP.TargetDir + "Microservices";

            string baseDir = mictoservicesDir + "\\Adapters" ;
            string singleMsDir = baseDir + "\\CitilogAdapter";

            // Only the CitilogAdapter folder tree is searched.
            OmniaCitilogAdapter_SetFileJsonConfig(singleMsDir);
        }


        /// <summary>
        /// OMNIA Adapter Services Customization Actions
        /// </summary>
        public void OmniaCitilogAdapter_CommitActions()
        {           
            // Placeholders are filled first, so the merge starts from current OSP values.
            OmniaCitilogAdapter_SetFileConfig();
            
            // Registers the service only if CitilogAdapter.exe exists.
            OmniaCitilogAdapter_RegisterWinServices();

            // Runs last; it only logs when no backup is registered.
            OmniaCitilogAdapter_UpdateActions();
        }

        /// <summary>
        /// OMNIA Platform Servoces Uninstall actions
        /// </summary>
        public void OmniaCitilogAdapter_DeleteWorkingDirectories()
        {
            // Remove working directories
            //
            string baseMSDir = OSP.TargetDir + "\\Microservices";
            // Unlike the other adapters' delete methods, this path is built in steps from the
            // Microservices root.
            string baseMSServicesDir = baseMSDir + "\\Adapters";
            string strSingleMsDir = baseMSServicesDir + "\\CitilogAdapter";


            // Only the CitilogAdapter folder is passed for deletion.
            DeletePathRecursively(strSingleMsDir, true);
        }


        /// <summary>
        /// Uninstall
        /// </summary>
        public void OmniaCitilogAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia CitilogAdapter Uninstall actions START");

            // Backup first, while the folder and its logs still exist.
            OmniaCitilogAdapter_BackupBeforeUninstall();

            // The service is removed before its files are deleted.
            OmniaCitilogAdapter_UnregisterWinServices();

            // Deletion runs last.
            OmniaCitilogAdapter_DeleteWorkingDirectories();



            Log("OMNIA Platform Installer - Omnia CitilogAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion
    }
}
