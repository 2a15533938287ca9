/*
 * Installs, updates and uninstalls the RTMSAdapter, InstationAdapter and Datex2Interface adapter
 * services, and handles the unzip and backup-size steps for the WAZE adapters, all under
 * TargetDir\Microservices\Adapters. Uninstall copies an adapter folder into a backup directory,
 * stores that directory and the start time on OSP and in the registry, unregisters the Windows
 * service and deletes the folder. Commit writes configured values into the new *settings.json
 * files, registers the service, then reads the backup directory back from the registry and merges
 * the saved settings files into the new ones. OSP, _dtStartOperation and that registry entry are
 * the state shared between the phases, so a later commit finds the backup that an uninstall wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Configuration.Install;
using System.Windows.Forms;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using System.Security.AccessControl;
using System.Security.Principal;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.CustomActions;
using Elvovia.Setup.ClassLibraries.FileJsonParser;



namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    /// <summary>
    /// Contains application-specific utilitary methods.
    /// </summary>
    public partial class OmniaSetupTools : SetupTools
    {
        #region RTMSAdapter Install


        /// <summary>
        /// Returns only the step count through iStep. It passes a throwaway size of -1 to the
        /// size-and-step variant and discards the size that comes back.
        /// </summary>
        public void OmniaRTMSAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaRTMSAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
            return;
        }

        /// <summary>
        /// Measures the whole Microservices tree under the given root, not only the RTMSAdapter
        /// folder. For example, a root of "D:\App\" gives "D:\App\Microservices". The root is
        /// joined without a separator, so it must already end with one.
        /// </summary>
        public void OmniaRTMSAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            // Any iStep value passed in by the caller is discarded before the base GetDimAndStep
            // fills it.
            iStep = 0;

            string strMicroservicesRoot = strOmniaNetDirRoot + "Microservices";

            GetDimAndStep(strMicroservicesRoot, ref lDim, ref iStep);
            return;
        }

        /// <summary>
        /// Makes the backup for RTMSAdapter. It asks GetBackupDir for a folder that matches the
        /// installation type, records that folder and the start time on OSP, persists the folder to
        /// the registry, and copies the adapter folder into it. It returns the folder so the caller
        /// can also move the setup logs there.
        /// </summary>
        public string OmniaRTMSAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {

            string strTargetDir = GetBackupDir(iInstallationType);

            // The same _dtStartOperation value is used by every backup and SetUpdateInfo call in
            // this class, so all steps of one run record one timestamp. It is formatted as
            // day/month/four-digit year and 24-hour time.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strTargetDir;
            // BackupDir is assigned before this call, and the registry value it writes is what
            // OmniaRTMSAdapter_UpdateActions later reads through GetBackupDirFromRegistry to find
            // the files to merge.
            OSP.SetBackupDirInRegistry();

            base.Log("---------------------------------------------------------------------------------------");

            // OSP.TargetDir is joined directly to "Microservices", so this path assumes TargetDir
            // ends with a separator. The backup side adds its own "\\" because the folder from
            // GetBackupDir is used as it comes.
            string strMicroservicesRoot = OSP.TargetDir + "Microservices";
            string strMicroservicesTargetDir = strTargetDir + "\\Microservices";

            string strMicroserviceSrc;
            string strMicroserviceDst;

            // The destination repeats the source's relative layout
            // (Microservices\Adapters\RTMSAdapter). This lets UpdateActions rebuild the backup
            // path from BackupDir with the same suffixes.
            strMicroserviceSrc = strMicroservicesRoot + "\\Adapters\\RTMSAdapter";
            strMicroserviceDst = strMicroservicesTargetDir + "\\Adapters\\RTMSAdapter";
            base.CopyDirectory(strMicroserviceSrc, strMicroserviceDst);

            return strTargetDir;
        }

        /// <summary>
        /// Omnia RTMSAdapter Backup
        /// </summary>
        public void OmniaRTMSAdapter_BackupBeforeUninstall()
        {

            // GetInstallationType is called with false, so whether a backup runs depends only on
            // what it reports for the existing setup. Only NEW_INSTALLATION skips the backup.
            bool bNewInstall = false;

            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                // The backup runs first because the returned folder is where the setup log files
                // are moved next.
                string strTargetDir = OmniaRTMSAdapter_BackupResources(iInstallationType);

                base.Log("************* End Backup **************");


                if (!bNewInstall)
                {
                    //Move file trace dentro la cartella di backup
                    string strSourceDir = OSP.TargetDir + "Installer\\OmniaSetupRtmsAdapterCustomActions";
                    // The pattern matches any file whose name ends with an underscore followed by
                    // the MS_RTMS_ADAPTER_SETUP_PRODUCT_LOG constant, whatever prefix comes before
                    // it.
                    string strSearchPattern = string.Format("*_{0}", MS_RTMS_ADAPTER_SETUP_PRODUCT_LOG);

                    // The logs are moved out of the Installer subfolder into the backup folder, so
                    // they are kept together with the backed-up adapter files.
                    base.MoveFileTypeFromDirectory(strSourceDir, strTargetDir, strSearchPattern, true);
                }
            }
            else
            {
                base.Log("New installation - no backup to be performed");
            }
            return;
        }

        /// <summary>
        /// Stores the run's start time in the registry as the last product update. This is skipped
        /// only when GetInstallationType, given the caller's flag, reports a new installation.
        /// </summary>
        public void OmniaRTMSAdapter_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                base.Log("New installation - no update time will be inserted in the registry");
            }

            return;
        }

        /// <summary>
        /// Removes the Windows service named "RTMSAdapter", with the Installer folder under
        /// TargetDir as the working directory. UninstallActions calls this after the backup and
        /// before the adapter folder is deleted.
        /// </summary>
        void OmniaRTMSAdapter_UnregisterWinServices()
        {
            base.Log(string.Format("RTMSAdapter Services uninstall"));
            string strWorkingDir = OSP.TargetDir + "Installer";
            base.UnregisterService("RTMSAdapter", strWorkingDir);
        }

        /// <summary>
        /// Registers the adapter as a Windows service only when RTMSAdapter.exe exists in
        /// TargetDir\Microservices\Adapters\RTMSAdapter. If the file is missing, nothing is
        /// registered and only the header line is logged.
        /// </summary>
        void OmniaRTMSAdapter_RegisterWinServices()
        {
            base.Log(string.Format("RTMSAdapter Services Install"));

            string strTargetDir = OSP.TargetDir;

            string strMicroservicesRoot = strTargetDir + "Microservices";
            string strMicroservicesFolder = strMicroservicesRoot + "\\Adapters";

            string strMicroserviceFolder = strMicroservicesFolder + "\\RTMSAdapter";
            string strMicroserviceExe = strMicroserviceFolder + "\\RTMSAdapter.exe";

            // The service name "RTMSAdapter" must match the name passed to UnregisterService in
            // OmniaRTMSAdapter_UnregisterWinServices, or a later uninstall would not find this
            // service.
            if (File.Exists(strMicroserviceExe))
            { base.RegisterService("RTMSAdapter", "Omnia Microservice - RTMSAdapter", "Omnia Microservice RTMSAdapter Service", strMicroserviceExe); }

            if (File.Exists(strMicroserviceExe))
            { base.RegisterService_SetRecoveryOptionsDefault("RTMSAdapter"); }
        }


        

        /// <summary>
        /// Merges saved settings into the freshly installed ones. Both the backup and the target
        /// folder must exist; if either is missing, its path is logged and nothing else happens.
        /// Any exception from comparing or copying is logged and swallowed, so the commit sequence
        /// that calls this carries on.
        /// </summary>
        public void UpdateFileConfigJsonRTMSAdapter(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            
            if (Directory.Exists(strIniBackupDirectory))
            {

                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser objFileConfigJsonDataParser = new FileConfigJsonDataParser();

                        // Compare pairs the files in the two folders that match strFilter. Its
                        // result both describes the differences and performs the copy below.
                        FileConfigJsonDataCompareResults objFileConfigJsonDataCompareResults = objFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        base.Log(objFileConfigJsonDataCompareResults.GetStringInfo());

                        // The handler is attached after Compare and GetStringInfo have already
                        // run, so only log events raised during the copy reach
                        // HandleNotify_JsonLogEvent.
                        objFileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;

                        if (objFileConfigJsonDataCompareResults != null)
                        {
                            // Carries the data held in the backup files over into the target
                            // files, using what the compare step found.
                            objFileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        base.Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    base.Log(strMessage);
                }
            }
            else
            {
                string strMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                base.Log(strMessage);
            }
        }

        /// <summary>
        /// Runs the post-install merge for RTMSAdapter. A false result from
        /// GetBackupDirFromRegistry is treated as a new installation and nothing is merged. A blank
        /// backup directory is only logged. Otherwise the saved *settings.json files are merged
        /// into the new adapter folder.
        /// </summary>
        public void OmniaRTMSAdapter_UpdateActions()
        {

            base.Log("Update actions");

            bool bCheckRegistry = OSP.GetBackupDirFromRegistry();

            //Controllo update
            if (bCheckRegistry)
            { 
                // Trim makes a whitespace-only registry value count as undefined, just like an
                // empty one.
                if (OSP.BackupDir.Trim() != string.Empty)
                {

                    // The backup side adds "\\Microservices" while the target side adds
                    // "Microservices" directly. For example, BackupDir "B" gives
                    // "B\Microservices\Adapters\RTMSAdapter", and TargetDir "T\" gives
                    // "T\Microservices\Adapters\RTMSAdapter".
                    string strMicroserviceFolder_Backup = OSP.BackupDir + "\\Microservices" + "\\Adapters";
                    string strMicroserviceFolder_Target = OSP.TargetDir + "Microservices" + "\\Adapters";
                    string strMicroservice_Target = strMicroserviceFolder_Target + "\\RTMSAdapter";
                    string strMicroservice_Backup = strMicroserviceFolder_Backup + "\\RTMSAdapter";

                    // "*settings.json" matches any file name ending in settings.json, such as
                    // settings.json itself or names with a prefix before it.
                    UpdateFileConfigJsonRTMSAdapter(strMicroservice_Target, strMicroservice_Backup, "*settings.json");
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


            return;
        }

        /// <summary>
        /// Writes deployment values into every *settings.json file found in the given folder or any
        /// of its subfolders. An empty path or a missing folder only produces a warning, since the
        /// adapter may not be installed. Each file has its own try block, so a failure on one file
        /// is logged and the rest are still processed.
        /// </summary>
        void OmniaRTMSAdapter_SetFileJsonConfig(string strTargetDir)
        {
            String[] strFiles;

            //controllo se la cartella dell'Microservices esiste --> !MS non installato
            if (strTargetDir != string.Empty && System.IO.Directory.Exists(strTargetDir))
            {
                //Cerco il file config
                strFiles = System.IO.Directory.GetFiles(strTargetDir, "*settings.json", System.IO.SearchOption.AllDirectories);


                foreach (string strFile in strFiles)
                {
                    try
                    {
                        //*settings.json parameters
                        base.Log(string.Format("Set {0} file", strFile));

                        // Each call swaps one DEFAULT_ placeholder text for the matching OSP
                        // value. RTMSAdapter files get only the REST interface, Redis and broker
                        // settings, not the database settings.
                        base.ReplaceInFile(strFile, this.DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);
                        base.ReplaceInFile(strFile, this.DEFAULT_REDIS_IP, OSP.RedisIP);

                        base.ReplaceInFile(strFile, this.DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        base.ReplaceInFile(strFile, this.DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        base.Log(string.Format("End of the {0} file setting", strFile));
                    }
                    catch (Exception ex)
                    {
                        // ex.ToString() is logged rather than ex.Message, so the stack trace is
                        // kept. The loop then moves on to the next file.
                        string strError = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strFile, ex.ToString());
                        base.Log(strError);
                    }

                }
            }
            else
            {
                base.Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Builds TargetDir\Microservices\Adapters\RTMSAdapter and hands it to the JSON settings
        /// writer. Like the other target paths, it relies on TargetDir ending with a separator.
        /// </summary>
        void OmniaRTMSAdapter_SetFileConfig()
        {

            string strMicroservicesRoot = OSP.TargetDir + "Microservices";
            string strMicroservicesFolder = strMicroservicesRoot + "\\Adapters";

            string strMicroserviceFolder = strMicroservicesFolder + "\\RTMSAdapter";
            OmniaRTMSAdapter_SetFileJsonConfig(strMicroserviceFolder);

            return;
        }

        /// <summary>
        /// The order matters. Placeholders are replaced in the new files first, then the service is
        /// registered. The merge from the backup runs last, so data carried over from the previous
        /// installation is applied after the defaults have been substituted.
        /// </summary>
        public void OmniaRTMSAdapter_CommitActions()
        {
            OmniaRTMSAdapter_SetFileConfig();
            OmniaRTMSAdapter_RegisterWinServices();

            OmniaRTMSAdapter_UpdateActions();
            return;
        }

        /// <summary>
        /// Recursively removes the RTMSAdapter folder under TargetDir. UninstallActions calls it
        /// last, after the backup has copied that folder.
        /// </summary>
        public void OmniaRTMSAdapter_DeleteWorkingDirectories()
        {
            string strMicroservicesRoot = OSP.TargetDir + "\\Microservices";
            string strMicroservice = strMicroservicesRoot + "\\Adapters\\RTMSAdapter";
            base.DeletePathRecursively(strMicroservice, true);
        }

        /// <summary>
        /// Runs the uninstall in a fixed order: backup, unregister the service, then delete. The
        /// backup must come before the delete, because the delete removes the very folder the
        /// backup copies.
        /// </summary>
        public void OmniaRTMSAdapter_UninstallActions()
        {
            base.Log("---------------------------------------------------------------------------------------");
            base.Log("OMNIA Platform Installer - Omnia RTMSAdapter Uninstall actions START");

            OmniaRTMSAdapter_BackupBeforeUninstall();
            OmniaRTMSAdapter_UnregisterWinServices();
            OmniaRTMSAdapter_DeleteWorkingDirectories();

            base.Log("OMNIA Platform Installer - Omnia RTMSAdapter Uninstall actions END");
            base.Log("---------------------------------------------------------------------------------------");
        }
        #endregion
        #region InstationAdapter Install

        /// <summary>
        /// Unregisters the InstationAdapter service, then extracts InstationAdapter.zip into the
        /// Adapters folder that contains it. A missing archive is not a failure, so the result
        /// stays true. A false result from UnZipFiles, or any exception, turns the result false.
        /// </summary>
        public bool OmniaInstationAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRes = true;

            // The service is removed before extraction, so the extracted files land in the folder
            // of a service that is no longer registered.
            OmniaInstationAdapter_UnregisterWinServices();

            try
            {
                string microservicesRoot = OSP.TargetDir + "\\Microservices";
                string microservicesFolder = microservicesRoot + "\\Adapters";               
                string instationAdapterZip = microservicesFolder + "\\InstationAdapter.zip";
                // The list holds a single archive here. The loop has the same shape as the WAZE
                // variant, which walks two archives.
                List<string> _lstMicroservices = new List<string>();
                _lstMicroservices.Add(instationAdapterZip);

                foreach (string file in _lstMicroservices)
                {
                    if (File.Exists(file))
                    {
                        // Path.GetDirectoryName(file) is the Adapters folder, so the archive's
                        // contents are unpacked next to it.
                        if (!base.UnZipFiles(file, Path.GetDirectoryName(file), null, false))
                        {
                            bRes = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                string strLog = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                base.Log(strLog);
            }

            // Returns directly unless a failure must be raised. For example, flag false with a
            // failure returns false; flag true with success returns true; flag true with a failure
            // falls through to the message box and the exception.
            if (!bShowMessageAndThrowException || bRes)
            {
                return bRes;
            }

            // The same text is shown to the user and carried by the InstallException thrown to the
            // caller, so the failing step stops there instead of returning a value.
            string strErrMsg = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

            MessageBox.Show(strErrMsg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

            throw new InstallException(strErrMsg);
        }

        /// <summary>
        /// Does the same as the RTMSAdapter backup, for the InstationAdapter folder. It records the
        /// backup folder and the start time on OSP and in the registry, then copies
        /// Microservices\Adapters\InstationAdapter into the backup tree under the same relative
        /// path.
        /// </summary>
        public string OmniaInstationAdapter_BackupResources(SetupTools.InstallationType iInstallationType)
        {

            string strTargetDir = GetBackupDir(iInstallationType);

            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strTargetDir;
            OSP.SetBackupDirInRegistry();

            base.Log("---------------------------------------------------------------------------------------");

            string strMicroservicesRoot = OSP.TargetDir + "Microservices";
            string strMicroservicesTargetDir = strTargetDir + "\\Microservices";

            string strMicroserviceSrc;
            string strMicroserviceDst;

            strMicroserviceSrc = strMicroservicesRoot + "\\Adapters\\InstationAdapter";
            strMicroserviceDst = strMicroservicesTargetDir + "\\Adapters\\InstationAdapter";
            base.CopyDirectory(strMicroserviceSrc, strMicroserviceDst);

            return strTargetDir;
        }

        /// <summary>
        /// Omnia InstationAdapter Backup
        /// </summary>
        ///
        public void OmniaInstationAdapter_BackupBeforeUninstall()
        {

            // As in the RTMSAdapter variant, only a NEW_INSTALLATION result from
            // GetInstallationType skips the backup and the log move.
            bool bNewInstall = false;

            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                string strTargetDir = OmniaInstationAdapter_BackupResources(iInstallationType);

                base.Log("************* End Backup **************");                

                if (!bNewInstall)
                {
                    
                    //Move file trace dentro la cartella di backup
                    string strSourceDir = OSP.TargetDir + "Installer\\OmniaSetupInstationAdapterCustomActions";
                    // This uses its own log-name constant and its own Installer subfolder, so only
                    // this adapter's setup logs are moved into the backup folder.
                    string strSearchPattern = string.Format("*_{0}", MS_IA_ADAPTER_SETUP_PRODUCT_LOG);

                    base.MoveFileTypeFromDirectory(strSourceDir, strTargetDir, strSearchPattern, true);
                }
            }
            else
            {
                base.Log("New installation - no backup to be performed");
            }
            return;
        }

        /// <summary>
        /// Records the start time as the last product update in the registry, except when
        /// GetInstallationType reports a new installation for the caller's flag.
        /// </summary>
        public void OmniaInstationAdapter_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                base.Log("New installation - no update time will be inserted in the registry");
            }

            return;
        }

        /// <summary>
        /// Removes the "InstationAdapter" service, using TargetDir\Installer as the working
        /// directory. CheckUnzip also calls this before extracting.
        /// </summary>
        void OmniaInstationAdapter_UnregisterWinServices()
        {
            base.Log(string.Format("Instation Adapter Microservices uninstall"));
            string strWorkingDir = OSP.TargetDir + "Installer";
            base.UnregisterService("InstationAdapter", strWorkingDir);
        }

        /// <summary>
        /// Registers the InstationAdapter service and sets its recovery options, but only when
        /// InstationAdapter.exe is present in the adapter folder.
        /// </summary>
        void OmniaInstationAdapter_RegisterWinServices()
        {
            base.Log(string.Format("Omnia Instation Adapter Services Install"));

            string strTargetDir = OSP.TargetDir;

            string strMicroservicesRoot = strTargetDir + "Microservices";
            string strMicroservicesFolder = strMicroservicesRoot + "\\Adapters";

            string strMicroserviceFolder = strMicroservicesFolder + "\\InstationAdapter";
            string strMicroserviceExe = strMicroserviceFolder + "\\InstationAdapter.exe";

            if (File.Exists(strMicroserviceExe))
            { base.RegisterService("InstationAdapter", "Omnia Microservice - InstationAdapter", "Omnia Microservice InstationAdapter Service", strMicroserviceExe); }

            if (File.Exists(strMicroserviceExe))
            { base.RegisterService_SetRecoveryOptionsDefault("InstationAdapter"); }
        }

       


        /// <summary>
        /// Follows the same merge rules as the RTMSAdapter version: both folders must exist, any
        /// exception is logged and not rethrown, and the log handler only receives events raised
        /// during the copy.
        /// </summary>
        public void UpdateFileConfigJsonInstation(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            
            if (Directory.Exists(strIniBackupDirectory))
            {

                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser objFileConfigJsonDataParser = new FileConfigJsonDataParser();

                        FileConfigJsonDataCompareResults objFileConfigJsonDataCompareResults = objFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        base.Log(objFileConfigJsonDataCompareResults.GetStringInfo());

                        objFileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;

                        if (objFileConfigJsonDataCompareResults != null)
                        {
                            objFileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        base.Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    base.Log(strMessage);
                }
            }
            else
            {
                string strMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                base.Log(strMessage);
            }
        }

        /// <summary>
        /// Reads the backup directory from the registry and, when it is set and not blank, merges
        /// the InstationAdapter *settings.json files from the backup tree into the new adapter
        /// folder.
        /// </summary>
        public void OmniaInstationAdapter_UpdateActions()
        {

            base.Log("Update actions");

            bool bCheckRegistry = OSP.GetBackupDirFromRegistry();

            //Controllo update
            if (bCheckRegistry)
            { 
                if (OSP.BackupDir.Trim() != string.Empty)
                {
                    // The backup path gets its own "\\" separator, while the target path relies on
                    // TargetDir already ending with one.
                    string strMicroserviceFolder_Backup = OSP.BackupDir + "\\Microservices" + "\\Adapters";
                    string strMicroserviceFolder_Target = OSP.TargetDir + "Microservices" + "\\Adapters";
                    string strMicroservice_Target = strMicroserviceFolder_Target + "\\InstationAdapter";
                    string strMicroservice_Backup = strMicroserviceFolder_Backup + "\\InstationAdapter";

                    UpdateFileConfigJsonInstation(strMicroservice_Target, strMicroservice_Backup, "*settings.json");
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


            return;
        }

        /// <summary>
        /// Writes database, PostGreSQL, Redis, broker and REST interface values into every
        /// *settings.json under the InstationAdapter folder and its subfolders. A failure on one
        /// file is logged with its stack trace and the remaining files are still processed.
        /// </summary>
        void OmniaInstationAdapter_SetFileJsonConfig(string strTargetDir)
        {
            String[] strFiles;

            //controllo se la cartella dell'Microservices esiste --> !MS non installato
            if (strTargetDir != string.Empty && System.IO.Directory.Exists(strTargetDir))
            {
                //Cerco il file config
                strFiles = System.IO.Directory.GetFiles(strTargetDir, "*settings.json", System.IO.SearchOption.AllDirectories);


                foreach (string strFile in strFiles)
                {
                    try
                    {
                        //*settings.json parameters
                        base.Log(string.Format("Set {0} file", strFile));

                        base.ReplaceInFile(strFile, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        // With no named SQL Server instance, the combined placeholder "server IP,
                        // two backslash characters, instance" is replaced by the IP alone, which
                        // drops the instance part. The doubled backslash matches how one backslash
                        // is escaped inside JSON text. For example, placeholders A and B appear in
                        // the file as A\\B, and that whole text becomes the configured IP.
                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                        {
                            base.ReplaceInFile(strFile, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        }
                        else
                        {
                            // With a named instance, the IP and instance placeholders are replaced
                            // separately, so the escaped separator between them stays in the file.
                            base.ReplaceInFile(strFile, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            base.ReplaceInFile(strFile, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // The two catalog placeholders receive OSP.OmniaDBName and
                        // OSP.MisticDBName.
                        base.ReplaceInFile(strFile, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
                        base.ReplaceInFile(strFile, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        // The DEFAULT_NEO_ placeholders receive the PostGreSQL server IP, port and
                        // database name from OSP.
                        base.ReplaceInFile(strFile, this.DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        base.ReplaceInFile(strFile, this.DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        base.ReplaceInFile(strFile, this.DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        base.ReplaceInFile(strFile, this.DEFAULT_REDIS_IP, OSP.RedisIP);

                        base.ReplaceInFile(strFile, this.DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
                        base.ReplaceInFile(strFile, this.DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

                        base.ReplaceInFile(strFile, this.DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);


                        base.Log(string.Format("End of the {0} file setting", strFile));
                    }
                    catch (Exception ex)
                    {
                        string strError = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strFile, ex.ToString());
                        base.Log(strError);
                    }

                }
            }
            else
            {
                base.Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Builds TargetDir\Microservices\Adapters\InstationAdapter and passes it to the JSON
        /// settings writer.
        /// </summary>
        void OmniaInstationAdapter_SetFileConfig()
        {

            string strMicroservicesRoot = OSP.TargetDir + "Microservices";
            string strMicroservicesFolder = strMicroservicesRoot + "\\Adapters";

            string strMicroserviceFolder = strMicroservicesFolder + "\\InstationAdapter";
            OmniaInstationAdapter_SetFileJsonConfig(strMicroserviceFolder);


            return;
        }

        /// <summary>
        /// Substitutes values into the new settings files first, then registers the service, then
        /// merges the saved settings from the backup, in the same order as the RTMSAdapter commit.
        /// </summary>
        public void OmniaInstationAdapter_CommitActions()
        {
            OmniaInstationAdapter_SetFileConfig();
            OmniaInstationAdapter_RegisterWinServices();

            OmniaInstationAdapter_UpdateActions();
            return;
        }

        /// <summary>
        /// Recursively deletes the InstationAdapter folder under TargetDir. It runs after the
        /// backup and after the service has been unregistered.
        /// </summary>
        public void OmniaInstationAdapter_DeleteWorkingDirectories()
        {
            string strMicroservicesRoot = OSP.TargetDir + "\\Microservices";
            string strMicroservicesFolder = strMicroservicesRoot + "\\Adapters";
            string strMicroserviceFolder = strMicroservicesFolder + "\\InstationAdapter";       
            base.DeletePathRecursively(strMicroserviceFolder, true);
        }

        /// <summary>
        /// The backup must precede the delete, because the delete removes the folder the backup
        /// copies.
        /// </summary>
        public void OmniaInstationAdapter_UninstallActions()
        {
            base.Log("---------------------------------------------------------------------------------------");
            base.Log("OMNIA Platform Installer - Omnia InstationAdapter Uninstall actions START");

            OmniaInstationAdapter_BackupBeforeUninstall();
            OmniaInstationAdapter_UnregisterWinServices();
            OmniaInstationAdapter_DeleteWorkingDirectories();

            base.Log("OMNIA Platform Installer - Omnia InstationAdapter Uninstall actions END");
            base.Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region Datex2Interface Install

        /// <summary>
        /// Unregisters the Datex2Interface service, then extracts Datex2Interface.zip into its
        /// Adapters folder when the archive exists. The result rules match the InstationAdapter
        /// variant: a missing archive still gives true, and a failure raises an InstallException
        /// only when the flag asks for it.
        /// </summary>
        public bool OmniaDatex2Interface_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRes = true;

            OmniaDatex2Interface_UnregisterWinServices();

            try
            {
                string microservicesRoot = OSP.TargetDir + "\\Microservices";
                string microservicesFolder = microservicesRoot + "\\Adapters";               
                string datex2InterfaceZip = microservicesFolder + "\\Datex2Interface.zip";
                List<string> _lstMicroservices = new List<string>();
                _lstMicroservices.Add(datex2InterfaceZip);

                foreach (string file in _lstMicroservices)
                {
                    if (File.Exists(file))
                    {
                        // Any false return from UnZipFiles marks the whole check as failed, but
                        // the loop still tries the remaining entries.
                        if (!base.UnZipFiles(file, Path.GetDirectoryName(file), null, false))
                        {
                            bRes = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                string strLog = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                base.Log(strLog);
            }

            if (!bShowMessageAndThrowException || bRes)
            {
                return bRes;
            }

            string strErrMsg = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

            MessageBox.Show(strErrMsg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

            throw new InstallException(strErrMsg);
        }

        /// <summary>
        /// Returns only the step count, discarding the size through a local set to -1.
        /// </summary>
        public void OmniaDatex2Interface_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaDatex2Interface_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
            return;
        }

        /// <summary>
        /// Like the RTMSAdapter version, this measures the entire Microservices tree under the
        /// given root and resets iStep to 0 before the base call.
        /// </summary>
        public void OmniaDatex2Interface_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            iStep = 0;

            string strMicroservicesRoot = strOmniaNetDirRoot + "Microservices";

            GetDimAndStep(strMicroservicesRoot, ref lDim, ref iStep);
            return;
        }

        /// <summary>
        /// Copies Microservices\Adapters\Datex2Interface into the backup folder chosen by
        /// GetBackupDir, after storing that folder and the start time on OSP and in the registry.
        /// It returns the folder for the log move that follows.
        /// </summary>
        public string OmniaDatex2Interface_BackupResources(SetupTools.InstallationType iInstallationType)
        {

            string strTargetDir = GetBackupDir(iInstallationType);

            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strTargetDir;
            OSP.SetBackupDirInRegistry();

            base.Log("---------------------------------------------------------------------------------------");

            string strMicroservicesRoot = OSP.TargetDir + "Microservices";
            string strMicroservicesTargetDir = strTargetDir + "\\Microservices";

            string strMicroserviceSrc;
            string strMicroserviceDst;

            strMicroserviceSrc = strMicroservicesRoot + "\\Adapters\\Datex2Interface";
            strMicroserviceDst = strMicroservicesTargetDir + "\\Adapters\\Datex2Interface";
            base.CopyDirectory(strMicroserviceSrc, strMicroserviceDst);

            return strTargetDir;
        }

        /// <summary>
        /// Omnia Datex2Interface Backup
        /// </summary>
        public void OmniaDatex2Interface_BackupBeforeUninstall()
        {

            // Only NEW_INSTALLATION skips the backup. Every other installation type backs up the
            // folder and then moves the setup logs.
            bool bNewInstall = false;

            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                string strTargetDir = OmniaDatex2Interface_BackupResources(iInstallationType);

                base.Log("************* End Backup **************");


                if (!bNewInstall)
                {
                    //Move file trace dentro la cartella di backup
                    string strSourceDir = OSP.TargetDir + "Installer\\OmniaSetupDatex2InterfaceCustomActions";
                    // Matches files ending in an underscore plus the MS_DATI_SETUP_PRODUCT_LOG
                    // constant inside this adapter's Installer subfolder.
                    string strSearchPattern = string.Format("*_{0}", MS_DATI_SETUP_PRODUCT_LOG);

                    base.MoveFileTypeFromDirectory(strSourceDir, strTargetDir, strSearchPattern, true);
                }
            }
            else
            {
                base.Log("New installation - no backup to be performed");
            }
            return;
        }

        /// <summary>
        /// Stores the start time as the last product update in the registry, unless this is a new
        /// installation.
        /// </summary>
        public void OmniaDatex2Interface_SetUpdateInfo(bool bNewInstall)
        {
            SetupTools.InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != SetupTools.InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                base.Log("New installation - no update time will be inserted in the registry");
            }

            return;
        }

        /// <summary>
        /// Removes the "Datex2Interface" service, using TargetDir\Installer as the working
        /// directory.
        /// </summary>
        void OmniaDatex2Interface_UnregisterWinServices()
        {
            base.Log(string.Format("Datex2Interface Services uninstall"));
            string strWorkingDir = OSP.TargetDir + "Installer";
            base.UnregisterService("Datex2Interface", strWorkingDir);
        }

        /// <summary>
        /// Registers Datex2Interface.exe as a service and sets default recovery options, but only
        /// when the executable exists in the adapter folder.
        /// </summary>
        void OmniaDatex2Interface_RegisterWinServices()
        {
            base.Log(string.Format("Datex2Interface Services Install"));

            string strTargetDir = OSP.TargetDir;

            string strMicroservicesRoot = strTargetDir + "Microservices";
            string strMicroservicesFolder = strMicroservicesRoot + "\\Adapters";

            string strMicroserviceFolder = strMicroservicesFolder + "\\Datex2Interface";
            string strMicroserviceExe = strMicroserviceFolder + "\\Datex2Interface.exe";

            if (File.Exists(strMicroserviceExe))
            { base.RegisterService("Datex2Interface", "Omnia Microservice - Datex2Interface", "Omnia Microservice Datex2Interface Service", strMicroserviceExe); }

            if (File.Exists(strMicroserviceExe))
            { base.RegisterService_SetRecoveryOptionsDefault("Datex2Interface"); }
        }




        /// <summary>
        /// Merges the saved Datex2Interface settings into the new ones. A missing backup or target
        /// folder is logged and skipped, and exceptions are logged without stopping the caller.
        /// </summary>
        public void UpdateFileConfigJsonDatex2Interface(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            
            if (Directory.Exists(strIniBackupDirectory))
            {

                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        FileConfigJsonDataParser objFileConfigJsonDataParser = new FileConfigJsonDataParser();

                        FileConfigJsonDataCompareResults objFileConfigJsonDataCompareResults = objFileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        base.Log(objFileConfigJsonDataCompareResults.GetStringInfo());

                        objFileConfigJsonDataCompareResults.NotifyLogEvent += HandleNotify_JsonLogEvent;

                        if (objFileConfigJsonDataCompareResults != null)
                        {
                            objFileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        base.Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string strMessage = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    base.Log(strMessage);
                }
            }
            else
            {
                string strMessage = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                base.Log(strMessage);
            }
        }

        /// <summary>
        /// A false result from GetBackupDirFromRegistry is treated as a new installation. Otherwise
        /// a non-blank backup directory leads to merging the *settings.json files of the
        /// Datex2Interface folder.
        /// </summary>
        public void OmniaDatex2Interface_UpdateActions()
        {

            base.Log("Update actions");

            bool bCheckRegistry = OSP.GetBackupDirFromRegistry();

            //Controllo update
            if (bCheckRegistry)
            { 
                if (OSP.BackupDir.Trim() != string.Empty)
                {

                    string strMicroserviceFolder_Backup = OSP.BackupDir + "\\Microservices" + "\\Adapters";
                    string strMicroserviceFolder_Target = OSP.TargetDir + "Microservices" + "\\Adapters";
                    string strMicroservice_Target = strMicroserviceFolder_Target + "\\Datex2Interface";
                    string strMicroservice_Backup = strMicroserviceFolder_Backup + "\\Datex2Interface";

                    UpdateFileConfigJsonDatex2Interface(strMicroservice_Target, strMicroservice_Backup, "*settings.json");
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


            return;
        }

        /// <summary>
        /// Searches the Datex2Interface folder and its subfolders for *settings.json files and logs
        /// each one it handles. An empty path or a missing folder only produces a warning.
        /// </summary>
        void OmniaDatex2Interface_SetFileJsonConfig(string strTargetDir)
        {
            String[] strFiles;

            //controllo se la cartella dell'Microservices esiste --> !MS non installato
            if (strTargetDir != string.Empty && System.IO.Directory.Exists(strTargetDir))
            {
                //Cerco il file config
                strFiles = System.IO.Directory.GetFiles(strTargetDir, "*settings.json", System.IO.SearchOption.AllDirectories);


                foreach (string strFile in strFiles)
                {
                    try
                    {
                        //*settings.json parameters
                        base.Log(string.Format("Set {0} file", strFile));

                        base.Log(string.Format("End of the {0} file setting", strFile));
                    }
                    catch (Exception ex)
                    {
                        string strError = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strFile, ex.ToString());
                        base.Log(strError);
                    }

                }
            }
            else
            {
                base.Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Builds TargetDir\Microservices\Adapters\Datex2Interface and passes it to the JSON
        /// settings step.
        /// </summary>
        void OmniaDatex2Interface_SetFileConfig()
        {

            string strMicroservicesRoot = OSP.TargetDir + "Microservices";
            string strMicroservicesFolder = strMicroservicesRoot + "\\Adapters";

            string strMicroserviceFolder = strMicroservicesFolder + "\\Datex2Interface";
            OmniaDatex2Interface_SetFileJsonConfig(strMicroserviceFolder);

            return;
        }

        /// <summary>
        /// Runs settings, service registration, then the merge from the backup, in the same order
        /// as the other adapters' commits.
        /// </summary>
        public void OmniaDatex2Interface_CommitActions()
        {
            OmniaDatex2Interface_SetFileConfig();
            OmniaDatex2Interface_RegisterWinServices();

            OmniaDatex2Interface_UpdateActions();
            return;
        }

        /// <summary>
        /// Recursively deletes the Datex2Interface folder under TargetDir.
        /// </summary>
        public void OmniaDatex2Interface_DeleteWorkingDirectories()
        {
            string strMicroservicesRoot = OSP.TargetDir + "\\Microservices";
            string strMicroservice = strMicroservicesRoot + "\\Adapters\\Datex2Interface";
            base.DeletePathRecursively(strMicroservice, true);
        }

        /// <summary>
        /// Backup, unregister and delete run in that order, so the folder is copied before it is
        /// removed.
        /// </summary>
        public void OmniaDatex2Interface_UninstallActions()
        {
            base.Log("---------------------------------------------------------------------------------------");
            base.Log("OMNIA Platform Installer - Omnia Datex2Interface Uninstall actions START");

            OmniaDatex2Interface_BackupBeforeUninstall();
            OmniaDatex2Interface_UnregisterWinServices();
            OmniaDatex2Interface_DeleteWorkingDirectories();

            base.Log("OMNIA Platform Installer - Omnia Datex2Interface Uninstall actions END");
            base.Log("---------------------------------------------------------------------------------------");
        }
        #endregion

        #region WAZEAdapter Install

        /// <summary>
        /// Unregisters the WAZE service, then deletes WazeAdapter.zip without extracting it. It
        /// then extracts WazeEventAdapter.zip and WazeTravelTimeAdapter.zip, each only if present,
        /// into the Adapters folder. If the delete throws, the catch marks the result false and
        /// neither archive is extracted.
        /// </summary>
        public bool OmniaWAZEAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRes = true;

            OmniaWAZEAdapter_UnregisterWinServices();

            try
            {
                string microservicesRoot = OSP.TargetDir + "\\Microservices";
                string microservicesFolder = microservicesRoot + "\\Adapters";               
                string wazeAdapterZip = microservicesFolder + "\\WazeAdapter.zip";
                // The combined archive is removed before the loop, so only the two separate
                // archives listed below are unpacked.
                if (File.Exists(wazeAdapterZip))
                {
                    base.Log(string.Format("Delete old file zip {0}", wazeAdapterZip));
                    File.Delete(wazeAdapterZip);
                }
                string wazeEventAdapterZip = microservicesFolder + "\\WazeEventAdapter.zip";
                string wazeTravelTimeAdapterZip = microservicesFolder + "\\WazeTravelTimeAdapter.zip";
                List<string> _lstMicroservices = new List<string>();
                _lstMicroservices.Add(wazeEventAdapterZip);
                _lstMicroservices.Add(wazeTravelTimeAdapterZip);

                foreach (string file in _lstMicroservices)
                {
                    if (File.Exists(file))
                    {
                        // A failed extraction of one archive marks the result false, but the other
                        // archive is still attempted.
                        if (!base.UnZipFiles(file, Path.GetDirectoryName(file), null, false))
                        {
                            bRes = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRes = false;
                string strLog = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                base.Log(strLog);
            }

            // Same exit rule as the other CheckUnzip methods: return unless the caller asked for a
            // failure to be shown and thrown.
            if (!bShowMessageAndThrowException || bRes)
            {
                return bRes;
            }

            string strErrMsg = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

            MessageBox.Show(strErrMsg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

            throw new InstallException(strErrMsg);
        }

        /// <summary>
        /// Returns only the step count for the WAZE backup, passing a throwaway size of -1.
        /// </summary>
        public void OmniaWAZEAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaWAZEAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
            return;
        }

        /// <summary>
        /// Resets iStep to 0 and measures the whole Microservices tree under the given root, which
        /// must end with a separator.
        /// </summary>
        public void OmniaWAZEAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            iStep = 0;

            string strMicroservicesRoot = strOmniaNetDirRoot + "Microservices";

            GetDimAndStep(strMicroservicesRoot, ref lDim, ref iStep);
            return;
        }

        #endregion
    }
}
