/*
 * Holds the installer steps for a Utopia application server, plus one hosts-file step shared with
 * web and workstation setups. The constants at the top hold default account names, share names and
 * descriptions, custom-action folder names, registry subkeys and message texts. The methods read
 * and change one shared parameter set through OSP. They validate server names and addresses,
 * showing a message box and throwing InstallException on failure. They back up six resource
 * folders while raising progress events, write server names into ini files, create a local account
 * with drive access rules, and share and map the target drive.
 * UtopiaAppServerMoveMachineReferences swaps in new parameters, reruns the DSN and ini steps, then
 * restores the old ones.
 */
using System;
using System.IO;
using System.Configuration.Install;
using System.Windows.Forms;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Elvovia.Setup.ClassLibraries.CustomActions;
using System.Data.SqlClient;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        /// <summary>
        /// Constant display values
        /// </summary>
        private const string DEFAULT_USER_NAME_APP_SERVER = "omniauser";
        /// <summary>
        /// Constant display values
        /// </summary>
        private const string DEFAULT_USER_PSWD_APP_SERVER = "PLACEHOLDER_PASSWORD";
        /// <summary>
        /// Constant display values
        /// </summary>
        private const string DEFAULT_USER_NAME_FNET = "omnianet";
        /// <summary>
        /// Constant display values
        /// </summary>
        private const string DEFAULT_USER_PSWD_FNET = "PLACEHOLDER_PASSWORD";
        /// <summary>
        /// Constant display values
        /// </summary>
        private const string DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_NAME_APPS = "APPS";
        /// <summary>
        /// Constant display values
        /// </summary>
        private const string DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_DESCR_APPS = "Utopia Apps Target Drive Share";
        /// <summary>
        /// Constant display values
        /// </summary>
        private const string DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_NAME_DATA = "DATA";
        /// <summary>
        /// Constant display values
        /// </summary>
        private const string DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_DESCR_DATA = "Utopia Data Target Drive Share";
        /// <summary>
        /// Constant custom actions folders
        /// </summary>
        private const string GAC_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupCommonLibrariesCustomActions";
        /// <summary>
        /// UTO_CUSTOM_ACTIONS_DIRECTORY is combined with TargetDir + "Installer\" in
        /// UtopiaAppServerBackupBeforeUninstall to find the setup log files that are moved into the
        /// backup folder.
        /// </summary>
        private const string UTO_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupUtopiaAppsCustomActions";
        private const string APP_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupAppsCustomActions";
        /// <summary>
        /// Constant custom actions folders
        /// </summary>
        private const string DBS_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupDbComponentsCustomActions";
        private const string WEBC_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupWebCommonsCustomActions";
        /// <summary>
        /// Constant custom actions folders
        /// </summary>
        private const string WEB_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupWebCustomActions";
        private const string WRK_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupWorkstationCustomActions";
        private const string WCM_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupWCMServiceCustomActions";
        /// <summary>
        /// Constant custom actions folders
        /// </summary>
        private const string OMNIASRV_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupOmniaServerCustomActions";
        /// <summary>
        /// Constant custom actions folders
        /// </summary>
        private const string MS_CORE_MANAGERS_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupCoreManagersCustomActions";
        /// <summary>
        /// Constant custom actions folders
        /// </summary>
        private const string MS_DATA_SYNC_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupDataSyncCustomActions";
        private const string MS_NET_EVENTS_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupNetworkEventsCustomActions";
        private const string MS_ELEC_SIGNS_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupElectronicSignsCustomActions";
        private const string MS_SIGNAL_GROUPS_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupSignalGroupsCustomActions";
        private const string MS_SCATS_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupScatsAdapterCustomActions";
        private const string MS_QMIC_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupQMICAdapterCustomActions";
        private const string MS_PTV_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupPTVAdapterCustomActions";
        private const string MS_NTCIP1209_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupNTCIP1209AdapterCustomActions";
        private const string MS_NTCIP1204_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupNTCIP1204AdapterCustomActions";
        private const string MS_NTCIP1206_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupNTCIP1206AdapterCustomActions";
        private const string MS_ADAM_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupADAMAdapterCustomActions";
        private const string MS_GENETEC_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupGENETECAdapterCustomActions";
        private const string MS_FLUX_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupFLUXAdapterCustomActions";
        private const string MS_RMC_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupRMCDataSyncCustomActions";
        private const string MS_IVRID_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupIVRIDispatcherAdapterCustomActions";
        private const string MS_TAT_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupTattileAdapterCustomActions";
        private const string MS_MVDS_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupMVDSAdapterCustomActions";
        private const string MS_AMS_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupAssetManagementSystemsCustomActions";
        private const string MS_PD_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupQuavenor2020CustomActions";
        private const string MS_RTMS_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupRtmsAdapterCustomActions";
        private const string MS_SNAPS_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupSNAPSAdapterCustomActions";
        private const string MS_DLA_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupDataLakeAdapterCustomActions";
        private const string MS_SWARM_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupSWARMAdapterCustomActions";
        private const string MS_ELA_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupElasticAdapterCustomActions";
        private const string MS_TTRDA_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupTomTomRealTimeDataFeedAdapterCustomActions";
        private const string MS_TTA_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupTomTomAdapterCustomActions";
        private const string MS_WAZE_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupWAZEAdapterCustomActions";
        private const string MS_QPRO_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupQPROAdapterCustomActions";
        private const string MS_ARHA_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupARHAdapterCustomActions";
        private const string MS_HEREA_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupHEREAdapterCustomActions";
        private const string MS_ISUA_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupISUAdapterCustomActions";
        private const string MS_SIGNAL_FEEDEXP_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupSignalFeedbackExporterCustomActions";
        private const string MS_CCAM_MG_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupCCAMMessageGeneratorCustomActions";
        private const string MS_PUBLIC_MTP_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupPublicTransportPriorityCustomActions";
        private const string MS_TGS_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupTrafficGatewayServiceCustomActions";
        private const string MS_LCSE_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupLCSEngineCustomActions";
        private const string MS_SURA_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupSurvisionAdapterCustomActions";
        private const string MS_OPCUA_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupOPCUAElectronicSignsServerCustomActions";
        private const string MS_DATI_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupDatex2InterfaceCustomActions";
        private const string MS_TT_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupTravelTimeCustomActions";
        private const string MS_IA_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupInstationAdapterCustomActions";
        private const string MS_WFM_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupWorkFlowManagerCustomActions";
        private const string MS_WOND_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupWonderwareAdapterCustomActions";
        private const string MS_IRD_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupIRDAdapterCustomActions";
        private const string MS_APM_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupAPMAdapterCustomActions";
        private const string MS_CLOG_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupCitilogAdapterCustomActions";
        private const string MS_OHVD_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupOHVDAdapterCustomActions";
        private const string MS_ACYC_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupAcyclicaAdapterCustomActions";
        private const string MS_WIMT_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupWIMTransactionAggregatorCustomActions";
        private const string MS_UTCI_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupUTCInterfaceCustomActions";
        private const string MS_NTCIP1203_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupNTCIP1203AdapterCustomActions";
        private const string MS_CORE_EXT_MANAGERS_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupCoreExtensionManagersCustomActions";

        private const string MS_ADISC_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupAssetDiscoveryAdapterCustomActions";
        private const string MS_MKTTP_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupMKTTParkAdapterCustomActions";
        private const string MS_TTIT_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupTomTomIntTrafficAdapterCustomActions";
        private const string MS_PATS_ADAPTER_CUSTOM_ACTIONS_DIRECTORY = "OmniaSetupPATrafficServiceAdapterCustomActions";

        /// <summary>
        /// REGISTRY values
        /// </summary>
        private const String REGISTRY_SUBKEY_PRODUCT_INFO_BLOCKAPP = @"Braroro Elvovia Utopia Applications";
        private const String REGISTRY_SUBKEY_PRODUCT_INFO_BLOCK_2 = @"Braroro Elvovia Omnia DBComponents";

        /// <summary>
        /// Message Pop-Up
        /// </summary>
        private const String MSG_PRODUCT_INFO_BLOCK_APP = "This is a Utopia Server - please install Applications setup on another machine";
        private const String MSG_PRODUCT_INFO_BLOCK_2 = "This is a Omnia DB Server - please install workstation setup on another machine";
        private const String MSG_PRODUCT_INFO_MANDATORY = "Please Install Prerequirement: Elvovia Omnia Common Libraries";
        /// <summary>
        /// Each of these three formats takes {0} = host name and {1} = IP address.
        /// UtopiaAppServerCheckInputData shows the result in a message box and also uses it as the
        /// InstallException message.
        /// </summary>
        private const String MSG_IP_ADDRESS_BLOCK_3 = "Wrong Hostname: {0} or IP Address: {1} - please launch setup on the right machine";
        private const String MSG_IP_ADDRESS_BLOCK_4 = "DB Server Name: {0} IP Address: {1} not found, ping test failed - please check DB Machine address";
        private const String MSG_IP_ADDRESS_BLOCK_5 = "WEB Server Name: {0} IP Address: {1} not found, ping test failed - please check Web Machine address";
        /// <summary>
        /// Constants
        /// </summary>
        private const String DEFAULT_ENV_PATH_FLASH_EXE = "avmPath";
        private OmniaSetupParameters _osp;

        /*****************
         * GENERIC OMNIA
         *****************/
        // This method will be used by the following machines:
        // Application
        // Web
        // Workstation
        public bool ConfigureFileHosts()
        {
            // Appends one "IP  name" line to the system hosts file for each of the DB, application
            // and web servers. A role is skipped when its IP or name is blank, when its exact line
            // is already in the file, or when it would repeat a line written for an earlier role.
            // The method returns false instead of throwing when anything fails.
            bool bRes = true;
            Log("Set file Hosts");
            string sFilePath = string.Empty;
            try
            {
                // GetFolderPath(System) gives the Windows system directory, and the hosts file
                // sits under drivers/etc inside it. Windows accepts the forward slashes in the
                // combined path.
                sFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers/etc/hosts");
                Log(String.Format("File hosts - Path: {0}", sFilePath));

                // Trim is called on each value without a null check. A null IP or name throws
                // NullReferenceException, which the catch below turns into a false result.
                bool bDatabase = OSP.DBServerIP.Trim() != string.Empty && OSP.DBServerName.Trim() != string.Empty;
                bool bApplication = OSP.AppServerIP.Trim() != string.Empty && OSP.AppServerName.Trim() != string.Empty;
                bool bWeb = OSP.WebServerIP.Trim() != string.Empty && OSP.WebServerName.Trim() != string.Empty;

                // Each line is the trimmed IP, two spaces, then the trimmed name. The same format
                // is used for the Contains check, so an existing entry written with other spacing,
                // such as a tab, is not recognised and gets appended again.
                string sDBString = bDatabase ? String.Format("{0}  {1}", OSP.DBServerIP.Trim(), OSP.DBServerName.Trim()) : string.Empty;
                string sAppString = bApplication ? String.Format("{0}  {1}", OSP.AppServerIP.Trim(), OSP.AppServerName.Trim()) : string.Empty;
                string sWebString = bWeb ? String.Format("{0}  {1}", OSP.WebServerIP.Trim(), OSP.WebServerName.Trim()) : string.Empty;

                // The file is read once, before any append. The existence checks therefore only
                // see lines from earlier runs, and duplicates between roles in this run are caught
                // by comparing the strings instead.
                String sF = File.ReadAllText(sFilePath);

                //check if the references already exist into file hosts
                bool bCheckDBExist = bDatabase ? (sF.Contains(sDBString)) : true;
                // A disabled role counts as "already present", so nothing is written for it.
                bool bCheckAppExist = bApplication ? (sF.Contains(sAppString)) : true;
                bool bCheckWebExist = bWeb ? (sF.Contains(sWebString)) : true;

                // AppendText adds to the end of the file. An access failure here lands in the
                // catch and is reported as ERROR_WRITE_FILE_HOSTS.
                using (StreamWriter w = File.AppendText(sFilePath))//append
                {
                    if (bDatabase && !bCheckDBExist)
                        w.WriteLine(sDBString);
                    else if (bDatabase)
                        Log(String.Format("File hosts - Reference: {0} already exist", sDBString));

                    // When the application server and DB server are the same host with the same
                    // IP, both strings are equal. The app line is then skipped so the DB line
                    // written above is not duplicated.
                    if (bApplication && sAppString != sDBString)
                    {
                        if (!bCheckAppExist)
                            w.WriteLine(sAppString);
                        else
                            Log(String.Format("File hosts - Reference: {0} already exist", sAppString));
                    }

                    // The web line is written only if it differs from both the app and DB lines.
                    // For example, a single-machine setup with all three roles on one host gets
                    // exactly one hosts entry.
                    if (bWeb && sWebString != sAppString && sWebString != sDBString)
                    {
                        if (!bCheckWebExist)
                            w.WriteLine(sWebString);
                        else
                            Log(String.Format("File hosts - Reference: {0} already exist", sWebString));
                    }
                }
            }
            catch (Exception exc)
            {
                bRes = false;
                // The error is recorded through SetErrorInfo with the file path, then logged. The
                // caller sees only the false return.
                SetErrorInfo(ERROR_WRITE_FILE_HOSTS, exc, sFilePath);
                Log(LastErrorCodePrefixString);
            }
            return bRes;
		}

        /****************
         * APP SERVER
         ***************/
        // This method will be used only by the Omnia Application Server
        public bool UtopiaAppServerCheckBlocksAndRequirements(bool bShowMessageAndThrowException)
        {
            bool bRes = true;
            return bRes;
        }

        // This method will be used only by the Omnia Application Server
        public bool UtopiaAppServerCheckInputData(bool bShowMessageAndThrowException)
        {
            // Runs three checks in a fixed order: application server, then DB server, then web
            // server. bRes is never set back to true. With bShowMessageAndThrowException false,
            // all three checks run and any failure yields false. With it true, the first failing
            // check shows a Hand-icon message box and throws InstallException, so later checks are
            // not reached.
            bool bRes = true;
            bool bCheckMachine;
            string sMessage;

            //Check Application Server
            if ( OSP.AppServerName != null && OSP.AppServerName != string.Empty && 
                 OSP.AppServerIP != null && OSP.AppServerIP != string.Empty )
            {
                // The application server check needs both name and IP to be non-empty. It passes
                // them to CheckIfHostnameAndIpAddressIsMy, and a false result fails this step.
                bCheckMachine = CheckIfHostnameAndIpAddressIsMy(OSP.AppServerName, OSP.AppServerIP);
                if ( !bCheckMachine )
                {
                    bRes = false;
                }
            }
            else
            {
                bRes = false;
                Log(String.Format("###ERROR: Wrong Hostname: {0} and IP Address: {1} inserted for Application Server ({0})", 
                                  OSP.AppServerName, OSP.AppServerIP));
            }
            // The message box is modal and appears before the throw, so the user sees the reason
            // before the installer handles the exception.
            if ( bShowMessageAndThrowException && !bRes )
            {
                sMessage = string.Format(MSG_IP_ADDRESS_BLOCK_3, OSP.AppServerName, OSP.AppServerIP);
                System.Windows.Forms.MessageBox.Show(sMessage,
                                                     "Warning",
                                                     MessageBoxButtons.OK,
                                                     MessageBoxIcon.Hand,
                                                     MessageBoxDefaultButton.Button1);
                throw new InstallException(sMessage);
            }

            //Check Database Server
            if ( OSP.DBServerIP != null && OSP.DBServerIP != string.Empty )
            {
                // The DB check requires only a non-empty IP. DBServerName is passed to
                // CheckIfIpAddressOnTheNetwork whatever its value, and it is also what the error
                // log shows when the IP is empty.
                bCheckMachine = CheckIfIpAddressOnTheNetwork(OSP.DBServerName, OSP.DBServerIP);
                if ( !bCheckMachine )
                {
                    bRes = false;
                }
            }
            else
            {
                bRes = false;
                Log(String.Format("###ERROR: Wrong references inserted for Database Server ({0})", 
                                  OSP.DBServerName));
            }
            // When throwing is enabled, bRes can only be false here because of the DB check, since
            // an application-server failure would already have thrown above.
            if ( bShowMessageAndThrowException && !bRes )
            {
                sMessage = string.Format(MSG_IP_ADDRESS_BLOCK_4, OSP.DBServerName, OSP.DBServerIP);
                System.Windows.Forms.MessageBox.Show(sMessage,
                                                     "Warning",
                                                     MessageBoxButtons.OK,
                                                     MessageBoxIcon.Hand,
                                                     MessageBoxDefaultButton.Button1);
                throw new InstallException(sMessage);
            }

            //Check Web Server
            if ( OSP.WebServerIP != null && OSP.WebServerIP != string.Empty )
            {
                // Same rule as the DB check: only WebServerIP must be non-empty.
                bCheckMachine = CheckIfIpAddressOnTheNetwork(OSP.WebServerName, OSP.WebServerIP);
                if ( !bCheckMachine )
                {
                    bRes = false;
                }
            }
            else
            {
                bRes = false;
                Log(String.Format("###ERROR: Wrong references inserted for Web Server ({0})",
                                  OSP.WebServerName));
            }
            if ( bShowMessageAndThrowException && !bRes )
            {
                sMessage = string.Format(MSG_IP_ADDRESS_BLOCK_5, OSP.WebServerName, OSP.WebServerIP);
                System.Windows.Forms.MessageBox.Show(sMessage,
                                                     "Warning",
                                                     MessageBoxButtons.OK,
                                                     MessageBoxIcon.Hand,
                                                     MessageBoxDefaultButton.Button1);
                throw new InstallException(sMessage);
            }

            // When throwing is enabled, reaching this line means all three checks passed, so the
            // result is true.
            return bRes;
        }

        // This method will be used only by the Omnia Application Server
        public void UtopiaAppServerBackupResources_GetStep(string strDirRoot, ref int iStep)
        {
            // Wrapper for callers that want only the step count. It seeds lDim with -1 and
            // discards the size that GetDimAndStep accumulates.
            long lDim = -1;
            UtopiaAppServerBackupResources_GetDimAndStep(strDirRoot, ref lDim, ref iStep);
        }
        public void UtopiaAppServerBackupResources_GetDimAndStep(string strDirRoot, ref long lDim, ref int iStep)
        {
            // iStep always restarts at 0. lDim is not reset, so its starting value comes from the
            // caller (-1 from the wrapper above), and each GetDimAndStep call below adds to both
            // through ref.
            iStep = 0;

            // Paths are joined by plain concatenation, so strDirRoot must end with a backslash.
            // "D:\Utopia\" gives "D:\Utopia\Global\Exe", but "D:\Utopia" would give
            // "D:\UtopiaGlobal\Exe".
            string strResourceExe = strDirRoot + @"Global\Exe";
            string strResourceDll = strDirRoot + @"Global\Dll";
            string strResourceIni = strDirRoot + @"Global\Ini";
            string strResourceTcp = strDirRoot + @"Global\Tcp";
            string strDatiLancio  = strDirRoot + @"DatiUtente\Lancio";
            string strApps        = strDirRoot + @"Apps";

            // These six folders must stay the same, and in the same order, as the six copies in
            // UtopiaAppServerBackupResources. The step total reported to the progress bar is
            // computed from them.
            GetDimAndStep(strResourceExe, ref lDim, ref iStep);
            GetDimAndStep(strResourceDll, ref lDim, ref iStep);
            GetDimAndStep(strResourceIni, ref lDim, ref iStep);
            GetDimAndStep(strResourceTcp, ref lDim, ref iStep);

            GetDimAndStep(strDatiLancio, ref lDim, ref iStep);
            GetDimAndStep(strApps, ref lDim, ref iStep);
        }

        // This method will be used only by the Omnia Application Server
        public string UtopiaAppServerBackupResources(InstallationType iInstallationType)
        {
            // Copies the six resource folders from TargetDir into a backup root chosen by
            // GetBackupDir for the given installation type, and returns that root. It counts the
            // steps first so the progress bar can be given a total, then raises one progress event
            // after each copy.
            string strDirRoot = OSP.TargetDir;
            string strDirRootBackup = GetBackupDir(iInstallationType);
            // The update time comes from _dtStartOperation, formatted as day/month/year with a
            // 24-hour clock, and is stored only on the parameter object at this point.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");

            int iStep = 0;
            UtopiaAppServerBackupResources_GetStep(strDirRoot, ref iStep);
            // The backup location is stored in OSP and written to the registry before any folder
            // is copied.
            OSP.BackupDir = strDirRootBackup;
            OSP.SetBackupDirInRegistry();

            // The first event carries the step total computed above. Each later call passes -1 for
            // both numbers and follows one CopyDirectory, giving six calls for six counted
            // folders.
            FireProgressBarEvent("progress_bar", "AppServerBackupResources", iStep, -1);
            Log("---------------------------------------------------------------------------------------");
            string strResourceExe = strDirRoot + @"Global\Exe";
            // Unlike the source paths, backup paths add a leading backslash. This expects
            // GetBackupDir to return a path without a trailing separator, otherwise the result
            // contains a doubled backslash.
            string strResourceExeBackup = strDirRootBackup + @"\Global\Exe";

            string strResourceDll = strDirRoot + @"Global\Dll";
            string strResourceDllBackup = strDirRootBackup + @"\Global\Dll";

            string strResourceIni = strDirRoot + @"Global\Ini";
            string strResourceIniBackup = strDirRootBackup + @"\Global\Ini";

            string strResourceTcp = strDirRoot + @"Global\Tcp";
            string strResourceTcpBackup = strDirRootBackup + @"\Global\Tcp";

            string strDatiLancio = strDirRoot + @"DatiUtente\Lancio";
            string strDatiLancioBackup = strDirRootBackup + @"\DatiUtente\Lancio";

            string strApps = strDirRoot + @"Apps";
            string strAppsBackup = strDirRootBackup + @"\Apps";

            CopyDirectory(strResourceExe, strResourceExeBackup);
            FireProgressBarEvent("progress_bar", "AppServerBackupResources", -1, -1);

            CopyDirectory(strResourceDll, strResourceDllBackup);
            FireProgressBarEvent("progress_bar", "AppServerBackupResources", -1, -1);

            CopyDirectory(strResourceIni, strResourceIniBackup);
            FireProgressBarEvent("progress_bar", "AppServerBackupResources", -1, -1);

            CopyDirectory(strResourceTcp, strResourceTcpBackup);
            FireProgressBarEvent("progress_bar", "AppServerBackupResources", -1, -1);

            CopyDirectory(strDatiLancio, strDatiLancioBackup);
            FireProgressBarEvent("progress_bar", "AppServerBackupResources", -1, -1);

            CopyDirectory(strApps, strAppsBackup);
            FireProgressBarEvent("progress_bar", "AppServerBackupResources", -1, -1);

            // UtopiaAppServerBackupBeforeUninstall uses this returned root as the destination for
            // the moved setup logs.
            return strDirRootBackup;
        }

        // This method will be used only by the Omnia Application Server
        public void UtopiaAppServerBackupBeforeUninstall()
        {
            // Passing false asks GetInstallationType to classify the existing install rather than
            // forcing a new install, so the backup runs only when it reports something other than
            // NEW_INSTALLATION.
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if ( iInstallationType != InstallationType.NEW_INSTALLATION )
            {
                // All six resource folders are copied before the logs are moved, so the backup
                // folder exists by the time MoveFileTypeFromDirectory runs.
                string strDirRootBackup = UtopiaAppServerBackupResources(iInstallationType);
                Log("************* End Backup **************");
                if ( !bNewInstall )
                {
                    string strDirRootSetupFileLog = OSP.TargetDir + "Installer\\" + UTO_CUSTOM_ACTIONS_DIRECTORY;
                    // The pattern matches file names ending in "_" followed by
                    // UTO_SETUP_PRODUCT_LOG, taken from the custom-action folder under
                    // TargetDir\Installer.
                    string pattern = string.Format("*_{0}", UTO_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strDirRootSetupFileLog, strDirRootBackup, pattern,true);
                }
            }
            else
                Log("New installation - no backup to be performed");
        }

        // This method will be used only by the Omnia Application Server
        public void UtopiaAppServerSetUpdateInfo(bool bNewInstall)
        {
            // Writes the start-of-operation time as the last update date into the registry, except
            // for a new installation, which keeps no update time.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
                Log("New installation - no update time will be inserted in the registry");
        }

        // This method will be used only by the Omnia Application Server
        void SetSysConfIni()
        {
            // Builds TargetDir + "Data\dbase\SysConf.ini", which also relies on TargetDir ending
            // in a backslash. It then asks ReplaceInFile to swap the default application and web
            // server names for the values in OSP.
            Log("Set SysConf.ini");
            string sTargetOmniaServer = OSP.TargetDir;
            string sFileSysConfIni = sTargetOmniaServer + @"Data\dbase";
            sFileSysConfIni += @"\SysConf.ini";
            string sMessage;
            string sValue;
            try
            {
                sMessage = string.Format("SysConf.ini - Path: {0} Application Server: {1}", sFileSysConfIni, OSP.AppServerName);
                Log(sMessage);
                // The CFileIni object is only used for its FileExist test. The edits themselves go
                // through ReplaceInFile on the path.
                CFileIni fiSysConfIni = new CFileIni(sFileSysConfIni, FileLog);
                if( fiSysConfIni.FileExist )
                {
                    ReplaceInFile(sFileSysConfIni, DEFAULT_APP_SERVER_NAME, OSP.AppServerName);
                    ReplaceInFile(sFileSysConfIni, DEFAULT_WEB_SERVER_NAME, OSP.WebServerName);
                }
                else
                {
                    sMessage = string.Format("###ERROR: SysConf.ini not found - Path: {0} ", sFileSysConfIni);
                    Log(sMessage);
                }
            }
            catch (Exception exc)
            {
                // Errors are logged and swallowed, and the method returns void, so callers such as
                // UtopiaAppServerSetFileIni cannot tell whether the file was changed.
                sValue = string.Format("###ERROR: Configuring SysConf.ini Path: {0} - Error details: {1}", sFileSysConfIni, exc.ToString());
                Log(sValue);
            }
        }

        // This method will be used only by the Omnia Application Server
        void SetProcessiIni()
        {
            // Same steps as SetSysConfIni, applied to Data\dbase\Processi.ini under TargetDir,
            // with both the application and web server defaults replaced.
            Log("Set Processi.ini");
            string sTargetOmniaServer = OSP.TargetDir;
            string sFileSysConfIni = sTargetOmniaServer + @"Data\dbase";
            sFileSysConfIni += @"\Processi.ini";
            string sMessage;
            string sValue;
            try
            {
                sMessage = string.Format("Processi.ini - Path: {0} Application Server: {1}", sFileSysConfIni, OSP.AppServerName);
                Log(sMessage);
                CFileIni fiSysConfIni = new CFileIni(sFileSysConfIni, FileLog);
                if (fiSysConfIni.FileExist)
                {
                    ReplaceInFile(sFileSysConfIni, DEFAULT_APP_SERVER_NAME, OSP.AppServerName);
                    ReplaceInFile(sFileSysConfIni, DEFAULT_WEB_SERVER_NAME, OSP.WebServerName);
                }
                else
                {
                    sMessage = string.Format("###ERROR: Processi.ini not found - Path: {0} ", sFileSysConfIni);
                    Log(sMessage);
                }
            }
            catch (Exception exc)
            {
                sValue = string.Format("###ERROR: Configuring Processi.ini Path: {0} - Error details: {1}", sFileSysConfIni, exc.ToString());
                Log(sValue);
            }
        }

        // This method will be used only by the Omnia Application Server
        void SetMapIni()
        {
            // Applies only the application-server replacement to Data\dbase\Map.ini. The web
            // server default is left as it is in this file.
            Log("Set Map.ini");
            string sTargetOmniaServer = OSP.TargetDir;
            string sFileSysConfIni = sTargetOmniaServer + @"Data\dbase";
            sFileSysConfIni += @"\Map.ini";
            string sMessage;
            string sValue;
            try
            {
                sMessage = string.Format("Map.ini - Path: {0} Application Server: {1}", sFileSysConfIni, OSP.AppServerName);
                Log(sMessage);
                CFileIni fiSysConfIni = new CFileIni(sFileSysConfIni, FileLog);
                if (fiSysConfIni.FileExist)
                {
                    this.ReplaceInFile(sFileSysConfIni, DEFAULT_APP_SERVER_NAME, OSP.AppServerName);
                }
                else
                {
                    sMessage = string.Format("###ERROR: Map.ini not found - Path: {0} ", sFileSysConfIni);
                    Log(sMessage);
                }
            }
            catch (Exception exc)
            {
                sValue = string.Format("###ERROR: Configuring Map.ini - Path={0} - Error details: {1}", sFileSysConfIni, exc.ToString());
                Log(sValue);
            }
        }

        //This method will be used only by the Omnia Web Server
        void SetFrontendIni()
        {
            // Works on Apps\Frontend\Frontend.ini under TargetDir. The default web server name is
            // replaced with OSP.WebServerIP, not WebServerName, even though the log line prints
            // the name.
            Log("Set Frontend.ini");
            string sTargetOmniaServer = OSP.TargetDir;
            string sFileSysConfIni = sTargetOmniaServer + @"Apps";
            sFileSysConfIni += @"\Frontend\Frontend.ini";
            string sMessage;
            string sValue;
            try
            {
                sMessage = string.Format("Frontend.ini - Path: {0} Web Server: {1}", sFileSysConfIni, OSP.WebServerName);
                Log(sMessage);
                CFileIni fiSysConfIni = new CFileIni(sFileSysConfIni, FileLog);
                if (fiSysConfIni.FileExist)
                {
                    this.ReplaceInFile(sFileSysConfIni, DEFAULT_WEB_SERVER_NAME, OSP.WebServerIP);
                }
                else
                {
                    sMessage = string.Format("###ERROR: Frontend.ini not found - Path: {0} ", sFileSysConfIni);
                    Log(sMessage);
                }
            }
            catch (Exception exc)
            {
                sValue = string.Format("###ERROR: Configuring Frontend.ini - Path={0} - Error details: {1}", sFileSysConfIni, exc.ToString());
                Log(sValue);
            }
        }

        // This method will be used only by the Omnia Application Server
        public void UtopiaAppServerSetFileIni()
        {
            // Only SysConf.ini and Processi.ini are updated here, in that order. Map.ini and
            // Frontend.ini are not touched by this call.
            SetSysConfIni();
            SetProcessiIni();
        }

        // This method will be used only by the Omnia Application Server
        public void UtopiaAppServerSetFileConfig()
        {
        }

        // This method will be used only by the Omnia Application Server
        public bool UtopiaAppServerSetWorkstation()
        {
            bool bRes = true;
            return bRes;
        }

        // This method will be used only by the Omnia Application Server
        public bool UtopiaAppServerCreateLocalAccountAndAddAccessRules()
        {
            // Creates the local account named by DEFAULT_USER_NAME_APP_SERVER, then adds two
            // full-control rules on the root of the target drive: one for that account and one for
            // EVERYONE. Every failure is logged and turns the result false, but only a failed
            // account creation skips the rules.
            bool bRes = true;
            try
            {
                bool bSuccess;

                //create local account (password from the setup parameters, default if not given)
                string strPassword = OSP.AppServerUserPassword != string.Empty ? OSP.AppServerUserPassword : DEFAULT_USER_PSWD_APP_SERVER;
                // Only an empty-string password triggers the default; a null AppServerUserPassword
                // is not equal to string.Empty, so it is passed on unchanged.
                bSuccess = CreateLocalWindowsAccount(DEFAULT_USER_NAME_APP_SERVER, strPassword, "Omnia user");
                if ( bSuccess )
                {
                    //full control target drive for local account
                    FileInfo fiTargetDir = new FileInfo(OSP.TargetDir);
                    // GetPathRoot reduces the target directory to its drive root, so the rules
                    // cover the whole drive. For example, "D:\Utopia\" becomes "D:\".
                    string driveRoot = Path.GetPathRoot(fiTargetDir.FullName);
                    bSuccess = CreateLocalWindowsAccountAccessRuleFullControl(DEFAULT_USER_NAME_APP_SERVER, driveRoot);
                    if ( !bSuccess )
                    {
                        bRes = false;
                        Log(string.Format("###ERROR: setting full control access rule to local account: '{0}' for target drive: '{1}'", DEFAULT_USER_NAME_APP_SERVER, driveRoot));
                    }

                    //full control target drive for EVERYONE
                    bSuccess = CreateLocalWindowsAccountAccessRuleFullControl("EVERYONE", driveRoot);
                    // The EVERYONE rule is attempted even when the account rule above failed. Each
                    // failure is logged separately.
                    if ( !bSuccess )
                    {
                        bRes = false;
                        Log(string.Format("###ERROR: setting full control access rule to 'Everyone' for target drive: '{0}'", driveRoot));
                    }
                }
                else
                {
                    bRes = false;
                    Log(string.Format("###ERROR:creating local account: '{0}'", DEFAULT_USER_NAME_APP_SERVER));
                }

            }
            catch (Exception exc)
            {
                // Exceptions from account creation or rule setting are caught here, so the method
                // reports failure only through its return value.
                bRes = false;
                Log(string.Format("###ERROR: creating local account - Error Details: {0}", exc.ToString()));
            }

            return bRes;
        }

        // This method will be used only by the Omnia Application Server
        void UtopiaAppServerRegisterWinServices()
        {
            string sPathSrc = OSP.TargetDir;
        }

        // This method will be used only by the Omnia Application Server
        void UtopiaAppServerRegisterAppPoolAndWebApp()
        {
        }

        // This method will be used only by the Omnia Application Server
        bool UtopiaAppServerSweeperOldApplicationsRemoved()
        {
            bool bRes = true;
            return bRes;

        }

        // This method will be used only by the Omnia Application Server
        void UtopiaAppServerModifyDatabases()
        {
            string sDataSource = string.Format(@"{0}\{1}", OSP.DBServerName, OSP.SqlServerInstanceName);
        }

        // This method will be used only by the Omnia Application Server
        public bool UtopiaAppServerShareTargetDrive(string strShareName, string strShareDescr)
        {
            // Shares the root of the drive holding TargetDir under the given name and description,
            // passing EVERYONE as the full-control account and an empty read-only account to
            // FileFolderShareManager. It returns false on a failed share or on any exception.
            bool bRes = true;
            Log("Share Target Drive");
            string strLogShare = string.Empty;
            try
            {
                // For a TargetDir of "D:\Utopia\", the shared path is "D:\".
                FileInfo fiTargetDir = new FileInfo(OSP.TargetDir);
                string driveRoot = Path.GetPathRoot(fiTargetDir.FullName);
                strLogShare = String.Format("Share Name: {0} Description: {1} Drive: {2}", strShareName, strShareDescr, driveRoot);
                string sPathSharing = string.Empty;
                string accountForAccessRuleFullControl = @"EVERYONE";
                string accountForAccessRuleReadOnly = string.Empty;

                // The manager is constructed with this instance of the setup tools.
                FileFolderShareManager ffsManager = new FileFolderShareManager(this);
                bool bSuccess = ffsManager.ShareFolder(driveRoot, strShareName, strShareDescr, sPathSharing, accountForAccessRuleFullControl, accountForAccessRuleReadOnly);
                if ( !bSuccess )
                {
                    bRes = false;
                    Log(string.Format("###ERROR: creating share {0}", strLogShare));
                }
            }
            catch (Exception exc)
            {
                // If the exception happens before strLogShare is built, for example while
                // resolving TargetDir, the log line shows an empty share description.
                bRes = false;
                Log(string.Format("###ERROR: creating share {0} - Error Details: {1}", strLogShare, exc.ToString()));
            }

            return bRes;
        }

        // This method will be used only by the Omnia Application Server
        public bool UtopiaAppServerShareFolder(string strSharePath, string strShareName, string strShareDescr)
        {
            // Same as UtopiaAppServerShareTargetDrive, but shares the exact path given instead of
            // a drive root.
            bool bRes = true;
            Log("Share Folder");
            string strLogShare = string.Empty;
            try
            {
                strLogShare = String.Format("Share Name: {0} Description: {1} Path: {2}", strShareName, strShareDescr, strSharePath);
                string sPathSharing = string.Empty;
                string accountForAccessRuleFullControl = @"EVERYONE";
                string accountForAccessRuleReadOnly = string.Empty;

                FileFolderShareManager ffsManager = new FileFolderShareManager(this);
                bool bSuccess = ffsManager.ShareFolder(strSharePath, strShareName, strShareDescr, sPathSharing, accountForAccessRuleFullControl, accountForAccessRuleReadOnly);
                if (!bSuccess)
                {
                    bRes = false;
                    Log(string.Format("###ERROR: creating share {0}", strLogShare));
                }
            }
            catch (Exception exc)
            {
                bRes = false;
                Log(string.Format("###ERROR: creating share {0} - Error Details: {1}", strLogShare, exc.ToString()));
            }

            return bRes;
        }

        // This method will be used only by the Omnia Application Server
        public void UtopiaAppServerMapSharedDrive(string strShareName, string strShareDriveMap)
        {
            Log("Map Network Drive");
            // The UNC path is built from the application server's name. With AppServerName
            // "UTOSRV" and share "APPS" it is \\UTOSRV\APPS, mapped to strShareDriveMap with empty
            // strings for the last two arguments.
            string strShareNameUnc = string.Format(@"\\{0}\{1}", OSP.AppServerName, strShareName);
            MapNetworkDrive(strShareNameUnc, strShareDriveMap, string.Empty, string.Empty);
        }

        // This method will be used only by the Omnia Application Server
        public void UtopiaAppServerMoveMachineReferences(OmniaSetupParameters fspNew)
        {
            // Clone the new parameters
            OmniaSetupParameters fspOld = new OmniaSetupParameters(this);
            // A fresh parameter object takes a copy of the current OSP so the original values can
            // be restored at the end.
            fspOld.Clone(OSP);

            // Set the new references into the old fsp
            OSP.Clone(fspNew);

            // The DSN and ini steps below read OSP, so they must run after the new values are
            // applied and before the restore.
            SetUtopiaDSN(true);

            // Configure registry and ini files with the newly selected fsp
            UtopiaAppServerSetFileIni();
            // The ini steps log their own errors instead of throwing, so the restore below is
            // reached unless SetUtopiaDSN throws.
            UtopiaAppServerSetFileConfig();

            // Go back to the initial fsp
            OSP.Clone(fspOld);
        }
    }
}
