/*
 * Installer steps for four Windows services: the SNAPS, HERE and Survision adapters under
 * Microservices\Adapters, and the WCM service directly under OSP.TargetDir. Most services have a
 * CheckUnzip step that unregisters the service and expands its zip, and a CommitActions step that
 * rewrites default tokens in config files, registers the service and then merges settings from the
 * last backup. UninstallActions backs up, unregisters and deletes the service folder. The methods
 * share state through OSP and _dtStartOperation. The backup methods store OSP.BackupDir with
 * SetBackupDirInRegistry, and the update actions call GetBackupDirFromRegistry before reading
 * OSP.BackupDir to find the backup copy to merge from.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Configuration.Install;
using System.Windows.Forms;

using System.Data.OleDb;

using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
#region New Omnia SNAPS Adapter installation methods

        /// <summary>
        /// Walks every *settings.json under strTargetDir and swaps the default REST interface,
        /// Redis and broker tokens for the values held in OSP. Each file has its own try/catch, so
        /// a failure in one file is logged and the loop moves on to the next.
        /// </summary>
        private void OmniaSNAPSAdapter_SetFileJsonConfig(string strTargetDir)
        {

            // An empty path and a path that does not exist both fall through to the warning. A
            // null path does too, because Directory.Exists returns false for null.
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                // The pattern matches any name ending in settings.json, such as appsettings.json
                // as well as settings.json. AllDirectories also picks up copies in nested folders.
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string fileName in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", fileName));

                        // The replacements run one after another on the same file. Each call is
                        // given a default token and the OSP value that takes its place.
                        ReplaceInFile(fileName, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                        ReplaceInFile(fileName, DEFAULT_REDIS_IP, OSP.RedisIP);


                        ReplaceInFile(fileName, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(fileName, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        Log(string.Format("End of the {0} file setting", fileName));
                    }
                    catch (Exception objException)
                    {
                        // Exception.ToString is logged here, so the stack trace is included,
                        // whereas the CheckUnzip and compare handlers log only the Message.
                        string strMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", fileName, objException.ToString());
                        Log(strMessage);
                    }
                }
            }
            else
            {
                // Nothing is written in this case and no exception is raised, so the commit
                // carries on to service registration.
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// The path is built with no separator before "Microservices", so OSP.TargetDir has to end
        /// with a backslash. For example, C:\App\ gives C:\App\Microservices\Adapters\SNAPSAdapter.
        /// </summary>
        private void OmniaSNAPSAdapter_SetFileConfig()
        {

            string strMicroserviceRootFolder = OSP.TargetDir + "Microservices";
            string strAdapterServicesFolder = strMicroserviceRootFolder + @"\Adapters";
            string strSNAPSAdapterFolder = strAdapterServicesFolder + "\\SNAPSAdapter";

            OmniaSNAPSAdapter_SetFileJsonConfig(strSNAPSAdapterFolder);            

        }

        /// <summary>
        /// Function that manages the commit operations (after Installation)
        /// </summary>
        public void OmniaSNAPSAdapter_CommitActions()
        {

            // Token replacement runs before the service is registered, and the update actions run
            // last, after both the file and service steps.
            OmniaSNAPSAdapter_SetFileConfig();

            OmniaSNAPSAdapter_RegisterWinServices();

            OmniaSNAPSAdapter_UpdateActions();

        }

        /// <summary>
        /// Funzione che esegue le operaioni di cancellazione nelle directory di installazione (dopo la UI di verifica dati Omnia)
        /// </summary>
        public void OmniaSNAPSAdapter_DeleteWorkingDirectories()
        {
            // The root folder here starts with a backslash. With TargetDir C:\App\ the folder to
            // remove becomes C:\App\\Microservices\Adapters\SNAPSAdapter.
            string strMicroserviceRootFolder = OSP.TargetDir + @"\Microservices";
            string strAdapterServicesFolder = OSP.TargetDir + @"\Microservices";
            string strSNAPSAdapterFolder = strAdapterServicesFolder + @"\Adapters\SNAPSAdapter";

            // The whole adapter folder is removed, including any settings files that were written
            // there during commit.
            DeletePathRecursively(strSNAPSAdapterFolder, true);
        }

        #endregion

        #region Omnia SNAPS Adapter Uninstallation methods
        /// <summary>
        /// Function that manages any uninstall operation
        /// </summary>
        public void OmniaSNAPSAdapter_UninstallActions()
        {
            // Uninstall order matters. The backup has to read the adapter folder before
            // DeleteWorkingDirectories removes it, and the service is unregistered between those
            // two steps.
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia SNAPSAdapter Uninstall actions START");

            OmniaSNAPSAdapter_BackupBeforeUninstall();
            OmniaSNAPSAdapter_UnregisterWinServices();

            OmniaSNAPSAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia SNAPSAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region Omnia HEREAdapter Service Methods

        /// <summary>
        /// Method to check Unzip
        /// </summary>
        /// <returns></returns>
        public bool OmniaHEREAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // bReturn starts as true, so a zip file that is not present counts as success rather
            // than as a failure.
            bool bReturn = true; string strMessage = string.Empty;
            // The unregister call sits outside the try block. An exception it throws therefore
            // leaves the method directly and skips the message box and the InstallException.
            OmniaHEREAdapter_UnregisterWinServices();
            try
            {
                string strMicroserviceRootFolder = OSP.TargetDir + @"\Microservices";
                string strAdapterServicesFolder = strMicroserviceRootFolder + @"\Adapters";
                // The zip sits in the Adapters folder. Path.GetDirectoryName gives that same
                // folder, so the archive is expanded beside itself.
                string strHEREAdapterSetupFile = strAdapterServicesFolder + "\\HereAdapter.zip";

                // The list holds a single entry. A missing file is skipped and leaves bReturn
                // unchanged.
                List<string> files = new List<string> { strHEREAdapterSetupFile };
                foreach (string file in files)
                {
                    if (File.Exists(file))
                    {
                        // A false result from UnZipFiles marks the whole check as failed, but the
                        // loop still goes on to any remaining entries.
                        if (!UnZipFiles(file, Path.GetDirectoryName(file), null, false))
                        {
                            bReturn = false;
                        }
                    }
                }

            }
            catch (Exception objException)
            {
                // Exceptions from path building or unzipping are turned into a false result, and
                // only their Message is logged.
                bReturn = false;
                strMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", objException.Message);
                Log(strMessage);
            }
            // The caller chooses whether a failure is silent. With the flag set, the user sees a
            // dialog, and then an InstallException carries the failure up to the installer.
            if ((bShowMessageAndThrowException) && (!bReturn))
            {
                string strInformationDetails = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strInformationDetails, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strInformationDetails);
            }

            return bReturn;
        }



        /// <summary>
        /// Function to Backup HereAdapter folder
        /// </summary>
        /// <param name="iInstallationType"></param>
        /// <returns></returns>
        public string OmniaHEREAdapter_BackupResources(InstallationType iInstallationType)
        {
            // GetBackupDir picks the backup folder from the installation type. The folder is
            // written to OSP and the registry before anything is copied.
            string strNewBackupDir = GetBackupDir(iInstallationType);

            // The timestamp comes from _dtStartOperation rather than the current time, so every
            // step in one run records the same value, formatted as day/month/year with a 24-hour
            // clock.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strNewBackupDir;
            // OmniaHEREAdapter_UpdateActions later reads this value back through
            // GetBackupDirFromRegistry to find where to merge settings from.
            OSP.SetBackupDirInRegistry();
            Log("---------------------------------------------------------------------------------------");


            // The backup mirrors the layout Microservices\Adapters\HereAdapter under the new
            // backup folder. This is the same relative path that OmniaHEREAdapter_UpdateActions
            // builds from OSP.BackupDir.
            string strMicroserviceRootFolder = OSP.TargetDir + @"Microservices\Adapters";
            string strMicroserviceBackupFolder = strNewBackupDir + @"\Microservices\Adapters";

            string fileName = strMicroserviceRootFolder + @"\HereAdapter";
            string bkfileName = strMicroserviceBackupFolder + @"\HereAdapter";

            CopyDirectory(fileName, bkfileName);
            




            // The folder is returned so the caller can move installer logs into the same backup.
            return strNewBackupDir;
        }

        /// <summary>
        /// Function that performs backup operations when current installation is an update to previous one
        /// </summary>
        public void OmniaHEREAdapter_BackupBeforeUninstall()
        {


            // bNewInstall is never changed in this method, so the log move below runs every time a
            // backup is taken.
            bool bNewInstall = false;

            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Anything other than NEW_INSTALLATION leads to a backup.
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                #region Old Installation
                //Backup up resources, if the installation is not new OR there's an installed instance

                string strNewBackupDir = OmniaHEREAdapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                if (!bNewInstall)
                {
                    // Files in Installer\OmniaSetupHEREAdapterCustomActions whose names end in "_"
                    // followed by MS_HEREA_ADAPTER_SETUP_PRODUCT_LOG are moved into the new backup
                    // folder.
                    string strLogSourceDir = OSP.TargetDir + "Installer" +
                        "\\" + "OmniaSetupHEREAdapterCustomActions";
                    string strFilterFileLog = "*" + "_" + MS_HEREA_ADAPTER_SETUP_PRODUCT_LOG;
                    MoveFileTypeFromDirectory(strLogSourceDir, strNewBackupDir, strFilterFileLog, true);
                }
                #endregion
            }
            else
            {
                #region New Installation
                // On a new installation there is nothing to copy, and OSP.BackupDir and the
                // registry are left as they are.
                Log("New installation - no backup to be performed");
                #endregion
            }
        }


        /// <summary>
        /// Structure that sets registry keys in case we are performing an update - called at the end of the installation process
        /// </summary>
        public void OmniaHEREAdapter_SetUpdateInfo(bool bNewInstall)
        {

            // Unlike the backup method, this one takes bNewInstall from its caller, so the caller
            // decides how GetInstallationType is asked.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);


            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                //If installation is not new, proceed

                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                // The registry timestamp is written only for updates. It uses the same
                // _dtStartOperation format as the backup.
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                #region New Installation
                Log("New installation - no update time will be inserted in the registry");
                #endregion
            }

        }



        /// <summary>
        /// Function that unregister Win Services Installed
        /// </summary>
        private void OmniaHEREAdapter_UnregisterWinServices()
        {
            //Init Var
            Log(string.Format("HEREAdapter  Microservices uninstall"));
            // The name "HEREAdapter" must match the name given to RegisterService, or the wrong
            // service would be removed.
            string strInstallerPath = OSP.TargetDir + "Installer";

            //Unregister HEREAdapter service
            UnregisterService("HEREAdapter", strInstallerPath);

           

        }

        /// <summary>
        /// Function that Register WinServices Installed
        /// </summary>
        private void OmniaHEREAdapter_RegisterWinServices()
        {
            //Init Var
            Log(string.Format("Omnia HERE Adapter Service Install"));
            // The exe path is TargetDir + Microservices\Adapters\HereAdapter\HereAdapter.exe, so
            // TargetDir again needs a trailing backslash.
            string strInstallerPath = OSP.TargetDir + "Installer";
            string strMicroserviceRootFolder = OSP.TargetDir + "Microservices";
            string strAdapterServicesFolder = strMicroserviceRootFolder + @"\Adapters";

            //HEREAdapter service
            string strHEREAdapterFolder = strAdapterServicesFolder + "\\HereAdapter";
            string strHEREAdapterExe = strHEREAdapterFolder + "\\HereAdapter.exe";
            // Registration and recovery options are applied only when the executable is present.
            // If it is missing, nothing is logged and commit continues.
            if (File.Exists(strHEREAdapterExe))
            {
                //Register and Run HEREAdapter service

                RegisterService("HEREAdapter", "Omnia Microservice - HERE Adapter", "Omnia Microservice for HEREAdapter service", strHEREAdapterExe);

                //Set Recovery Setting of HEREAdapter service
                RegisterService_SetRecoveryOptionsDefault("HEREAdapter");
            }
        }
        /// <summary>
        /// Residual function for the HERE Adapter JSON file updates
        /// Function for the New SERVER Json comparer
        /// </summary>
        /// <param name="strIniTargetDirectory"></param>
        /// <param name="strIniBackupDirectory"></param>
        public void UpdateFileConfigJsonHERE(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {

            // Both folders must exist. The backup folder is checked first, and each missing case
            // logs its own path and returns without comparing.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser objFileConfigJsonDataParser = new FileConfigJsonDataParser();
                        // The first argument is the freshly installed folder and the second is the
                        // backup. strFilter limits which files are compared, e.g.
                        // "*settings.json".
                        FileConfigJsonDataCompareResults objCompareResults = objFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(objCompareResults.GetStringInfo());


                        // The handler is attached after Compare and after the summary is logged.
                        // Only events raised by the copy below reach HandleNotify_JsonLogEvent.
                        objCompareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (objCompareResults != null)
                        {
                            // Data from the backup side is written into the target side, on top of
                            // the values set during token replacement.
                            objCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception objException)
                    {
                        // Parse, compare and copy failures are logged and not rethrown, so a
                        // failed merge does not stop the commit.
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", objException.Message));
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
        /// Runs only when GetBackupDirFromRegistry returns true and OSP.BackupDir is not blank.
        /// Otherwise it logs and returns, which is the path taken on a new install.
        /// </summary>
        public void OmniaHEREAdapter_UpdateActions()
        {
            Log("Update actions");


            if (OSP.GetBackupDirFromRegistry())
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    #region Microservices - New Install

                    // strMicroInstAdapterSourceDir is the installed folder under TargetDir and is
                    // passed as the target. strMicroInstAdapterDestDir is the backup copy and is
                    // passed as the backup.
                    string strMicroservicesDir = OSP.BackupDir + @"\Microservices\Adapters";
                    string strMicroTargetDir = OSP.TargetDir + @"Microservices\Adapters";
                    string strMicroInstAdapterSourceDir = strMicroTargetDir + @"\HereAdapter";
                    string strMicroInstAdapterDestDir = strMicroservicesDir + @"\HereAdapter";

                    UpdateFileConfigJsonHERE(strMicroInstAdapterSourceDir, strMicroInstAdapterDestDir, "*settings.json");

                    #endregion
                  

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
        #region Omnia HEREAdapter Service New Installation Methods

        /// <summary>
        /// Function to set HEREAdapter settings.json file
        /// </summary>
        private void OmniaHEREAdapter_SetFileJsonConfig(string strTargetDir)
        {

            // Rewrites the database connection tokens in every *settings.json under the
            // HereAdapter folder. The per-file try/catch and the warning on a missing folder
            // behave as in the SNAPS version.
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string fileName in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", fileName));

                        ReplaceInFile(fileName, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        // With no SQL Server instance name, the combined token "ip\\instance" is
                        // replaced by the IP alone, so the instance part disappears. Otherwise the
                        // IP and instance tokens are replaced separately and the separator stays.
                        // For example, host dbhost with instance SQL01 gives dbhost\\SQL01, and
                        // host dbhost with no instance gives dbhost.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            // The verbatim @"\\" is two backslash characters, which is how a
                            // single backslash is written inside a JSON string, so the token
                            // matches the file text.
                            ReplaceInFile(fileName, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(fileName, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(fileName, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // The remaining tokens are replaced one by one: the two database names,
                        // then the three PostGreSQL values.
                        ReplaceInFile(fileName, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(fileName, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        ReplaceInFile(fileName, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(fileName, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(fileName, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        Log(string.Format("End of the {0} file setting", fileName));
                    }
                    catch (Exception objException)
                    {
                        string strMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", fileName, objException.ToString());
                        Log(strMessage);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Function to set HEREAdapter Configuration files
        /// </summary>
        private void OmniaHEREAdapter_SetFileConfig()
        {
            // Same folder as the backup, update and delete methods use, but built without a
            // leading backslash. TargetDir must therefore end with one.
            string strMicroserviceRootFolder = OSP.TargetDir + "Microservices";
            string strAdapterServicesFolder = strMicroserviceRootFolder + @"\Adapters";
            string strHEREAdapterFolder = strAdapterServicesFolder + "\\HereAdapter";

            OmniaHEREAdapter_SetFileJsonConfig(strHEREAdapterFolder);
        }

        /// <summary>
        /// Function that manages the commit operations (after Installation)
        /// </summary>
        public void OmniaHEREAdapter_CommitActions()
        {

            // The order sets what ends up in settings.json. Tokens are replaced first, the service
            // is registered, and the backup merge in UpdateActions runs last, so merged values
            // overwrite the freshly substituted ones.
            OmniaHEREAdapter_SetFileConfig();

            OmniaHEREAdapter_RegisterWinServices();

            OmniaHEREAdapter_UpdateActions();
        }

        /// <summary>
        /// Funzione che esegue le operaioni di cancellazione nelle directory di installazione (dopo la UI di verifica dati Omnia)
        /// </summary>
        public void OmniaHEREAdapter_DeleteWorkingDirectories()
        {
            // Only the HereAdapter folder is removed; the Adapters folder and the other adapters
            // stay.
            string strMicroserviceRootFolder = OSP.TargetDir + @"\Microservices";
            string strAdapterServicesFolder = OSP.TargetDir + @"\Microservices";
            string strHEREAdapterFolder = strAdapterServicesFolder + @"\Adapters\HereAdapter";

            DeletePathRecursively(strHEREAdapterFolder, true);
        }
        #endregion


        /// <summary>
        /// Function that manages any uninstall operation
        /// </summary>
        public void OmniaHEREAdapter_UninstallActions()
        {
            // Same order as the SNAPS uninstall: the backup reads the folder first, the service is
            // unregistered, then the folder is deleted.
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia HEREAdapter Uninstall actions START");

            OmniaHEREAdapter_BackupBeforeUninstall();
            OmniaHEREAdapter_UnregisterWinServices();

            OmniaHEREAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia HEREAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }


        #endregion


        #region WCM Service methods

        /// <summary>
        /// Method to check Unzip
        /// </summary>
        /// <returns></returns>
        public bool OmniaSetupWCMServiceCheckUnzip(bool bShowMessageAndThrowException)
        {
            // Same pattern as the adapter CheckUnzip methods, but for a single zip directly under
            // TargetDir.
            bool bReturn = true; string strMessage = string.Empty;
            // This unregister call also sits outside the try block, so an exception from it is not
            // turned into a false result.
            OmniaSetupWCMServiceUnregisterService();

            try
            {
                // OmniaWCMService.zip is expanded into TargetDir itself, because GetDirectoryName
                // of the zip path is TargetDir.
                string fileZIP = OSP.TargetDir + @"\OmniaWCMService.zip";
                string targetDir = OSP.TargetDir;
                List<string> files = new List<string> { fileZIP };
                foreach (string file in files)
                {
                    if (File.Exists(file))
                    {
                        if (!UnZipFiles(file, Path.GetDirectoryName(file), null, false))
                        {
                            bReturn = false;
                        }
                    }
                }
            }
            catch (Exception objException)
            {
                bReturn = false;
                strMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", objException.Message);
                Log(strMessage);
            }
            if ((bShowMessageAndThrowException) && (!bReturn))
            {
                string strInformationDetails = string.Format(" Unzip WCM service failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strInformationDetails, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strInformationDetails);
            }
            return bReturn;
        }

        /// <summary>
        /// Wrapper that only needs the step count. lDim starts at -1 and its result is thrown away.
        /// </summary>
        public void OmniaWCMServiceBackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaWCMServiceBackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// WCM Service
        /// </summary>
        public void OmniaWCMServiceBackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // iStep is reset to 0 here, but lDim is not, so its starting value comes from the
            // caller. The folder measured is always TargetDir\OmniaWCMService, whatever
            // strOmniaNetDirRoot holds.
            iStep = 0;

            //WCM Service
            string strMicroservicesFolder = OSP.TargetDir;

            string strWCMOMNIAFolder = strMicroservicesFolder + @"\OmniaWCMService";

            //WCM OMNIA
            GetDimAndStep(strWCMOMNIAFolder, ref lDim, ref iStep);
        }


      



        /// <summary>
        /// Backup Omnia Microservices folder
        /// </summary>
        public string OmniaMicroserviceBackupResources(InstallationType iInstallationType)
        {

            // Backs up the WCM folder with progress reporting. It counts the steps first, records
            // the backup folder, fires a start event with the total, copies, then fires a closing
            // event.
            string strMicroservicesFolder = OSP.TargetDir;
            string strNewBackupDir = GetBackupDir(iInstallationType);


            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            int iTotalStep = 0;
            // The count has to be taken before the progress event so that the bar receives its
            // total.
            OmniaWCMServiceBackupResources_GetStep(strMicroservicesFolder, ref iTotalStep);

            OSP.BackupDir = strNewBackupDir;
            OSP.SetBackupDirInRegistry();

            // The first event carries the total step count and -1 as its second number.
            FireProgressBarEvent("progress_bar", "OmniaWCMServiceBackupResources", iTotalStep, -1);

            Log("---------------------------------------------------------------------------------------");

            string strMicroserviceRootFolder = OSP.TargetDir;

            string filenameWCM = strMicroserviceRootFolder + @"\OmniaWCMService";
            string bkfilenameWCM = strNewBackupDir + @"\OmniaWCMService";

            CopyDirectory(filenameWCM, bkfilenameWCM);

            // The closing event, after the copy, passes -1 for both numbers.
            FireProgressBarEvent("progress_bar", "OmniaWCMBackupResources", -1, -1);

            return strNewBackupDir;
        }

        /// <summary>
        /// Funzione che effettua il backup quando l'installazione corrente è un aggiornamento della precedente
        /// </summary>
        public void OmniaWCMServiceBackupBeforeUninstall()
        {
            // Unlike OmniaMicroserviceBackupResources, this method does the WCM backup inline and
            // fires no progress events. bNewInstall stays false, so the log move always follows a
            // backup.
            bool bNewInstall = false;

            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                //Backup up resources, if the installation is not new OR there's an installed instance
                string strNewBackupDir = GetBackupDir(iInstallationType);

                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

                OSP.BackupDir = strNewBackupDir;
                OSP.SetBackupDirInRegistry();

                Log("---------------------------------------------------------------------------------------");

                //WCM Service
                string strWCMOMNIAFolder = OSP.TargetDir + @"\OmniaWCMService";
                string strWCMOMNIABackupFolder = strNewBackupDir + @"\OmniaWCMService";


                // Copies TargetDir\OmniaWCMService into the backup folder under the same name.
                // OmniaWCMServiceUpdateActions looks for that name under OSP.BackupDir.
                CopyDirectory(strWCMOMNIAFolder, strWCMOMNIABackupFolder);
                Log("************* End Backup **************");

                if (!bNewInstall)
                {
                    string strLogSourceDir = OSP.TargetDir + "Installer" +
                        "\\" + "OmniaSetupWCMServiceCustomActions";
                    // Moves files ending in "_" followed by WCM_SETUP_PRODUCT_LOG from
                    // Installer\OmniaSetupWCMServiceCustomActions into the backup.
                    string strFilterFileLog = "*" + "_" + WCM_SETUP_PRODUCT_LOG;
                    MoveFileTypeFromDirectory(strLogSourceDir, strNewBackupDir, strFilterFileLog, true);
                }
            }
            else
            {
                #region New Installation
                Log("New installation - no backup to be performed");
                #endregion
            }
        }


        /// <summary>
        /// Structure that sets registry keys in case we are performing an update - called at the end of the installation process
        /// </summary>
        public void OmniaWCMServiceSetUpdateInfo(bool bNewInstall)
        {

            // Mirrors OmniaHEREAdapter_SetUpdateInfo. The registry timestamp is written only when
            // GetInstallationType does not report a new installation.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);


            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                //If installation is not new, proceed

                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                #region New Installation
                Log("New installation - no update time will be inserted in the registry");
                #endregion
            }

        }

        /// <summary>
        /// Function that unregister Win Services Installed
        /// </summary>
        private void OmniaSetupWCMServiceUnregisterService()
        {
            //Init Var
            Log(string.Format("Omnia WCM Service uninstall"));
            // The service name "Omnia WCM Service" must match the name used at registration.
            string strMicroserviceRootFolder = OSP.TargetDir;
            string strInstallerPath = strMicroserviceRootFolder + @"\Installer";

            //Unregister WCM Service
            UnregisterService("Omnia WCM Service", strInstallerPath);

        }

        /// <summary>
        /// Function that Register WinServices Installed
        /// </summary>
        private void OmniaSetupWCMServiceRegisterService()
        {
            //Init Var
            Log(string.Format("WCM Services Install"));
            string strMicroserviceRootFolder = OSP.TargetDir;
            string strInstallerPath = strMicroserviceRootFolder + @"\Installer";

            //WCM Service
            string strWCMServiceFolder = OSP.TargetDir + @"\OmniaWCMService";
            string strWCMServiceExe = strWCMServiceFolder + "\\OmniaWCMService.exe";
            // The WCM service uses RegisterServiceAndStart, whereas the adapters use
            // RegisterService, and it sets the same default recovery options.
            if (File.Exists(strWCMServiceExe))
            {
                RegisterServiceAndStart("Omnia WCM Service", "Omnia WCM Service", "Omnia Web Communication Service", strWCMServiceExe);
                RegisterService_SetRecoveryOptionsDefault("Omnia WCM Service");
            }

        }


        /// <summary>
        /// Function for the .config files comparer
        /// </summary>
        /// <param name="strIniTargetDirectory"></param>
        /// <param name="strIniBackupDirectory"></param>
        public void OmniaWCMServiceUpdateFileConfig(string strIniTargetDirectory, string strIniBackupDirectory)
        {
            // Compares .config files through FileConfigDataParser with no filter. Folder existence
            // is not checked here, so OmniaWCMServiceUpdateActions checks both folders before
            // calling.
            try
            {

                FileConfigDataParser objFileDataParser = new FileConfigDataParser();
                FileConfigDataCompareResults objFileCompResults = objFileDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory);
                Log(objFileCompResults.GetStringInfo());

                // As in the JSON variant, the handler is attached after Compare, so only events
                // from the copy are routed to HandleNotifyConfigLogEvent.
                objFileCompResults.NotifyLogEvent += new NotifyConfigLogEventHandler(HandleNotifyConfigLogEvent);

                if (objFileCompResults != null)
                {
                    objFileCompResults.CopyBackupDirDataToTargetDirData();
                }

            }
            catch (Exception objException)
            {
                // Failures are logged with their Message and swallowed, so commit still finishes.
                Log(string.Format("###ERROR: Comparing .config files - Error Details: {0}", objException.Message));
            }
        }


        /// <summary>
        /// Runs only when the registry yields a non-blank backup folder, and then merges the
        /// .config files from its OmniaWCMService copy into the installed folder.
        /// </summary>
        public void OmniaWCMServiceUpdateActions()
        {
            Log("Update actions");

            if (OSP.GetBackupDirFromRegistry())
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    #region Microservices - New Install

                    string strMicroservicesDirOld = OSP.BackupDir + @"\OmniaWCMService";
                    string strMicroservicesTargetDir = OSP.TargetDir + @"OmniaWCMService";
                    // If either folder is missing, the merge is skipped without any log line.
                    if (Directory.Exists(strMicroservicesDirOld))
                    {
                        if (Directory.Exists(strMicroservicesTargetDir))
                        {
                            OmniaWCMServiceUpdateFileConfig(strMicroservicesTargetDir, strMicroservicesDirOld);
                        }
                    }
                    #endregion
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
        }


        /// <summary>
        /// Function that manages the commit operations (after Installation)
        /// </summary>
        public void OmniaSetupWCMServiceCommitActions()
        {
            // The WCM commit does not rewrite tokens; it only registers and starts the service,
            // then merges settings from the backup.
            OmniaSetupWCMServiceRegisterService();

            OmniaWCMServiceUpdateActions();
        }

        /// <summary>
        /// Funzione che esegue le operaioni di cancellazione nelle directory di installazione (dopo la UI di verifica dati Omnia)
        /// </summary>
        public void OmniaWCMServiceDeleteWorkingDirectories()
        {
            // Removes TargetDir\OmniaWCMService, the same folder that the backup methods copy
            // from.
            string strMicroserviceRootFolder = OSP.TargetDir;


            string strWCMOMNIAFolder = strMicroserviceRootFolder + @"\OmniaWCMService";

            DeletePathRecursively(strWCMOMNIAFolder, true);
        }


        /// <summary>
        /// Function that manages any uninstall operation
        /// </summary>
        public void OmniaSetupWCMServiceUninstallActions()
        {
            // Same order as the adapter uninstalls: back up, unregister, then delete.
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia WCM Service Uninstall actions START");

            OmniaWCMServiceBackupBeforeUninstall();
            OmniaSetupWCMServiceUnregisterService();

            OmniaWCMServiceDeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia WCM Service Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }
#endregion

        #region Omnia Survision Adapter Service Methods

        /// <summary>
        /// Method to check Unzip
        /// </summary>
        /// <returns></returns>
        public bool OmniaSurvisionAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // Same flow as OmniaHEREAdapter_CheckUnzip, applied to SurvisionAdapter.zip in the
            // Adapters folder.
            bool bReturn = true; string strMessage = string.Empty;
            OmniaSurvisionAdapter_UnregisterWinServices();
            try
            {
                string strMicroserviceRootFolder = OSP.TargetDir + @"\Microservices";
                string strAdapterServicesFolder = strMicroserviceRootFolder + @"\Adapters";
                string strSURAAdapterSetupFile = strAdapterServicesFolder + "\\SurvisionAdapter.zip";

                List<string> files = new List<string> { strSURAAdapterSetupFile };
                foreach (string file in files)
                {
                    if (File.Exists(file))
                    {
                        if (!UnZipFiles(file, Path.GetDirectoryName(file), null, false))
                        {
                            bReturn = false;
                        }
                    }
                }

            }
            catch (Exception objException)
            {
                bReturn = false;
                strMessage = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", objException.Message);
                Log(strMessage);
            }
            // With the flag set, a failure shows the dialog and throws InstallException; otherwise
            // false is returned.
            if ((bShowMessageAndThrowException) && (!bReturn))
            {
                string strInformationDetails = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strInformationDetails, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strInformationDetails);
            }

            return bReturn;
        }



        /// <summary>
        /// Function to Backup SurvisionAdapter folder
        /// </summary>
        /// <param name="iInstallationType"></param>
        /// <returns></returns>
        public string OmniaSurvisionAdapter_BackupResources(InstallationType iInstallationType)
        {
            // Records the backup folder in OSP and the registry before copying, as in the HERE
            // version.
            string strNewBackupDir = GetBackupDir(iInstallationType);

            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strNewBackupDir;
            OSP.SetBackupDirInRegistry();
            Log("---------------------------------------------------------------------------------------");


            // The backup path Microservices\Adapters\SurvisionAdapter under the new folder matches
            // what OmniaSurvisionAdapter_UpdateActions rebuilds from OSP.BackupDir.
            string strMicroserviceRootFolder = OSP.TargetDir + @"Microservices";
            string strMicroserviceBackupFolder = strNewBackupDir + @"\Microservices";

            string filenameSURA = strMicroserviceRootFolder + @"\Adapters\SurvisionAdapter";
            string bkfilenameSURA = strMicroserviceBackupFolder + @"\Adapters\SurvisionAdapter";

            CopyDirectory(filenameSURA, bkfilenameSURA);
            return strNewBackupDir;
        }

        /// <summary>
        /// Function that performs backup operations when current installation is an update to previous one
        /// </summary>
        public void OmniaSurvisionAdapter_BackupBeforeUninstall()
        {


            // bNewInstall never changes here, so every backup is followed by the move of the
            // Survision log files.
            bool bNewInstall = false;

            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                #region Old Installation
                //Backup up resources, if the installation is not new OR there's an installed instance

                string strNewBackupDir = OmniaSurvisionAdapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                if (!bNewInstall)
                {
                    string strLogSourceDir = OSP.TargetDir + "Installer" +
                        "\\" + "OmniaSetupSurvisionAdapterCustomActions";
                    // Files ending in "_" followed by MS_SURA_ADAPTER_SETUP_PRODUCT_LOG are moved
                    // from Installer\OmniaSetupSurvisionAdapterCustomActions into the backup.
                    string strFilterFileLog = "*" + "_" + MS_SURA_ADAPTER_SETUP_PRODUCT_LOG;
                    MoveFileTypeFromDirectory(strLogSourceDir, strNewBackupDir, strFilterFileLog, true);
                }
                #endregion
            }
            else
            {
                #region New Installation
                Log("New installation - no backup to be performed");
                #endregion
            }
        }


        /// <summary>
        /// Structure that sets registry keys in case we are performing an update - called at the end of the installation process
        /// </summary>
        public void OmniaSurvisionAdapter_SetUpdateInfo(bool bNewInstall)
        {

            // The caller's flag decides how GetInstallationType classifies this run; only updates
            // get a registry timestamp.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);


            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                //If installation is not new, proceed

                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                #region New Installation
                Log("New installation - no update time will be inserted in the registry");
                #endregion
            }

        }



        /// <summary>
        /// Function that unregister Win Services Installed
        /// </summary>
        private void OmniaSurvisionAdapter_UnregisterWinServices()
        {
            //Init Var
            Log(string.Format("Survision Adapter Microservices uninstall"));
            // "SurvisionAdapter" must match the name passed to RegisterService.
            string strInstallerPath = OSP.TargetDir + "Installer";

            //Unregister SurvisionAdapter service
            UnregisterService("SurvisionAdapter", strInstallerPath);

           

        }

        /// <summary>
        /// Function that Register WinServices Installed
        /// </summary>
        private void OmniaSurvisionAdapter_RegisterWinServices()
        {
            //Init Var
            Log(string.Format("Omnia Survision Adapter Services Install"));
            string strInstallerPath = OSP.TargetDir + "Installer";
            string strMicroserviceRootFolder = OSP.TargetDir + "Microservices";
            string strAdapterServicesFolder = strMicroserviceRootFolder + @"\Adapters";

            //SurvisionAdapter service
            string strSURAAdapterFolder = strAdapterServicesFolder + "\\SurvisionAdapter";
            string strSURAAdapterExe = strSURAAdapterFolder + "\\SurvisionAdapter.exe";
            // Registers the service and sets recovery options only when SurvisionAdapter.exe
            // exists. Nothing is logged when it does not.
            if (File.Exists(strSURAAdapterExe))
            {
                //Register and Run SURAAdapter service

                RegisterService("SurvisionAdapter", "Omnia Microservice - SurvisionAdapter", "Omnia Microservice SurvisionAdapter Service", strSURAAdapterExe);

                //Set Recovery Setting of SurvisionAdapter service
                RegisterService_SetRecoveryOptionsDefault("SurvisionAdapter");
            }
        }
        /// <summary>
        /// Residual function for the SurvisionAdapter JSON file updates
        /// Function for the New SERVER Json comparer
        /// </summary>
        /// <param name="strIniTargetDirectory"></param>
        /// <param name="strIniBackupDirectory"></param>
        public void UpdateFileConfigJsonSurvision(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {

            // Same merge as UpdateFileConfigJsonHERE: both folders must exist, the target is the
            // first argument, and errors are logged and not rethrown.
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser objFileConfigJsonDataParser = new FileConfigJsonDataParser();
                        FileConfigJsonDataCompareResults objCompareResults = objFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(objCompareResults.GetStringInfo());


                        // Attached after Compare, so only events from the copy reach
                        // HandleNotify_JsonLogEvent.
                        objCompareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        if (objCompareResults != null)
                        {
                            objCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception objException)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", objException.Message));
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
        /// Merges settings from the backup's Adapters\SurvisionAdapter folder into the installed
        /// one, but only when the registry gives a non-blank backup folder.
        /// </summary>
        public void OmniaSurvisionAdapter_UpdateActions()
        {
            Log("Update actions");


            if (OSP.GetBackupDirFromRegistry())
            {
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    #region Microservices - New Install

                    // The variable named ...DestDir is the backup copy and is passed second; the
                    // installed folder is passed first as the target.
                    string strMicroservicesDir = OSP.BackupDir + @"\Microservices\Adapters";
                    string strMicroTargetDir = OSP.TargetDir + @"Microservices\Adapters";
                    string strMicroInstAdapterSourceDir = strMicroTargetDir + @"\SurvisionAdapter";
                    string strMicroInstAdapterDestDir = strMicroservicesDir + @"\SurvisionAdapter";

                    UpdateFileConfigJsonSurvision(strMicroInstAdapterSourceDir, strMicroInstAdapterDestDir, "*settings.json");

                    #endregion
                  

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
#region Omnia Survision Adapter Service New Installation Methods

        /// <summary>
        /// Function to set SurvisionAdapter settings.json file
        /// </summary>
        private void OmniaSurvisionAdapter_SetFileJsonConfig(string strTargetDir)
        {

            // Covers the most tokens of the three adapters: the database and PostGreSQL values as
            // in the HERE version, plus Redis, broker and REST interface tokens as in the SNAPS
            // version.
            if ((strTargetDir != string.Empty) && (Directory.Exists(strTargetDir)))
            {
                string[] files = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string fileName in files)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", fileName));

                        ReplaceInFile(fileName, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        // The instance handling matches the HERE adapter: with no instance name,
                        // the combined "ip\\instance" token collapses to the IP alone.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            ReplaceInFile(fileName, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            ReplaceInFile(fileName, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(fileName, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        ReplaceInFile(fileName, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        ReplaceInFile(fileName, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        ReplaceInFile(fileName, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(fileName, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(fileName, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        // The Redis, broker and REST interface tokens are replaced after the
                        // database tokens, in the same single pass over each file.
                        ReplaceInFile(fileName, DEFAULT_REDIS_IP, OSP.RedisIP);


                        ReplaceInFile(fileName, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        ReplaceInFile(fileName, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
                        ReplaceInFile(fileName, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                        Log(string.Format("End of the {0} file setting", fileName));
                    }
                    catch (Exception objException)
                    {
                        string strMessage = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", fileName, objException.ToString());
                        Log(strMessage);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Function to set SurvisionAdapter Configuration files
        /// </summary>
        private void OmniaSurvisionAdapter_SetFileConfig()
        {
            // TargetDir needs a trailing backslash, because "Microservices" is appended with no
            // separator.
            string strMicroserviceRootFolder = OSP.TargetDir + "Microservices";
            string strAdapterServicesFolder = strMicroserviceRootFolder + @"\Adapters";
            string strSURAAdapterFolder = strAdapterServicesFolder + "\\SurvisionAdapter";

            OmniaSurvisionAdapter_SetFileJsonConfig(strSURAAdapterFolder);
        }

        /// <summary>
        /// Function that manages the commit operations (after Installation)
        /// </summary>
        public void OmniaSurvisionAdapter_CommitActions()
        {

            // Tokens are replaced first, then the service is registered, and the backup merge runs
            // last, so merged values win.
            OmniaSurvisionAdapter_SetFileConfig();

            OmniaSurvisionAdapter_RegisterWinServices();

            OmniaSurvisionAdapter_UpdateActions();
        }

        /// <summary>
        /// Funzione che esegue le operaioni di cancellazione nelle directory di installazione (dopo la UI di verifica dati Omnia)
        /// </summary>
        public void OmniaSurvisionAdapter_DeleteWorkingDirectories()
        {
            // Removes only the SurvisionAdapter folder, reached through TargetDir +
            // "\Microservices\Adapters".
            string strMicroserviceRootFolder = OSP.TargetDir + @"\Microservices";
            string strAdapterServicesFolder = OSP.TargetDir + @"\Microservices";
            string strSURAAdapterFolder = strAdapterServicesFolder + @"\Adapters\SurvisionAdapter";

            DeletePathRecursively(strSURAAdapterFolder, true);
        }
#endregion


#endregion
    }
}
