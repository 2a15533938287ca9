/*
 * Installer custom actions for three adapters that live under Microservices\Adapters and run as
 * Windows services, plus an uninstall sequence for a Survision adapter. For each of the three,
 * CheckUnzip unregisters the service and extracts the adapter zip next to itself. CommitActions
 * then writes the configured values into every *settings.json, registers the service and, on an
 * upgrade, merges the settings saved in the backup back in. Uninstall for NTCIP1204Adapter and
 * IVRIDispatcherAdapter backs the folder up, unregisters the service and deletes the folder.
 * Backup and commit are linked by the backup directory that BackupResources stores in the registry
 * and UpdateActions reads back. Paths start from OSP.TargetDir, and the shared OSP object carries
 * the addresses, database names and dates that the steps read and write.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;
using Elvovia.Setup.ClassLibraries.CustomActions;
using Elvovia.Setup.ClassLibraries.CustomActions.Omnia;





namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region public section
        // Omnia.SurvisionAdapter
     
        public void OmniaSurvisionAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia SurvisionAdapter Uninstall actions START");

            // The order is fixed: back up, then unregister the service, then delete the folders.
            // The backup is therefore taken while the files it copies still exist.
            OmniaSurvisionAdapter_BackupBeforeUninstall();

            OmniaSurvisionAdapter_UnregisterWinServices();

            OmniaSurvisionAdapter_DeleteWorkingDirectories();


            Log("OMNIA Platform Installer - Omnia SurvisionAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }






        /// <summary>
        /// Returns true when the zip is absent or extracted, and false when UnZipFiles reports a
        /// failure or anything throws. With bShowMessageAndThrowException set, a failure also shows
        /// a modal error box and then throws InstallException, so the caller never receives the
        /// false.
        /// </summary>
        public bool OmniaNTCIP1204Adapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRes = true;
            // The NTCIP1204Adapter service is unregistered before extraction, so its files are
            // replaced while no service of that name is registered. It is registered again only in
            // CommitActions.
            OmniaNTCIP1204Adapter_UnregisterWinServices();
            try
            {
                

                string strProductNameSetup = OSP.TargetDir + @"\Microservices";
                string strProductTargetInstallationFolder = OSP.TargetDir + @"\Microservices";
                string strProductZip = strProductTargetInstallationFolder + @"\Adapters";
                string strFileZip = strProductZip + @"\Ntcip1204Adapter.zip";
                List<string> listZip = new List<string>();
                listZip.Add(strFileZip);

                // Every entry is handled alike. A failure on one entry clears bRes but does not
                // stop the remaining entries from being tried.
                foreach (string strFile in listZip)
                {
                    // A missing zip is skipped without touching bRes, so an absent archive counts
                    // as success.
                    if (File.Exists(strFile))
                    {
                        // The extraction target is the folder that holds the zip, which is
                        // Microservices\Adapters. A false return from UnZipFiles marks the whole
                        // check as failed.
                        if (!UnZipFiles(strFile, Path.GetDirectoryName(strFile), null, false))
                        {
                            bRes = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, from path handling or extraction, is logged with its message only
                // and becomes a false result here instead of propagating.
                bRes = false;
                string strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", e.Message);
                Log(strMsg);
            };

            // The user is told only when both the flag is set and the check failed. The dialog
            // blocks until it is dismissed, and the exception is thrown afterwards.
            if (bShowMessageAndThrowException && !bRes)
            {
                string strMsgErr = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMsgErr, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMsgErr);

            }
            return bRes;
        }



        /// <summary>
        /// This overload is for callers that need only the step count. lDim starts at -1, and
        /// whatever GetDimAndStep writes into it is discarded.
        /// </summary>
        public void OmniaNTCIP1204Adapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaNTCIP1204Adapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        public void OmniaNTCIP1204Adapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // iStep is reset to 0 first, so a count left over in the caller's variable never
            // carries into the result.
            iStep = 0;
            // Microservices is appended with no separator, so strOmniaNetDirRoot is expected to
            // end with a backslash. For X:\Root\ the scanned path is X:\Root\Microservices.
            string strProductNameSetup = strOmniaNetDirRoot + @"Microservices";


            GetDimAndStep(strProductNameSetup, ref lDim, ref iStep);

        }

        public string OmniaNTCIP1204Adapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {

            // GetBackupDir chooses the backup root for this installation type. The same root is
            // returned at the end so the caller can move log files into it.
            string strBackupRoot = GetBackupDir(iInstallationType);

            // The operation's start time is formatted day first with a 24-hour clock. In a .NET
            // custom format, '/' is replaced by the current culture's date separator, so the
            // stored text depends on the locale.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupRoot;
            // Writing the backup root to the registry is what later lets UpdateActions recognise
            // an upgrade and find the saved settings. The write comes before the copy, so the
            // entry exists even if CopyDirectory then throws.
            OSP.SetBackupDirInRegistry();
            Log("---------------------------------------------------------------------------------------");

            string strSrcDir = "";
            string strDstDir = "";
            string strProductOmniaNetDir = OSP.TargetDir + @"Microservices";
            string strBackupOmniaNetDir = strBackupRoot + @"\Microservices";

            strSrcDir = strProductOmniaNetDir + @"\Adapters";
            strDstDir = strBackupOmniaNetDir + @"\Adapters";

            // Only the Ntcip1204Adapter subfolder is copied, to <backup
            // root>\Microservices\Adapters\Ntcip1204Adapter. UpdateActions reads from this same
            // relative path on the next install.
            strSrcDir = strSrcDir + @"\Ntcip1204Adapter";
            strDstDir = strDstDir + @"\Ntcip1204Adapter";
            
            CopyDirectory(strSrcDir, strDstDir);

            return strBackupRoot;
        }



        public void OmniaNTCIP1204Adapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            // The installation type is asked for with bNewInstall false. A backup happens only
            // when the result is something other than NEW_INSTALLATION.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupRoot = OmniaNTCIP1204Adapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");
                if (bNewInstall == false)
                {
                    // Setup log files whose names end in an underscore followed by
                    // MS_NTCIP1204_ADAPTER_SETUP_PRODUCT_LOG are moved from the adapter's
                    // custom-action log folder into the backup root, next to the copied adapter
                    // files.
                    string strPathSetupLog = OSP.TargetDir + @"Installer\OmniaSetupNTCIP1204AdapterCustomActions";
                    string strFilterType = string.Format("*_{0}", MS_NTCIP1204_ADAPTER_SETUP_PRODUCT_LOG);

                    MoveFileTypeFromDirectory(strPathSetupLog, strBackupRoot, strFilterType, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }

        }

        public void OmniaNTCIP1204Adapter_SetUpdateInfo(bool bNewInstall)
        {
            // Unlike BackupResources, this writes only the update timestamp to the registry and
            // leaves the backup directory alone. A new installation gets no timestamp, just a log
            // line.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strProductCurrentDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

                OSP.LastProductUpdateDate = strProductCurrentDate;
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }





        private void OmniaNTCIP1204Adapter_UnregisterWinServices()
        {
            Log(string.Format("NTCIP1204Adapter Services uninstall"));

            string strPathSetupLog = OSP.TargetDir + @"Installer";
            // UnregisterService gets the service name and the Installer folder for its logging.
            // This is called both from CheckUnzip and from the uninstall sequence, so it can run
            // when the service has already been unregistered.
            UnregisterService("NTCIP1204Adapter", strPathSetupLog);
        }
        private void OmniaNTCIP1204Adapter_RegisterWinServices()
        {
            Log(string.Format("NTCIP1204Adapter Services Install"));
            
            string strPathSetupLog = OSP.TargetDir + @"Installer";
            string strProductTargetInstallationFolder = OSP.TargetDir;

            string strTargetDir = strProductTargetInstallationFolder + @"Microservices";
            string strMicroserviceFolder = strTargetDir + @"\Adapters";
            string strAppFolder = strMicroserviceFolder + @"\Ntcip1204Adapter";
            string strAppExeNameDrv = strAppFolder + @"\Ntcip1204Adapter.exe";

            // The service is registered only when Ntcip1204Adapter.exe exists, so a skipped or
            // failed extraction leaves no service entry that points at a missing file. Default
            // recovery options are applied only in that branch.
            if (File.Exists(strAppExeNameDrv))
            {
                // The arguments are the service name, display name, description and executable
                // path. The first must match the name UnregisterService is given, so that
                // uninstall finds the service.
                RegisterService("NTCIP1204Adapter", "Omnia Microservice - NTCIP1204Adapter",
                    "Omnia Microservice NTCIP1204Adapter Service", strAppExeNameDrv);
                RegisterService_SetRecoveryOptionsDefault("NTCIP1204Adapter");
            }

        }
        /// <summary>
        /// Updates the json files: comparison between target settings and backup settings
        /// </summary>
        /// <param name="strIniTargetDirectory">Target directory</param>
        /// <param name="strIniBackupDirectory">Backup directory</param>
        /// <param name="strFilter">Filter for choosing the file</param>
        public void UpdateFileConfigJsonNA1204(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Both folders must exist. The backup folder is checked first. In either missing case
            // the problem is only logged: nothing is compared or copied, and no error reaches the
            // caller.
            if (!Directory.Exists(strIniBackupDirectory))
            {
                string strMsg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strMsg);
            }
            else if (!Directory.Exists(strIniTargetDirectory))
            {
                // Should never appear, Wix installs all the necessary files
                string strMsg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                Log(strMsg);
            }
            else
            {
                FileConfigJsonDataParser oFileConfigJsonDataParser;
                FileConfigJsonDataCompareResults oFileConfigJsonDataCompareResults;
                try
                {
                    oFileConfigJsonDataParser = new FileConfigJsonDataParser();
                    // Compare pairs the files that match strFilter in the target and backup
                    // folders. The result it returns drives the copy below.
                    oFileConfigJsonDataCompareResults = oFileConfigJsonDataParser.Compare(
                                 strIniTargetDirectory, strIniBackupDirectory, strFilter);
                    Log(oFileConfigJsonDataCompareResults.GetStringInfo());
                    // The handler is attached after Compare but before
                    // CopyBackupDirDataToTargetDirData, so only notifications raised during the
                    // copy reach HandleNotify_JsonLogEvent.
                    oFileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;

                    if (oFileConfigJsonDataCompareResults != null)
                    {
                        oFileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, so a broken settings merge does not stop
                    // the rest of the commit sequence.
                    Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                }
            }
        }

        public void OmniaNTCIP1204Adapter_UpdateActions()
        {
            Log("Update actions");
            // A backup directory recorded in the registry is taken as the sign of an upgrade. The
            // following lines then rely on OSP.BackupDir holding that stored path.
            bool bHasBackupDir = OSP.GetBackupDirFromRegistry();
            if (bHasBackupDir)   // If backup dir exists => it is an upgrade
            {
                // A blank or whitespace-only value counts as undefined, and no comparison runs.
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strBackupOmniaNetDir = OSP.BackupDir + @"\Microservices\Adapters";
                    string strProductOmniaNetDir = OSP.TargetDir + @"Microservices\Adapters";

                    string strProductOmniaNetDirDrv = strProductOmniaNetDir + @"\Ntcip1204Adapter";
                    string strBackupOmniaNetDirDrv = strBackupOmniaNetDir + @"\Ntcip1204Adapter";
                    // The target is the freshly installed adapter folder and the backup is the
                    // copy made by BackupResources. Only files whose names end in settings.json
                    // take part.
                    UpdateFileConfigJsonNA1204(strProductOmniaNetDirDrv, strBackupOmniaNetDirDrv, "*settings.json");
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

        private void OmniaNTCIP1204Adapter_SetFileJsonConfig(string strTargetDir)
        {
            // An empty path or a missing folder only logs a warning, and no file is changed.
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {

                // The search covers the adapter folder and all its subfolders. The pattern matches
                // settings.json and also names such as appsettings.json.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string filename in files)
                {
                    // Each file has its own try block. An error in one file is logged with its
                    // full exception text, including the stack trace, and the remaining files are
                    // still processed.
                    try
                    {
                        Log(string.Format("Set {0} file", filename));

                       
                        // Each call swaps a DEFAULT_ placeholder for the matching value held in
                        // OSP. This adapter receives the Omnia server REST address, the Redis
                        // address, and the broker type and address.
                        ReplaceInFile(filename, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                        ReplaceInFile(filename, DEFAULT_REDIS_IP, OSP.RedisIP);

                        ReplaceInFile(filename, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(filename, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                        Log(string.Format("End of the {0} file setting", filename));




                    }
                    catch (Exception e)
                    {
                        string strMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}",
                            filename, e.ToString());
                        Log(strMsg);
                    }

                }// foreach                           
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        private void OmniaNTCIP1204Adapter_SetFileConfig()
        {
            // Builds TargetDir + Microservices\Adapters\Ntcip1204Adapter. As with the other
            // TargetDir concatenations without a separator, TargetDir is expected to end with a
            // backslash.
            string strProductTargetInstallationFolder = OSP.TargetDir + @"Microservices";

            string strMicroserviceFolder = strProductTargetInstallationFolder + @"\Adapters";
            string strAppFolder = strMicroserviceFolder + @"\Ntcip1204Adapter";
            OmniaNTCIP1204Adapter_SetFileJsonConfig(strAppFolder);
        }

        public void OmniaNTCIP1204Adapter_CommitActions()
        {
            // The order matters. Placeholders are filled first, then the service is registered,
            // then on an upgrade the settings compared with the backup are copied over the files
            // that were just filled, so the backup-derived values are applied last.
            OmniaNTCIP1204Adapter_SetFileConfig();
            OmniaNTCIP1204Adapter_RegisterWinServices();

            OmniaNTCIP1204Adapter_UpdateActions();
        }

        public void OmniaNTCIP1204Adapter_DeleteWorkingDirectories()
        {
            // Only the Ntcip1204Adapter folder and its contents are removed. Microservices,
            // Adapters and the other adapters' folders stay in place.
            string strOmniaProduct = OSP.TargetDir + @"\Microservices";
            string strMicroserviceDir = OSP.TargetDir + @"\Microservices";
            
            string strAdapter = strMicroserviceDir + @"\Adapters\Ntcip1204Adapter";
            DeletePathRecursively(strAdapter, true);
        }

        public void OmniaNTCIP1204Adapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia NTCIP1204Adapter Uninstall actions START");

            // Backing up before unregistering and deleting keeps the folder available to copy.
            // Deletion comes last, after the service entry is gone.
            OmniaNTCIP1204Adapter_BackupBeforeUninstall();

            OmniaNTCIP1204Adapter_UnregisterWinServices();

            OmniaNTCIP1204Adapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia NTCIP1204Adapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }



        /// <summary>
        /// Same contract as the NTCIP1204Adapter check, here for IVRIDispatcherAdapter.zip. It
        /// returns true on success or when there is no zip, false on failure, and shows a dialog
        /// and throws InstallException when asked to report failures.
        /// </summary>
        public bool OmniaIVRIDispatcherAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRes = true;

            // Unregistering first means the IVRIDispatcherAdapter service is not registered while
            // its files are being replaced.
            OmniaIVRIDispatcherAdapter_UnregisterWinServices();
            
            try
            {
                string strProductNameSetup = OSP.TargetDir + @"\Microservices";
                string strProductTargetInstallationFolder = OSP.TargetDir + @"\Microservices";
                string strProductZip = strProductTargetInstallationFolder + @"\Adapters";
                string strFileZip = strProductZip + @"\IVRIDispatcherAdapter.zip";

                List<string> listZip = new List<string>();
                listZip.Add(strFileZip);

                foreach (string strFile in listZip)
                {
                    if (File.Exists(strFile))
                    {
                        // The archive is extracted into Microservices\Adapters, the zip's own
                        // folder. A false return marks the check as failed but lets the loop
                        // continue.
                        if (!UnZipFiles(strFile, Path.GetDirectoryName(strFile), null, false))
                        {
                            bRes = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and absorbed. The caller sees only the boolean unless
                // reporting was requested.
                bRes = false;
                string strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", e.Message);
                Log(strMsg);
            };

            if (bShowMessageAndThrowException && !bRes)
            {
                string strMsgErr = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMsgErr, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMsgErr);

            }
            return bRes;
        }

        /// <summary>
        /// Only the step count is wanted. The size is computed into a local lDim that is then
        /// dropped.
        /// </summary>
        public void OmniaIVRIDispatcherAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaIVRIDispatcherAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        public void OmniaIVRIDispatcherAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // The step count restarts at zero, and the root must end with a separator because
            // Microservices is appended directly.
            iStep = 0;
            string strProductNameSetup = strOmniaNetDirRoot + @"Microservices";


            GetDimAndStep(strProductNameSetup, ref lDim, ref iStep);

        }

        public string OmniaIVRIDispatcherAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {

            string strBackupRoot = GetBackupDir(iInstallationType);

            // The date and backup root are stored in OSP, and the root also goes to the registry,
            // before any copying starts. The root is returned for log archiving.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupRoot;
            OSP.SetBackupDirInRegistry();
            Log("---------------------------------------------------------------------------------------");

            string strSrcDir = "";
            string strDstDir = "";

            string strProductOmniaNetDir = OSP.TargetDir + @"Microservices";
            string strBackupOmniaNetDir = strBackupRoot + @"\Microservices";

            // Source and destination mirror each other under
            // Microservices\Adapters\IVRIDispatcherAdapter. This is the pair UpdateActions
            // compares on the next install.
            strSrcDir = strProductOmniaNetDir + @"\Adapters\IVRIDispatcherAdapter";
            strDstDir = strBackupOmniaNetDir + @"\Adapters\IVRIDispatcherAdapter";

            CopyDirectory(strSrcDir, strDstDir);

            return strBackupRoot;
        }
        public void OmniaIVRIDispatcherAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            // Only an existing installation is backed up. A new installation just logs a line.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupRoot = OmniaIVRIDispatcherAdapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");
                if (bNewInstall == false)
                {
                    // Log files named with an underscore followed by
                    // MS_IVRID_ADAPTER_SETUP_PRODUCT_LOG are moved out of the
                    // IVRIDispatcherAdapter custom-action folder into the backup root.
                    string strPathSetupLog = OSP.TargetDir + @"Installer\OmniaSetupIVRIDispatcherAdapterCustomActions";
                    string strFilterType = string.Format("*_{0}", MS_IVRID_ADAPTER_SETUP_PRODUCT_LOG);

                    MoveFileTypeFromDirectory(strPathSetupLog, strBackupRoot, strFilterType, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }


        public void OmniaIVRIDispatcherAdapter_SetUpdateInfo(bool bNewInstall)
        {
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // The registry timestamp comes from _dtStartOperation, the same value
                // BackupResources uses. Both record when the operation started, not when the write
                // happened.
                string strProductCurrentDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.LastProductUpdateDate = strProductCurrentDate;
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        private void OmniaIVRIDispatcherAdapter_UnregisterWinServices()
        {
            Log(string.Format("IVRIDispatcherAdapter Services uninstall"));

            string strPathSetupLog = OSP.TargetDir + @"Installer";
            // The service name passed here is the same one RegisterService uses below, which keeps
            // the two calls paired.
            UnregisterService("IVRIDispatcherAdapter", strPathSetupLog);
        }
        private void OmniaIVRIDispatcherAdapter_RegisterWinServices()
        {
            Log(string.Format("IVRIDispatcherAdapter Services Install"));

            string strPathSetupLog = OSP.TargetDir + @"Installer";


            string strProductTargetInstallationFolder = OSP.TargetDir;

            string strTargetDir = strProductTargetInstallationFolder + @"Microservices";
            string strMicroserviceFolder = strTargetDir + @"\Adapters";
            string strAppFolder = strMicroserviceFolder + @"\IVRIDispatcherAdapter";
            string strAppExeNameDrv = strAppFolder + @"\IVRIDispatcherAdapter.exe";

            // Without IVRIDispatcherAdapter.exe there is no service: both registration and
            // recovery options are skipped.
            if (File.Exists(strAppExeNameDrv))
            {
                RegisterService("IVRIDispatcherAdapter", "Omnia Microservice - IVRIDispatcherAdapter",
                    "Omnia Microservice IVRIDispatcherAdapter Service", strAppExeNameDrv);
                RegisterService_SetRecoveryOptionsDefault("IVRIDispatcherAdapter");
            }

        }
        /// <summary>
        /// Updates the json files: comparison between target settings and backup settings
        /// </summary>
        /// <param name="strIniTargetDirectory">Target directory</param>
        /// <param name="strIniBackupDirectory">Backup directory</param>
        /// <param name="strFilter">Filter for choosing the file</param>
        public void UpdateFileConfigJsonIVRIDispatcherAdapter(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // A missing backup or target folder ends the method after a log line, with no
            // exception and no copying.
            if (!Directory.Exists(strIniBackupDirectory))
            {
                string strMsg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strMsg);
            }
            else if (!Directory.Exists(strIniTargetDirectory))
            {
                // Should never appear, Wix installs all the necessary files
                string strMsg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                Log(strMsg);
            }
            else
            {
                FileConfigJsonDataParser oFileConfigJsonDataParser;
                FileConfigJsonDataCompareResults oFileConfigJsonDataCompareResults;
                try
                {
                    oFileConfigJsonDataParser = new FileConfigJsonDataParser();
                    oFileConfigJsonDataCompareResults = oFileConfigJsonDataParser.Compare(
                                 strIniTargetDirectory, strIniBackupDirectory, strFilter);
                    Log(oFileConfigJsonDataCompareResults.GetStringInfo());
                    // Because the handler is attached after Compare, only copy-time notifications
                    // are forwarded to HandleNotify_JsonLogEvent.
                    oFileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;

                    if (oFileConfigJsonDataCompareResults != null)
                    {
                        oFileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                    }
                }
                catch (Exception ex)
                {
                    // Comparison or copy errors are logged with their message and not rethrown, so
                    // the commit continues.
                    Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                }
            }
        }

        public void OmniaIVRIDispatcherAdapter_UpdateActions()
        {
            Log("Update actions");
            // Upgrade detection depends on the registry entry that BackupResources wrote during
            // the earlier uninstall.
            bool bHasBackupDir = OSP.GetBackupDirFromRegistry();
            if (bHasBackupDir)   // If backup dir exists => it is an upgrade
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strBackupOmniaNetDir = OSP.BackupDir + @"\Microservices\Adapters";
                    string strProductOmniaNetDir = OSP.TargetDir + @"Microservices\Adapters";

                    string strProductOmniaNetDirDrv = strProductOmniaNetDir + @"\IVRIDispatcherAdapter";
                    string strBackupOmniaNetDirDrv = strBackupOmniaNetDir + @"\IVRIDispatcherAdapter";
                    // The folder pair is the installed IVRIDispatcherAdapter and its backup,
                    // compared with the *settings.json filter.
                    UpdateFileConfigJsonIVRIDispatcherAdapter(strProductOmniaNetDirDrv, strBackupOmniaNetDirDrv, "*settings.json");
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

        private void OmniaIVRIDispatcherAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // An empty or missing folder gets a warning, and nothing is replaced.
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {

                // The recursive search picks up every *settings.json in the adapter tree.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string filename in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", filename));

                       
                        // This adapter receives the broker type, the broker address and its own
                        // REST interface address. Unlike NTCIP1204Adapter, it is not given the
                        // Redis or Omnia server values.
                        ReplaceInFile(filename, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(filename, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                        ReplaceInFile(filename, DEFAULT_IVRID_RESTIF_IP, OSP.IVRIDRestInterfaceIP);

                        Log(string.Format("End of the {0} file setting", filename));
                    }
                    catch (Exception e)
                    {
                        // The full exception text is logged for the failing file, and the loop
                        // moves on to the next one.
                        string strMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}",
                            filename, e.ToString());
                        Log(strMsg);
                    }

                }// foreach                           
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        private void OmniaIVRIDispatcherAdapter_SetFileConfig()
        {
            // The path built is TargetDir + Microservices\Adapters\IVRIDispatcherAdapter.
            string strProductTargetInstallationFolder = OSP.TargetDir + @"Microservices";

            string strMicroserviceFolder = strProductTargetInstallationFolder + @"\Adapters";
            string strAppFolder = strMicroserviceFolder + @"\IVRIDispatcherAdapter";
            OmniaIVRIDispatcherAdapter_SetFileJsonConfig(strAppFolder);
        }

        public void OmniaIVRIDispatcherAdapter_CommitActions()
        {
            // Same commit order as NTCIP1204Adapter: configure the files, register the service,
            // then merge from the backup on an upgrade.
            OmniaIVRIDispatcherAdapter_SetFileConfig();
            OmniaIVRIDispatcherAdapter_RegisterWinServices();

            OmniaIVRIDispatcherAdapter_UpdateActions();
        }

        public void OmniaIVRIDispatcherAdapter_DeleteWorkingDirectories()
        {
            string strOmniaProduct = OSP.TargetDir + @"\Microservices";
            string strMicroserviceDir = OSP.TargetDir + @"\Microservices";
            
            string strAdapter = strMicroserviceDir + @"\Adapters\IVRIDispatcherAdapter";

            // Deletes the IVRIDispatcherAdapter folder recursively. Sibling adapters under
            // Adapters are left untouched.
            DeletePathRecursively(strAdapter, true);
        }

        public void OmniaIVRIDispatcherAdapter_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia IVRIDispatcherAdapter Uninstall actions START");

            // Backup must precede deletion. Reversing the order would leave nothing to copy into
            // the backup root.
            OmniaIVRIDispatcherAdapter_BackupBeforeUninstall();

            OmniaIVRIDispatcherAdapter_UnregisterWinServices();

            OmniaIVRIDispatcherAdapter_DeleteWorkingDirectories();
            

            Log("OMNIA Platform Installer - Omnia IVRIDispatcherAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }



        /// <summary>
        /// Same pattern for AcyclicaAdapter.zip. A missing zip still yields true, and failures are
        /// reported only when the flag is set.
        /// </summary>
        public bool OmniaAcyclicaAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRes = true;

            // The AcyclicaAdapter service is unregistered before its files are extracted.
            OmniaAcyclicaAdapter_UnregisterWinServices();
            try
            {
                string strProductTargetInstallationFolder = OSP.TargetDir + @"\Microservices";
                string strProductZip = strProductTargetInstallationFolder + @"\Adapters";
                string strFileZip = strProductZip + @"\AcyclicaAdapter.zip";

                List<string> listZip = new List<string>();
                listZip.Add(strFileZip);

                foreach (string strFile in listZip)
                {
                    if (File.Exists(strFile))
                    {
                        // Extraction goes into Microservices\Adapters. A false return clears bRes.
                        if (!UnZipFiles(strFile, Path.GetDirectoryName(strFile), null, false))
                        {
                            bRes = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                bRes = false;
                string strMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", e.Message);
                Log(strMsg);
            };

            if (bShowMessageAndThrowException && !bRes)
            {
                string strMsgErr = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMsgErr, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMsgErr);

            }
            return bRes;
        }

  

        public string OmniaAcyclicaAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {

            // As with the other adapters, the backup root and start date are stored before the
            // copy, and the root is returned so the uninstall step can move logs into it.
            string strBackupRoot = GetBackupDir(iInstallationType);

            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupRoot;
            // Because the registry write comes first, a later UpdateActions finds this root even
            // if the copy below fails part way.
            OSP.SetBackupDirInRegistry();
            Log("---------------------------------------------------------------------------------------");

            string strSrcDir = "";
            string strDstDir = "";

            string strProductOmniaNetDir = OSP.TargetDir + @"Microservices";
            string strBackupOmniaNetDir = strBackupRoot + @"\Microservices";

            strSrcDir = strProductOmniaNetDir +@"\Adapters\AcyclicaAdapter";
            // The Acyclica folder is copied to <backup
            // root>\Microservices\Adapters\AcyclicaAdapter, the path that UpdateActions compares
            // against.
            strDstDir = strBackupOmniaNetDir + @"\Adapters\AcyclicaAdapter";
            
            CopyDirectory (strSrcDir, strDstDir);
            
            return strBackupRoot;
        }
        public void OmniaAcyclicaAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            // A backup is made only when the installation type is not NEW_INSTALLATION.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strBackupRoot = OmniaAcyclicaAdapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");
                if (bNewInstall == false)
                {
                    // Acyclica setup logs matching an underscore followed by
                    // MS_ACYC_ADAPTER_SETUP_PRODUCT_LOG are moved into the backup root.
                    string strPathSetupLog = OSP.TargetDir + @"Installer\OmniaSetupAcyclicaAdapterCustomActions";
                    string strFilterType = string.Format("*_{0}", MS_ACYC_ADAPTER_SETUP_PRODUCT_LOG);

                    MoveFileTypeFromDirectory(strPathSetupLog, strBackupRoot, strFilterType, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }


        public void OmniaAcyclicaAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // The timestamp is written to the registry only for an installation that is not new.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                string strProductCurrentDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.LastProductUpdateDate = strProductCurrentDate;
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        private void OmniaAcyclicaAdapter_UnregisterWinServices()
        {
            Log(string.Format("Acyclica Adapter Microservices uninstall"));

            string strPathSetupLog = OSP.TargetDir + @"Installer";
            // The service name AcyclicaAdapter must match the name used at registration for the
            // unregister to find it.
            UnregisterService("AcyclicaAdapter", strPathSetupLog);
        }
        private void OmniaAcyclicaAdapter_RegisterWinServices()
        {
            Log(string.Format("Omnia Acyclica Adapter Services Install"));

            string strPathSetupLog = OSP.TargetDir + @"Installer";


            string strProductTargetInstallationFolder = OSP.TargetDir;

            string strTargetDir = strProductTargetInstallationFolder + @"Microservices";
            string strMicroserviceFolder = strTargetDir + @"\Adapters";
            string strAppFolder = strMicroserviceFolder + @"\AcyclicaAdapter";
            string strAppExeNameDrv = strAppFolder + @"\AcyclicaAdapter.exe";

            // Registration and recovery options depend on AcyclicaAdapter.exe being present after
            // extraction.
            if (File.Exists(strAppExeNameDrv))
            {
                RegisterService("AcyclicaAdapter", "Omnia Microservice - AcyclicaAdapter",
                    "Omnia Microservice AcyclicaAdapter Service", strAppExeNameDrv);
                RegisterService_SetRecoveryOptionsDefault("AcyclicaAdapter");
            }

        }

        /// <summary>
        /// Updates the json files: comparison between target settings and backup settings
        /// </summary>
        /// <param name="strIniTargetDirectory">Target directory</param>
        /// <param name="strIniBackupDirectory">Backup directory</param>
        /// <param name="strFilter">Filter for choosing the file</param>
        public void UpdateFileConfigJsonAcyclica(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // The backup folder is checked before the target folder. Either missing folder only
            // produces a log line.
            if (!Directory.Exists(strIniBackupDirectory))
            {
                string strMsg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strMsg);
            }
            else if (!Directory.Exists(strIniTargetDirectory))
            {
                // Should never appear, Wix installs all the necessary files
                string strMsg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                Log(strMsg);
            }
            else
            {
                FileConfigJsonDataParser oFileConfigJsonDataParser;
                FileConfigJsonDataCompareResults oFileConfigJsonDataCompareResults;
                try
                {
                    oFileConfigJsonDataParser = new FileConfigJsonDataParser();
                    oFileConfigJsonDataCompareResults = oFileConfigJsonDataParser.Compare(
                                 strIniTargetDirectory, strIniBackupDirectory, strFilter);
                    Log(oFileConfigJsonDataCompareResults.GetStringInfo());
                    // Attaching the handler here forwards only the copy's notifications, not
                    // anything Compare raised.
                    oFileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;

                    if (oFileConfigJsonDataCompareResults != null)
                    {
                        oFileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                    }
                }
                catch (Exception ex)
                {
                    Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                }
            }
        }
        public void OmniaAcyclicaAdapter_UpdateActions()
        {
            Log("Update actions");
            // A stored backup directory means an upgrade. Otherwise nothing is merged.
            bool bHasBackupDir = OSP.GetBackupDirFromRegistry();
            if (bHasBackupDir)   // If backup dir exists => it is an upgrade
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    string strBackupOmniaNetDir = OSP.BackupDir + @"\Microservices\Adapters";
                    string strProductOmniaNetDir = OSP.TargetDir + @"Microservices\Adapters";

                    string strProductOmniaNetDirDrv = strProductOmniaNetDir + @"\AcyclicaAdapter";
                    string strBackupOmniaNetDirDrv = strBackupOmniaNetDir + @"\AcyclicaAdapter";
                    // Compares the installed AcyclicaAdapter settings files with their backed-up
                    // copies.
                    UpdateFileConfigJsonAcyclica(strProductOmniaNetDirDrv, strBackupOmniaNetDirDrv, "*settings.json");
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


        private void OmniaAcyclicaAdapter_SetFileJsonConfig(string strTargetDir)
        {
            // Works only on a non-empty, existing folder. Otherwise it logs a warning.
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {

                // All *settings.json files under the Acyclica folder, at any depth, are processed.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json",SearchOption.AllDirectories);
                foreach (string filename in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", filename));

                        // Acyclica settings also receive database connection values. The database
                        // server name placeholder is replaced first.
                        ReplaceInFile(filename, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                        // With no SQL Server instance name configured, the combined placeholder
                        // DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE is replaced by the IP
                        // alone, so the instance part vanishes from the file. The verbatim @"\\"
                        // is two backslashes, which is how one backslash is written inside a JSON
                        // string. With a name configured, the IP and instance placeholders are
                        // filled separately and the backslashes between them stay.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            ReplaceInFile(filename, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(filename, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(filename, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);

                        }
                        // The remaining replacements fill the Omnia and Mistic database names. The
                        // DEFAULT_NEO_ placeholders take the PostGreSQL server address, port and
                        // database name.
                        ReplaceInFile(filename, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(filename, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);
                        ReplaceInFile(filename, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(filename, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(filename, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);
                        // Redis and broker values are filled last, as for the other adapters.
                        ReplaceInFile(filename, DEFAULT_REDIS_IP, OSP.RedisIP);

                        ReplaceInFile(filename, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(filename, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                        Log(string.Format("End of the {0} file setting", filename));




                    }
                    catch (Exception e)
                    {
                        // A failing file is logged with its full exception text, and the other
                        // files are still processed.
                        string strMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}",
                            filename, e.ToString());
                        Log(strMsg);
                    }

                }// foreach                           
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        private void OmniaAcyclicaAdapter_SetFileConfig()
        {
            // The path built is TargetDir + Microservices\Adapters\AcyclicaAdapter.
            string strProductTargetInstallationFolder = OSP.TargetDir + @"Microservices";

            string strMicroserviceFolder = strProductTargetInstallationFolder  + @"\Adapters";
            string strAppFolder = strMicroserviceFolder + @"\AcyclicaAdapter";
            OmniaAcyclicaAdapter_SetFileJsonConfig(strAppFolder);
        }

        public void OmniaAcyclicaAdapter_CommitActions()
        {
            // Configure the files, register the service, then merge the backed-up settings on an
            // upgrade, so the merge runs after the placeholders are filled.
            OmniaAcyclicaAdapter_SetFileConfig();
            OmniaAcyclicaAdapter_RegisterWinServices();
            OmniaAcyclicaAdapter_UpdateActions();
        }




 
        #endregion public section

        #region private section

        #endregion private section
    }
}
