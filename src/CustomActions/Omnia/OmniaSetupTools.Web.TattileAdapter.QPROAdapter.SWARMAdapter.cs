/*
 * Installs, updates and uninstalls parts of a deployment rooted at OSP.TargetDir: two web parts
 * (Web and WebCommons), whose web applications and application pools are removed on uninstall, and
 * three adapter microservices registered as services. For each adapter, the install path is
 * CheckUnzip to extract its zip, then CommitActions to fill settings placeholders, register the
 * service and merge settings from an earlier backup. The uninstall path backs up the adapter
 * folder, unregisters the service and deletes the folder. Backup and update share state through
 * OSP: BackupResources saves the backup folder to the registry, and UpdateActions reads it back to
 * find the old settings. Several steps catch exceptions and log them through base.Log instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Configuration.Install;
using System.IO.Pipes;
using System.Data.SqlClient;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region Omnia Web and Web Commons

        /// <summary>
        /// Unregister application pool and web application
        /// </summary>
        private void OmniaWebCommonsUnregisterAppPoolAndWebApp()
        {
            // TargetDir is joined to folder names with no separator added, so these paths land
            // inside it only when it ends with one. With TargetDir "C:\Apps\" this gives
            // "C:\Apps\WebCommons".
            string strOmniaNetDirRoot = OSP.TargetDir;
            // The web application and its pool are removed twice, once under the pool name "AP -
            // OmniaWebCommons" and once under "AP - Omnia Web Commons", so either spelling gets
            // cleared. In each pair the application is removed before the pool it is tied to.
            string strWebCommonsInstallDir = strOmniaNetDirRoot + "WebCommons";
            // Remove web application
            base.WSM.RemoveApplication("WebCommons", strWebCommonsInstallDir, "AP - OmniaWebCommons");
            // Remove application pool
            base.WSM.RemoveApplicationPool("AP - OmniaWebCommons");
            // Remove web application
            base.WSM.RemoveApplication("WebCommons", strWebCommonsInstallDir, "AP - Omnia Web Commons");
            // Remove application pool
            base.WSM.RemoveApplicationPool("AP - Omnia Web Commons");
        }

        /// <summary>
        /// Unregister application pool and web application
        /// </summary>
        private void OmniaWebUnregisterAppPoolAndWebApp()
        {
            // The root application "Omnia" and its pool "AP - Omnia Web" are removed first. The
            // two child applications "Omnia/WebDesktopApp" and "Omnia/WebServicesApp" follow; both
            // are tied to the same pool name and to subfolders of the Web folder.
            string strOmniaNetDirRoot = OSP.TargetDir;
            string strWebInstallDir = strOmniaNetDirRoot + "Web";
            // Child folders need a leading backslash because strWebInstallDir has no trailing
            // separator. With TargetDir "C:\Apps\" this yields "C:\Apps\Web\WebDesktopApp".
            string strWebDesktopAppInstallDir = strWebInstallDir + @"\WebDesktopApp";
            string strWebServicesAppInstallDir = strWebInstallDir + @"\WebServicesApp";

            // Remove web application
            base.WSM.RemoveApplication("Omnia", strWebInstallDir, "AP - Omnia Web");
            // Remove application pool
            base.WSM.RemoveApplicationPool("AP - Omnia Web");
            // Remove web application
            base.WSM.RemoveApplication("Omnia/WebDesktopApp", strWebDesktopAppInstallDir, "AP - Omnia Web");
            // Remove web application
            base.WSM.RemoveApplication("Omnia/WebServicesApp", strWebServicesAppInstallDir, "AP - Omnia Web");
        }

        /// <summary>
        /// Delete working directories
        /// </summary>
        private void OmniaWebDeleteWorkingDirectories()
        {
            // Only the Web install folder is listed; removing what lies beneath it is left to
            // base.DeleteWorkingDirectories.
            List<string> WorkingDirectoriesToDelete = new List<string>();

            string strOmniaNetDirRoot = OSP.TargetDir;                  
            string strWebInstallDir = strOmniaNetDirRoot + "Web";
                       
            WorkingDirectoriesToDelete.Add(strWebInstallDir);

            base.DeleteWorkingDirectories(WorkingDirectoriesToDelete);
        }

        /// <summary>
        /// Delete working directories
        /// </summary>
        private void OmniaWebCommonsDeleteWorkingDirectories()
        {
            // The list mixes two zip files with two folders, and all four go to one
            // base.DeleteWorkingDirectories call. The zips sit inside the Web folder, while the
            // extracted folders sit beside it under TargetDir.
            List<string> WorkingDirectoriesToDelete = new List<string>();

            string strOmniaNetDirRoot = OSP.TargetDir;
            string strWebCommonsInstallDir = strOmniaNetDirRoot + "WebCommons";
            string strWebUtilityInstallDir = strOmniaNetDirRoot + "WebUtility";
            // Same value as strOmniaNetDirRoot + "Web", built again from OSP.TargetDir. With
            // TargetDir "C:\Apps\" the zips resolve to "C:\Apps\Web\WebCommons.zip" and
            // "C:\Apps\Web\WebUtility.zip".
            string strWebInstallDir = OSP.TargetDir + "Web";
            string strWebCommonsZip = strWebInstallDir + @"\WebCommons.zip";
            string strWebUtilityZip = strWebInstallDir + @"\WebUtility.zip";
                       
            // The zip paths are added before the folders, so the list is handed over in that
            // order.
            WorkingDirectoriesToDelete.Add(strWebCommonsZip);
            WorkingDirectoriesToDelete.Add(strWebUtilityZip);
            WorkingDirectoriesToDelete.Add(strWebCommonsInstallDir);
            WorkingDirectoriesToDelete.Add(strWebUtilityInstallDir);

            base.DeleteWorkingDirectories(WorkingDirectoriesToDelete);
        }
        
        private void OmniaWebUnregisterWinServices()
        {
        }
                
        /// <summary>
        /// OmniaWebBackupBeforeUninstall runs before anything is removed. The Web folder is deleted
        /// last, after the application and pool removal, because deleting it earlier would leave
        /// nothing in place for the earlier steps.
        /// </summary>
        public void OmniaWebUninstallActions()
        {
            base.Log("---------------------------------------------------------------------------------------");
            base.Log("OMNIA Platform Installer - Omnia Web Uninstall actions START");
            OmniaWebBackupBeforeUninstall();
            OmniaWebUnregisterAppPoolAndWebApp();
            OmniaWebUnregisterWinServices();
            OmniaWebDeleteWorkingDirectories();
            base.Log("OMNIA Platform Installer - Omnia Web Uninstall actions END");
            base.Log("---------------------------------------------------------------------------------------");
        }
        
        /// <summary>
        /// This uninstall has no backup step and only logs that fact. The web applications and
        /// pools are removed before the zips and extracted folders are deleted.
        /// </summary>
        public void OmniaWebCommonsUninstallActions()
        {
            base.Log("---------------------------------------------------------------------------------------");
            base.Log("OMNIA Platform Installer - Omnia Web Commons Uninstall actions START");
            base.Log("Web Commons no backup to be performed");
            OmniaWebCommonsUnregisterAppPoolAndWebApp();
            OmniaWebCommonsDeleteWorkingDirectories();
            base.Log("OMNIA Platform Installer - Omnia Web Commons Uninstall actions END");
            base.Log("---------------------------------------------------------------------------------------");
        }

        #endregion
                
        /// <summary>
        /// Returns true only when the drive holding _osp.TargetDir reports strictly more than
        /// 1073741824 bytes (1024 × 1024 × 1024) available. A drive with exactly that amount free
        /// returns false.
        /// </summary>
        public bool OmniaCheckFreeSpace()
        {
            bool bResult = false;            
            // The DriveInfo constructor throws, rather than this method returning false, when the
            // path does not name a valid drive. AvailableFreeSpace reflects the space usable by
            // the current user, so disk quotas can lower it below the drive's total free space.
            DriveInfo driveInfoDef = new DriveInfo(_osp.TargetDir);
            long freeDriveSpaceDef = driveInfoDef.AvailableFreeSpace;
            if (freeDriveSpaceDef > 1073741824) // > 1 GB
                {
                    bResult = true;
                }
            return bResult;            
        }

        #region Tattile Adapter
        /// <summary>
        /// Unregisters the adapter service, then extracts TattileAdapter.zip into the Adapters
        /// folder that holds it. Returns true when the zip is absent or extracts cleanly, and false
        /// when extraction reports failure or throws. When bShowMessageAndThrowException is set, a
        /// false result instead shows an error box and raises InstallException, so the caller never
        /// receives false.
        /// </summary>
        public bool OmniaTattileAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Starts as true so that a missing zip counts as success; only a failed or throwing
            // extraction turns it false.
            bool bRet = true;
            // Try to unregister services and skip exceptions (if any)
            OmniaTattileAdapter_UnregisterWinServices();

            //
            string strProductOmniaNetDirRoot = OSP.TargetDir + "\\Microservices";

            // Exceptions raised while building paths, checking the file or extracting are caught
            // here. Only their message is logged, and the result becomes false.
            try
            {
                //unzip installed resources
                string strProductInstallDir = OSP.TargetDir + "\\Microservices";
                string strProductInstallSubDir = strProductInstallDir + "\\Adapters";
                // The zip is looked for in Microservices\Adapters under TargetDir.
                string strProductInstallResource = strProductInstallSubDir + "\\TattileAdapter.zip";

                // Unzip Tattile Adapter
                List<string> ProductInstallResourceDirs = new List<string>();
                ProductInstallResourceDirs.Add(strProductInstallResource);

                // Each listed archive is extracted into the folder that contains it, taken from
                // Path.GetDirectoryName. A listed file that does not exist is skipped and does not
                // affect the result.
                foreach (string strsName in ProductInstallResourceDirs)
                {
                    if (File.Exists(strsName))
                    {
                        if (!base.UnZipFiles(strsName, Path.GetDirectoryName(strsName), null, false))
                        {
                            bRet = false;
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                bRet = false;
                string strLogError = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                base.Log(strLogError);                
            }

            //
            if (bShowMessageAndThrowException && bRet == false)
            {
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                // The message box blocks until it is dismissed; then InstallException carries the
                // same text out to the caller.
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }
        
            return bRet;
        }

        /// <summary>
        /// Returns only the step count. lDim starts at -1 and is passed by reference, but its final
        /// value is dropped when this method returns.
        /// </summary>
        public void OmniaTattileAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaTattileAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// iStep is reset to 0 before the base GetDimAndStep runs, so a caller's earlier count
        /// never carries over. strOmniaNetDirRoot is joined to "Microservices" without a separator,
        /// so "C:\Apps\" gives "C:\Apps\Microservices".
        /// </summary>
        public void OmniaTattileAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // Init backups
            iStep = 0;
            string strProductInstallDir = strOmniaNetDirRoot + @"Microservices";
            GetDimAndStep(strProductInstallDir, ref lDim, ref iStep);
        }

        /// <summary>
        /// Picks a backup folder for the installation type and records it in OSP and the registry.
        /// It then copies only the TattileAdapter folder into a matching Microservices\Adapters
        /// path inside that folder. The folder is returned so the caller can move log files into
        /// the same place.
        /// </summary>
        public string OmniaTattileAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);

            // Update registry entries (if applicable)
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");            
            // The saved backup folder is what OmniaTattileAdapter_UpdateActions later reads
            // through GetBackupDirFromRegistry. LastProductUpdateDate above is taken from the
            // start time of the current operation, in day/month/year 24-hour form.
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            base.Log("---------------------------------------------------------------------------------------");
        
            string strProductInstallDir = OSP.TargetDir + @"Microservices";
            string strProductInstallDirBk = strBackupDir + @"\Microservices";

            // With TargetDir "C:\Apps\" and backup folder "D:\Bk", the copy runs from
            // "C:\Apps\Microservices\Adapters\TattileAdapter" to
            // "D:\Bk\Microservices\Adapters\TattileAdapter".
            string strProductAdapterDir = strProductInstallDir + @"\Adapters\TattileAdapter";
            string strProductAdapterDirBk = strProductInstallDirBk + @"\Adapters\TattileAdapter";

            base.CopyDirectory(strProductAdapterDir, strProductAdapterDirBk);
            return strBackupDir;
        }
        
        /// <summary>
        /// Backs up the adapter only when GetInstallationType reports something other than a new
        /// installation. bNewInstall is fixed at false here, so after the backup the inner check
        /// always passes and the matching log files are moved into the backup folder.
        /// </summary>
        public void OmniaTattileAdapter_BackupBeforeUninstall()
        {
            // For backup
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Backup
                string strBackupDir = OmniaTattileAdapter_BackupResources(iInstallationType);

                base.Log("************* End Backup **************");

                // Backup on going in another file
                if (!bNewInstall)
                {
                    string strLogPath = OSP.TargetDir + @"Installer\OmniaSetupTattileAdapterCustomActions";
                    // The pattern is "*_" followed by the product log name, so it matches every
                    // file whose name ends with an underscore plus that name, whatever prefix
                    // comes before.
                    string strTypeFileName = string.Format(@"*_{0}", MS_TAT_ADAPTER_SETUP_PRODUCT_LOG);
                    base.MoveFileTypeFromDirectory(strLogPath, strBackupDir, strTypeFileName, true);
                }
            }
            else
            {
                base.Log("New installation - no backup to be performed");
            }
        
        }

        /// <summary>
        /// Writes the last-update time to the registry only when GetInstallationType does not
        /// classify the installation as new. For a new installation it only logs, and the registry
        /// is left untouched.
        /// </summary>
        public void OmniaTattileAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // For backup
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Update registry entries (if applicable)
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();               
            }
            else
            {
                base.Log("New installation - no update time will be inserted in the registry");
            }
        }

        /// <summary>
        /// Removes the service registered as "TattileAdapter", passing the Installer folder under
        /// TargetDir to the base method. CheckUnzip calls this before extracting, and the uninstall
        /// path calls it before deleting the adapter folder.
        /// </summary>
        private void OmniaTattileAdapter_UnregisterWinServices()
        {            
            base.Log(string.Format("TattileAdapter Services uninstall"));            
            string strInstallerDir = OSP.TargetDir + "Installer";            
            base.UnregisterService("TattileAdapter", strInstallerDir);
        }

        /// <summary>
        /// Registers the service only if TattileAdapter.exe exists under
        /// Microservices\Adapters\TattileAdapter. When the file is missing, nothing is registered
        /// and nothing is logged beyond the opening line. After registering, the default recovery
        /// options are applied to the same service name.
        /// </summary>
        private void OmniaTattileAdapter_RegisterWinServices()
        {
            base.Log(string.Format("TattileAdapter Services Install"));
            string strInstallerDir = OSP.TargetDir + "Installer";            
            string strProductInstallDir = OSP.TargetDir;
            string strProductInstallBin = strProductInstallDir + @"Microservices";
                                    
            //SERVICES - TattileAdapter
            string strProductInstallBinSub = strProductInstallBin + @"\Adapters";
            string strProductInstallBinSubFile = strProductInstallBinSub + @"\TattileAdapter";
            string strProductInstallBinSub_Service_TattileAdapter_ExecutablePath = strProductInstallBinSubFile + @"\TattileAdapter.exe";
            if (File.Exists(strProductInstallBinSub_Service_TattileAdapter_ExecutablePath))
            {
                // TattileAdapterSvc
                base.RegisterService("TattileAdapter", "Omnia Microservice - TattileAdapter", "Omnia Microservice TattileAdapter Service", strProductInstallBinSub_Service_TattileAdapter_ExecutablePath);
                base.RegisterService_SetRecoveryOptionsDefault("TattileAdapter");
            }
        
        }

        /// <summary>
        /// Merges settings from an earlier backup into the freshly installed files. Both folders
        /// must exist, and the backup folder is checked first, so if both are missing only the
        /// backup message is logged. Any exception from comparing or copying is logged with its
        /// message and swallowed, so the install goes on.
        /// </summary>
        public void UpdateFileConfigJsonTattileAdapter(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigJsonDataParser = new FileConfigJsonDataParser();
                        // Compare receives the target folder, the backup folder and strFilter; its
                        // summary is logged before anything is copied.
                        FileConfigJsonDataCompareResults fileConfigJsonDataCompareResults = fileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        base.Log(fileConfigJsonDataCompareResults.GetStringInfo());
                        // The log handler is attached before CopyBackupDirDataToTargetDirData, so
                        // notifications raised during the copy reach the installer log.
                        fileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                        //
                        if (fileConfigJsonDataCompareResults != null)
                        {
                            fileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        base.Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strLogError = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    base.Log(strLogError);
                }
            }
            else
            {
                string strLogError = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                base.Log(strLogError);
            }
        }

        /// <summary>
        /// Reads back the backup folder that OmniaTattileAdapter_BackupResources stored in the
        /// registry. A failed read is treated as a new installation, and a blank value is logged
        /// and skipped. Otherwise the adapter's settings files are merged from the backup copy into
        /// the installed folder.
        /// </summary>
        public void OmniaTattileAdapter_UpdateActions()
        {
            base.Log("Update actions");
            bool bBackupDirOK = OSP.GetBackupDirFromRegistry();
            if (bBackupDirOK)
            {
                // Check if backup folder[inside installation packet] is the right one
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // Load configuration from backup and write in the default one.
                    string strProductInstallDirBk = OSP.BackupDir + @"\Microservices\Adapters";
                    string strProductInstallDir = OSP.TargetDir + @"Microservices\Adapters";

                    // TattileAdapter
                    string strProductAdapterInstallDir = strProductInstallDir + @"\TattileAdapter";
                    string strProductAdapterInstallDirBk = strProductInstallDirBk + @"\TattileAdapter";
                    // The filter "*settings.json" matches any file name ending in settings.json,
                    // so "appsettings.json" matches as well as "settings.json" itself.
                    UpdateFileConfigJsonTattileAdapter(strProductAdapterInstallDir, strProductAdapterInstallDirBk, "*settings.json");
                }
                else
                {
                    base.Log("Backup directory not defined");
                }
            }
            else
            {
                base.Log("New installation - no update action will be performed");
            }
        }

        /// <summary>
        /// Searches strTargetDir and every subfolder for files ending in settings.json and replaces
        /// default placeholder values with the values held in OSP. An empty path or a missing
        /// folder only logs a warning. A null path passes the empty-string test but fails
        /// Directory.Exists, so it is also only logged.
        /// </summary>
        private void OmniaTattileAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] strsFiles = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string strFile in strsFiles)
                {
					// Each file has its own try block, so a failure on one file is logged with the
					// full exception text and the loop moves on to the next file.
					try
                                            {
                                                base.Log(string.Format("Set {0} file", strFile));                        
                                                // The Redis, broker type, broker address and REST
                                                // interface placeholders are replaced one call at a
                                                // time, in this order.
                                                base.ReplaceInFile(strFile, DEFAULT_REDIS_IP, OSP.RedisIP);
                                                base.ReplaceInFile(strFile, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                                                base.ReplaceInFile(strFile, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                                                base.ReplaceInFile(strFile, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                                                base.Log(string.Format("End of the {0} file setting", strFile));
                                            }
                                            catch (Exception ex)
                                            {
                                                string strLogError = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strFile, ex.ToString());
                                                base.Log(strLogError);
                                            }

                }
            }
            else
            {
                base.Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        private void OmniaTattileAdapter_SetFileConfig()
        {        
            // Points the placeholder pass at the installed TattileAdapter folder under
            // Microservices\Adapters.
            string strProductInstallDir = OSP.TargetDir + @"Microservices";
            string strProductInstallDirAdapter = strProductInstallDir + @"\Adapters";


            // TattileAdapter
            string strAdapterInstallDir = strProductInstallDirAdapter + @"\TattileAdapter";
            OmniaTattileAdapter_SetFileJsonConfig(strAdapterInstallDir);
        }
        
        /// <summary>
        /// Placeholders are filled first, the service is registered next, and the backup merge runs
        /// last, so whatever the merge copies from the backup is applied on top of the freshly
        /// substituted files.
        /// </summary>
        public void OmniaTattileAdapter_CommitActions()
        {
            OmniaTattileAdapter_SetFileConfig();
            OmniaTattileAdapter_RegisterWinServices();
            OmniaTattileAdapter_UpdateActions();
        }
        
        /// <summary>
        /// Removes the whole TattileAdapter folder under Microservices\Adapters.
        /// TattileAdapter.zip, one level up in Adapters, is not on this path.
        /// </summary>
        public void OmniaTattileAdapter_DeleteWorkingDirectories()
        {
            string strProductInstallDir = OSP.TargetDir + @"\Microservices";
            string strMicroservicesDir = OSP.TargetDir + @"\Microservices";
            string stTatAdapterInstallDir = strMicroservicesDir + @"\Adapters\TattileAdapter";
            base.DeletePathRecursively(stTatAdapterInstallDir, true);
        }

        /// <summary>
        /// The backup runs before the service is unregistered and the folder deleted, because the
        /// deletion removes the very folder that OmniaTattileAdapter_BackupResources copies.
        /// </summary>
        public void OmniaTattileAdapter_UninstallActions()
        {
            base.Log("---------------------------------------------------------------------------------------");
            base.Log("OMNIA Platform Installer - Omnia TattileAdapter Uninstall actions START");        
            OmniaTattileAdapter_BackupBeforeUninstall();
            OmniaTattileAdapter_UnregisterWinServices();
            OmniaTattileAdapter_DeleteWorkingDirectories();        
            base.Log("OMNIA Platform Installer - Omnia TattileAdapter Uninstall actions END");
            base.Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region QPRO Adapter
        /// <summary>
        /// Same flow as the other adapters' CheckUnzip, here for QproAdapter.zip. The service is
        /// unregistered and the zip is extracted in place if present. A failure either returns
        /// false or, when bShowMessageAndThrowException is true, shows an error box and throws
        /// InstallException.
        /// </summary>
        public bool OmniaQPROAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRet = true;
            // Try to unregister services and skip exceptions (if any)
            OmniaQPROAdapter_UnregisterWinServices();

            //
            string strProductOmniaNetDirRoot = OSP.TargetDir + "\\Microservices";

            try
            {
                //unzip installed resources
                string strProductInstallDir = OSP.TargetDir + "\\Microservices";
                string strProductInstallSubDir = strProductInstallDir + "\\Adapters";
                string strProductInstallResource = strProductInstallSubDir + "\\QproAdapter.zip";

                // Unzip QPRO Adapter
                List<string> ProductInstallResourceDirs = new List<string>();
                ProductInstallResourceDirs.Add(strProductInstallResource);

                foreach (string strsName in ProductInstallResourceDirs)
                {
                    // A missing zip is not an error here; bRet drops to false only when UnZipFiles
                    // returns false or something throws.
                    if (File.Exists(strsName))
                    {
                        if (!base.UnZipFiles(strsName, Path.GetDirectoryName(strsName), null, false))
                        {
                            bRet = false;
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace. The settings pass
                // further down logs the full exception instead.
                bRet = false;
                string strLogError = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                base.Log(strLogError);                
            }

            //
            if (bShowMessageAndThrowException && bRet == false)
            {
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }
        
            return bRet;
        }

        /// <summary>
        /// Wrapper for callers that need only the step count; the size comes back in a local and is
        /// discarded.
        /// </summary>
        public void OmniaQPROAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaQPROAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// iStep is zeroed first so the count starts clean; the base GetDimAndStep then works on
        /// strOmniaNetDirRoot + "Microservices".
        /// </summary>
        public void OmniaQPROAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // Init backups
            iStep = 0;
            string strProductInstallDir = strOmniaNetDirRoot + @"Microservices";
            GetDimAndStep(strProductInstallDir, ref lDim, ref iStep);
        }

        /// <summary>
        /// Here the Adapters segment is already part of both base paths, so the copy lands in
        /// "&lt;backup&gt;\Microservices\Adapters\QPROAdapter". The source and destination still
        /// mirror each other below TargetDir and the backup folder.
        /// </summary>
        public string OmniaQPROAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);

            // Update registry entries (if applicable)
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");            
            // Keeping the folder in both OSP and the registry lets OmniaQPROAdapter_UpdateActions
            // find where the old settings were copied.
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            base.Log("---------------------------------------------------------------------------------------");
        
            string strProductInstallDir = OSP.TargetDir + @"Microservices\Adapters";
            string strProductInstallDirBk = strBackupDir + @"\Microservices\Adapters";

            string strProductAdapterDir = strProductInstallDir + @"\QPROAdapter";
            string strProductAdapterDirBk = strProductInstallDirBk + @"\QPROAdapter";

            base.CopyDirectory(strProductAdapterDir, strProductAdapterDirBk);
            return strBackupDir;
        }
        
        /// <summary>
        /// Copies nothing for a new installation. Otherwise it backs up the adapter folder and
        /// moves the log files matching "*_" plus the product log name from
        /// Installer\OmniaSetupQPROAdapterCustomActions into the backup folder.
        /// </summary>
        public void OmniaQPROAdapter_BackupBeforeUninstall()
        {
            // For backup
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Backup
                string strBackupDir = OmniaQPROAdapter_BackupResources(iInstallationType);

                base.Log("************* End Backup **************");

                // Backup on going in another file
                if (!bNewInstall)
                {
                    string strLogPath = OSP.TargetDir + @"Installer\OmniaSetupQPROAdapterCustomActions";
                    string strTypeFileName = string.Format(@"*_{0}", MS_QPRO_ADAPTER_SETUP_PRODUCT_LOG);
                    base.MoveFileTypeFromDirectory(strLogPath, strBackupDir, strTypeFileName, true);
                }
            }
            else
            {
                base.Log("New installation - no backup to be performed");
            }
        
        }

        /// <summary>
        /// bNewInstall is forwarded to GetInstallationType, which decides whether the update
        /// timestamp is written; only installations that are not new touch the registry.
        /// </summary>
        public void OmniaQPROAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // For backup
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Update registry entries (if applicable)
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();               
            }
            else
            {
                base.Log("New installation - no update time will be inserted in the registry");
            }
        }

        /// <summary>
        /// The service name "QPROAdapter" matches the name used by
        /// OmniaQPROAdapter_RegisterWinServices, so both methods act on the same service.
        /// </summary>
        private void OmniaQPROAdapter_UnregisterWinServices()
        {            
            base.Log(string.Format("QPROAdapter Services uninstall"));            
            string strInstallerDir = OSP.TargetDir + "Installer";            
            base.UnregisterService("QPROAdapter", strInstallerDir);
        }

        /// <summary>
        /// The executable is QproAdapter.exe inside the QPROAdapter folder. Registration and
        /// recovery options are both skipped when it is absent, for instance when the zip was never
        /// extracted.
        /// </summary>
        private void OmniaQPROAdapter_RegisterWinServices()
        {
            base.Log(string.Format("QPROAdapter Services Install"));
            string strInstallerDir = OSP.TargetDir + "Installer";            
            string strProductInstallDir = OSP.TargetDir;
            string strProductInstallBin = strProductInstallDir + @"Microservices";
                                    
            //SERVICES - QPROAdapter
            string strProductInstallBinSub = strProductInstallBin + @"\Adapters";
            string strProductInstallBinSubFile = strProductInstallBinSub + @"\QPROAdapter";
            string strProductInstallBinSub_Service_QPROAdapter_ExecutablePath = strProductInstallBinSubFile + @"\QproAdapter.exe";
            if (File.Exists(strProductInstallBinSub_Service_QPROAdapter_ExecutablePath))
            {
                // QPROAdapterSvc
                base.RegisterService("QPROAdapter", "Omnia Microservice - QPROAdapter", "Omnia Microservice QPROAdapter Service", strProductInstallBinSub_Service_QPROAdapter_ExecutablePath);
                base.RegisterService_SetRecoveryOptionsDefault("QPROAdapter");
            }
        
        }

        /// <summary>
        /// Same flow as the other adapters' merge methods: the backup folder is checked, then the
        /// target, then the files are compared using strFilter. The summary is logged and backup
        /// data is copied into the target, and any exception is logged and not rethrown.
        /// </summary>
        public void UpdateFileConfigJsonQPRO(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigJsonDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults fileConfigJsonDataCompareResults = fileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        base.Log(fileConfigJsonDataCompareResults.GetStringInfo());
                        fileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                        //
                        if (fileConfigJsonDataCompareResults != null)
                        {
                            fileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        base.Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strLogError = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    base.Log(strLogError);
                }
            }
            else
            {
                string strLogError = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                base.Log(strLogError);
            }
        }

        /// <summary>
        /// Looks up the saved backup folder. When it is set and non-blank, "*settings.json" files
        /// from &lt;backup&gt;\Microservices\Adapters\QPROAdapter are merged into the installed
        /// QPROAdapter folder.
        /// </summary>
        public void OmniaQPROAdapter_UpdateActions()
        {
            base.Log("Update actions");
            bool bBackupDirOK = OSP.GetBackupDirFromRegistry();
            if (bBackupDirOK)
            {
                // Check if backup folder[inside installation packet] is the right one
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // Load configuration from backup and write in the default one.
                    string strProductInstallDirBk = OSP.BackupDir + @"\Microservices\Adapters";
                    // With TargetDir "C:\Apps\" and a saved backup "D:\Bk", the target becomes
                    // "C:\Apps\Microservices\Adapters\QPROAdapter" and the source
                    // "D:\Bk\Microservices\Adapters\QPROAdapter".
                    string strProductInstallDir = OSP.TargetDir + @"Microservices\Adapters";

                    // QPROAdapter
                    string strProductAdapterInstallDir = strProductInstallDir + @"\QPROAdapter";
                    string strProductAdapterInstallDirBk = strProductInstallDirBk + @"\QPROAdapter";
                    UpdateFileConfigJsonQPRO(strProductAdapterInstallDir, strProductAdapterInstallDirBk, "*settings.json");
                }
                else
                {
                    base.Log("Backup directory not defined");
                }
            }
            else
            {
                base.Log("New installation - no update action will be performed");
            }
        }

        /// <summary>
        /// Fills placeholders in every settings file under strTargetDir, including nested folders,
        /// with the database, PostgreSQL, Redis and REST interface values from OSP. An error on one
        /// file is logged, and the next file is still processed.
        /// </summary>
        private void OmniaQPROAdapter_SetFileJsonConfig(string strTargetDir)
        {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir))
            {
                string[] strsFiles = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string strFile in strsFiles)
                {
					try
                                            {
                                                base.Log(string.Format("Set {0} file", strFile));                        
                                                // The server name placeholder is replaced before the
                                                // address and instance placeholders. Each call works
                                                // on the file as the previous call left it.
                                                base.ReplaceInFile(strFile, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                                                // With no SQL Server instance name, the combined
                                                // placeholder (address, two backslash characters,
                                                // instance) is replaced by the address alone, so the
                                                // connection names the default instance. JSON writes
                                                // one backslash as two, which is why the C# literal
                                                // "\\\\" sits between the parts. With an instance
                                                // name, the address and instance are replaced
                                                // separately and the separator stays.
                                                if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                                                {
                                                    base.ReplaceInFile(strFile, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                                                }
                                                else
                                                {
                                                    base.ReplaceInFile(strFile, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                                                    base.ReplaceInFile(strFile, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                                                }
                                                base.ReplaceInFile(strFile, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                                                base.ReplaceInFile(strFile, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);
                                                // The three PostgreSQL placeholders are address,
                                                // port and database name; the port is substituted as
                                                // text, like every other value here.
                                                base.ReplaceInFile(strFile, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                                                base.ReplaceInFile(strFile, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                                                base.ReplaceInFile(strFile, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);
                                                base.ReplaceInFile(strFile, DEFAULT_REDIS_IP, OSP.RedisIP);
                                                base.ReplaceInFile(strFile, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                                                base.Log(string.Format("End of the {0} file setting", strFile));
                                            }
                                            catch (Exception ex)
                                            {
                                                string strLogError = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strFile, ex.ToString());
                                                base.Log(strLogError);
                                            }

                }
            }
            else
            {
                base.Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        private void OmniaQPROAdapter_SetFileConfig()
        {        
            // Targets only the QPROAdapter folder under Microservices\Adapters.
            string strProductInstallDir = OSP.TargetDir + @"Microservices";
            string strProductInstallDirAdapter = strProductInstallDir + @"\Adapters";


            // QPROAdapter
            string strAdapterInstallDir = strProductInstallDirAdapter + @"\QPROAdapter";
            OmniaQPROAdapter_SetFileJsonConfig(strAdapterInstallDir);
        }
        
        /// <summary>
        /// Runs the same three steps in the same order as the other adapter's CommitActions:
        /// placeholders, service registration, then the merge of backed-up settings.
        /// </summary>
        public void OmniaQPROAdapter_CommitActions()
        {
            OmniaQPROAdapter_SetFileConfig();
            OmniaQPROAdapter_RegisterWinServices();
            OmniaQPROAdapter_UpdateActions();
        }
        
        /// <summary>
        /// Deletes the QPROAdapter folder and all it contains; QproAdapter.zip in the parent
        /// Adapters folder is not on this path.
        /// </summary>
        public void OmniaQPROAdapter_DeleteWorkingDirectories()
        {
            string strMicroservicesDir = OSP.TargetDir + @"\Microservices";
            string stQPRODInstallDir = strMicroservicesDir + @"\Adapters\QPROAdapter";
            base.DeletePathRecursively(stQPRODInstallDir, true);
        }

        /// <summary>
        /// Uninstall order: back up the adapter folder and logs, unregister the service, then
        /// delete the folder the backup was taken from.
        /// </summary>
        public void OmniaQPROAdapter_UninstallActions()
        {
            base.Log("---------------------------------------------------------------------------------------");
            base.Log("OMNIA Platform Installer - Omnia QPROAdapter Uninstall actions START");        
            OmniaQPROAdapter_BackupBeforeUninstall();
            OmniaQPROAdapter_UnregisterWinServices();
            OmniaQPROAdapter_DeleteWorkingDirectories();        
            base.Log("OMNIA Platform Installer - Omnia QPROAdapter Uninstall actions END");
            base.Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region Swarm Adapter
        /// <summary>
        /// Extracts SwarmAdapter.zip next to itself after removing any registered SWARMAdapter
        /// service. It returns the same true-or-false result as the other adapters' CheckUnzip and
        /// can turn a failure into an error dialog plus InstallException.
        /// </summary>
        public bool OmniaSWARMAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRet = true;
            // Try to unregister services and skip exceptions (if any)
            OmniaSWARMAdapter_UnregisterWinServices();

            //
            string strProductOmniaNetDirRoot = OSP.TargetDir + "\\Microservices";

            try
            {
                //unzip installed resources
                string strProductInstallDir = OSP.TargetDir + "\\Microservices";
                string strProductInstallSubDir = strProductInstallDir + "\\Adapters";
                string strProductInstallResource = strProductInstallSubDir + "\\SwarmAdapter.zip";

                // Unzip Swarm Adapter
                List<string> ProductInstallResourceDirs = new List<string>();
                ProductInstallResourceDirs.Add(strProductInstallResource);

                foreach (string strsName in ProductInstallResourceDirs)
                {
                    if (File.Exists(strsName))
                    {
                        // The zip is extracted into its own folder, Microservices\Adapters.
                        // Registration later finds SwarmAdapter\SwarmAdapter.exe only if the
                        // archive places that folder there.
                        if (!base.UnZipFiles(strsName, Path.GetDirectoryName(strsName), null, false))
                        {
                            bRet = false;
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                bRet = false;
                string strLogError = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                base.Log(strLogError);                
            }

            //
            if (bShowMessageAndThrowException && bRet == false)
            {
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                // The throw happens only after the dialog is closed, so an unattended run stays
                // blocked at the dialog until someone dismisses it.
                throw new InstallException(strMessage);
            }
        
            return bRet;
        }

        /// <summary>
        /// lDim is a throwaway local set to -1; only iStep reaches the caller.
        /// </summary>
        public void OmniaSWARMAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaSWARMAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// Same reset-then-measure steps as the other adapters: iStep goes to 0, then the base
        /// method works on the Microservices folder under strOmniaNetDirRoot.
        /// </summary>
        public void OmniaSWARMAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // Init backups
            iStep = 0;
            string strProductInstallDir = strOmniaNetDirRoot + @"Microservices";
            GetDimAndStep(strProductInstallDir, ref lDim, ref iStep);
        }

        /// <summary>
        /// The backup folder is written to OSP and the registry before CopyDirectory runs, so the
        /// registry already points at that folder when the copy starts.
        /// </summary>
        public string OmniaSWARMAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {
            string strBackupDir = GetBackupDir(iInstallationType);

            // Update registry entries (if applicable)
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");            
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            base.Log("---------------------------------------------------------------------------------------");
        
            string strProductInstallDir = OSP.TargetDir + @"Microservices\Adapters";
            string strProductInstallDirBk = strBackupDir + @"\Microservices\Adapters";

            string strProductAdapterDir = strProductInstallDir + @"\SwarmAdapter";
            string strProductAdapterDirBk = strProductInstallDirBk + @"\SwarmAdapter";

            base.CopyDirectory(strProductAdapterDir, strProductAdapterDirBk);
            return strBackupDir;
        }
        
        /// <summary>
        /// The installation type is computed with bNewInstall false, and that same value drives the
        /// log move. For every installation that is not new, the SWARM custom-action logs go into
        /// the backup folder next to the adapter copy.
        /// </summary>
        public void OmniaSWARMAdapter_BackupBeforeUninstall()
        {
            // For backup
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Backup
                string strBackupDir = OmniaSWARMAdapter_BackupResources(iInstallationType);

                base.Log("************* End Backup **************");

                // Backup on going in another file
                if (!bNewInstall)
                {
                    string strLogPath = OSP.TargetDir + @"Installer\OmniaSetupSWARMAdapterCustomActions";
                    string strTypeFileName = string.Format(@"*_{0}", MS_SWARM_ADAPTER_SETUP_PRODUCT_LOG);
                    base.MoveFileTypeFromDirectory(strLogPath, strBackupDir, strTypeFileName, true);
                }
            }
            else
            {
                base.Log("New installation - no backup to be performed");
            }
        
        }

        /// <summary>
        /// Only installations that are not new get the operation start time written to the registry
        /// as the last update.
        /// </summary>
        public void OmniaSWARMAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // For backup
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Update registry entries (if applicable)
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();               
            }
            else
            {
                base.Log("New installation - no update time will be inserted in the registry");
            }
        }

        /// <summary>
        /// Called from OmniaSWARMAdapter_CheckUnzip before extraction; the base method receives the
        /// Installer folder under TargetDir.
        /// </summary>
        private void OmniaSWARMAdapter_UnregisterWinServices()
        {            
            base.Log(string.Format("SWARMAdapter Services uninstall"));            
            string strInstallerDir = OSP.TargetDir + "Installer";            
            base.UnregisterService("SWARMAdapter", strInstallerDir);
        }

        /// <summary>
        /// With TargetDir "C:\Apps\" the executable is looked for at
        /// "C:\Apps\Microservices\Adapters\SwarmAdapter\SwarmAdapter.exe". The service is
        /// registered as "SWARMAdapter" with its own display name and description.
        /// </summary>
        private void OmniaSWARMAdapter_RegisterWinServices()
        {
            base.Log(string.Format("SWARMAdapter Services Install"));
            string strInstallerDir = OSP.TargetDir + "Installer";            
            string strProductInstallDir = OSP.TargetDir;
            string strProductInstallBin = strProductInstallDir + @"Microservices";
                                    
            //SERVICES - SwarmAdapter
            string strProductInstallBinSub = strProductInstallBin + @"\Adapters";
            string strProductInstallBinSubFile = strProductInstallBinSub + @"\SwarmAdapter";
            string strProductInstallBinSub_Service_SWARMAdapter_ExecutablePath = strProductInstallBinSubFile + @"\SwarmAdapter.exe";
            if (File.Exists(strProductInstallBinSub_Service_SWARMAdapter_ExecutablePath))
            {
                // SWARMAdapterSvc
                base.RegisterService("SWARMAdapter", "Omnia Microservice - SWARMAdapter", "Omnia Microservice SWARMAdapter Service", strProductInstallBinSub_Service_SWARMAdapter_ExecutablePath);
                base.RegisterService_SetRecoveryOptionsDefault("SWARMAdapter");
            }
        
        }

        /// <summary>
        /// The backup folder is checked first, then the target. Each missing folder gets its own
        /// log line naming the path, and in that case nothing is compared or copied.
        /// </summary>
        public void UpdateFileConfigJsonSWARM(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser fileConfigJsonDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults fileConfigJsonDataCompareResults = fileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        base.Log(fileConfigJsonDataCompareResults.GetStringInfo());
                        fileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;
                        //
                        if (fileConfigJsonDataCompareResults != null)
                        {
                            fileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        base.Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strLogError = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    base.Log(strLogError);
                }
            }
            else
            {
                string strLogError = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                base.Log(strLogError);
            }
        }

        /// <summary>
        /// Reads the backup folder recorded at backup time. When it is present and non-blank,
        /// SwarmAdapter settings files are merged from the backup copy into the installed folder.
        /// </summary>
        public void OmniaSWARMAdapter_UpdateActions()
        {
            base.Log("Update actions");
            bool bBackupDirOK = OSP.GetBackupDirFromRegistry();
            if (bBackupDirOK)
            {
                // Check if backup folder[inside installation packet] is the right one
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // Load configuration from backup and write in the default one.
                    string strProductInstallDirBk = OSP.BackupDir + @"\Microservices\Adapters";
                    string strProductInstallDir = OSP.TargetDir + @"Microservices\Adapters";

                    // SwarmAdapter
                    string strProductAdapterInstallDir = strProductInstallDir + @"\SwarmAdapter";
                    string strProductAdapterInstallDirBk = strProductInstallDirBk + @"\SwarmAdapter";
                    // The filter passed here is "*settings.json", so a file such as "logging.json"
                    // in the same folder does not match it.
                    UpdateFileConfigJsonSWARM(strProductAdapterInstallDir, strProductAdapterInstallDirBk, "*settings.json");
                }
                else
                {
                    base.Log("Backup directory not defined");
                }
            }
            else
            {
                base.Log("New installation - no update action will be performed");
            }
        }
        #endregion
    }
}
