/*
 * Sets up the web part of an Omnia install or upgrade. OmniaWebCommitActions is the main path: it
 * calls SetDSN, writes this machine's database and server values into the WebServicesApp and
 * WebDesktopApp Web.config files, registers an application pool and three applications through
 * WSM, and then runs OmniaWebUpdateActions. On an upgrade, OmniaWebUpdateActions carries settings,
 * data folders and license.xml from the backup directory into the new target. Paths and values
 * come from OSP, which these methods share and which OmniaWebMoveMachineReferences swaps out for a
 * while. Most steps catch and log their own errors, so one failing step does not stop the ones
 * after it.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region Public Methods

        /// <summary>
        /// Records the update time only when GetInstallationType maps bNewInstall to something
        /// other than NEW_INSTALLATION. The time is _dtStartOperation, the start of the operation
        /// rather than the moment this line runs. It is stored on OSP and then written to the
        /// registry. A fresh install only logs a message, so the registry keeps no update time for
        /// it.
        /// </summary>
        public void OmniaWebSetUpdateInfo(bool bNewInstall)
        {
            InstallationType iType = GetInstallationType(bNewInstall);

            if (iType != InstallationType.NEW_INSTALLATION)
            {
                // The format is fixed as two-digit day, two-digit month, four-digit year, then
                // 24-hour time with seconds. The slashes and the order of day and month do not
                // depend on the machine's culture settings. Anything that parses this value back
                // has to use the same pattern.
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        /// <summary>
        /// Does the same as OmniaWebSetUpdateInfo for the Web Commons product. It applies the same
        /// new-install check and the same date format, and writes through the same
        /// SetLastProductUpdateInRegistry call.
        /// </summary>
        public void OmniaWebCommonsSetUpdateInfo(bool bNewInstall)
        {
            InstallationType iType = GetInstallationType(bNewInstall);

            if (iType != InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");                
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        private void SetWinServicesConfig()
        {
            Log("Set config file");
            string strTargetDir = OSP.TargetDir;
            string strFolderWinServices = strTargetDir + @"\Web\WebServicesApp";
            string strConfigFilePath = strFolderWinServices + @"\FlashNetEventsManager\FlashNetEventsManager.exe.config";
        }

        private void SetWinAppsConfig()
        {
        }

        /// <summary>
        /// Replaces the database placeholders in WebServicesApp\web.config with the server name,
        /// SQL Server instance name and server IP from OSP. The three ReplaceInFile calls share one
        /// try block. If one of them throws, the replacements after it are skipped for this file
        /// and the exception is only logged. The caller still goes on to the WebDesktopApp file.
        /// </summary>
        private void SetWebServicesConfig()
        {
            Log("Set Omnia WebServices web.config file");

            string strTargetDir = OSP.TargetDir;
            string strFolderWebServices = strTargetDir + @"\Web\WebServicesApp";
            string strPathToWebServicesFile = strFolderWebServices + @"\web.config";
            
            try
            {
                //Change webservices app config
                this.ReplaceInFile(strPathToWebServicesFile, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
                // The instance placeholder is replaced with OSP.SqlServerInstanceName as it
                // stands, even when that is empty. For the web port, a fallback value is supplied.
                // For the instance, nothing is substituted; there is only the warning below.
                this.ReplaceInFile(strPathToWebServicesFile, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                this.ReplaceInFile(strPathToWebServicesFile, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);                

                // An empty instance name only adds a warning after the replacement has been done.
                // Compared with string.Empty, a null SqlServerInstanceName does not trigger the
                // warning.
                if (OSP.SqlServerInstanceName == string.Empty)
                {
                    Log(string.Format("#WARNING: {0} - SqlServerInstanceName not defined - Sql Server default instance is used", strPathToWebServicesFile)); 
                }                
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: setting Omnia WebServicesApp web.config file - Error Details: {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Replaces the app server IP, web server IP and web port placeholders in
        /// WebDesktopApp\Web.config with values from OSP. Everything runs in one try block, and any
        /// exception is logged with its full text rather than rethrown.
        /// </summary>
        private void SetWebDesktopAppConfig()
        {
            string strTargetDir = OSP.TargetDir;            
            string strPathToWebFile = strTargetDir + @"\Web\WebDesktopApp\Web.config";            

            try
            {
                Log("Set WebDesktopApp Web.config file");
                //Change WebDesktopApp Web.config file
                this.ReplaceInFile(strPathToWebFile, DEFAULT_APP_SERVER_IP, OSP.AppServerIP);
                this.ReplaceInFile(strPathToWebFile, DEFAULT_WEB_SERVER_IP, OSP.WebServerIP);

                // A null or empty port first gets a warning. Then OSP.SetWebPort is tried. Only
                // when it returns false is the port forced to "80". For example, if SetWebPort
                // fails on a machine where no port is stored, the placeholder below becomes 80.
                if ((OSP.WebServerPort == null) || (OSP.WebServerPort == String.Empty))
                {
                    Log(string.Format("#WARNING: {0} - Web port not configured", strPathToWebFile));                    
                    if (!OSP.SetWebPort())
                        OSP.WebServerPort = "80";
                }
                // This runs after the fallback above, so the port placeholder is never replaced
                // with a null or empty port while SetWebPort or the "80" default is in effect.
                this.ReplaceInFile(strPathToWebFile, DEFAULT_WEB_SERVER_PORT, OSP.WebServerPort);
                Log("End of the WebDesktopApp Web.config file setting");
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: setting WebDesktopApp Web.config file - Error Details: {0}", ex.ToString()));
            }
        }
        
        /// <summary>
        /// Rewrites both Web.config files, WebServicesApp first and then WebDesktopApp. Each of the
        /// two calls catches its own exceptions, so a failure in the services file does not stop
        /// the desktop file from being set.
        /// </summary>
        private void OmniaWebSetFileConfig()
        {
            SetWebServicesConfig();
            SetWebDesktopAppConfig();
        }

        /// <summary>
        /// Runs the given executable hidden, waits for it to finish and returns its exit code. Any
        /// exception during start, wait or close is recorded with SetErrorInfo under
        /// ERROR_REGISTER_SERVICE and the service name. The error prefix text is then logged.
        /// </summary>
        private int RegisterServiceExe(string strServExePath, string strServName)
        {
            
            int exitCode = 0;
            
            Log(string.Format("Register windows services {0} with file bat {1}", strServName, strServExePath));
            try
            {
                using (Process proc = new Process())
                {
                    ProcessStartInfo psi = proc.StartInfo;
                    psi.UseShellExecute = false;
                    psi.FileName = strServExePath;
                    psi.CreateNoWindow = true;
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    psi.Verb = "runas";
                    proc.Start();
                    // WaitForExit has no timeout, so the installer blocks for as long as the
                    // registration executable keeps running.
                    proc.WaitForExit();
                    exitCode = proc.ExitCode;
                    proc.Close();
                }
                
            }
            catch (System.Exception e)
            {
                // The value -9999 marks a failure where no nonzero exit code was read. For
                // example, if Start throws, exitCode is still 0 and becomes -9999. If the process
                // has already exited with 3 and a later call throws, 3 is returned unchanged.
                if (exitCode == 0)
                    exitCode = -9999;
                this.SetErrorInfo(ERROR_REGISTER_SERVICE, e, strServName);
                Log(this.LastErrorCodePrefixString);
            }

            return exitCode;
        }

        /// <summary>
        /// Works like RegisterServiceExe, but records failures under ERROR_UNREGISTER_SERVICE. It
        /// sets only the file name and a hidden window style before starting the process. It waits
        /// with no timeout and returns the exit code, or -9999 when an exception occurs before a
        /// nonzero code was read.
        /// </summary>
        private int UnregisterServiceExe(string strServExePath, string strServName)
        {
            
            int exitCode = 0;
            
            Log(string.Format("Unregister windows services  {0} with file bat {1}", strServName, strServExePath));
            try
            {
            using (Process proc = new Process())
            {
                ProcessStartInfo psi = proc.StartInfo;
                psi.FileName = strServExePath;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                proc.Start();
                proc.WaitForExit();
                exitCode = proc.ExitCode;
                proc.CloseMainWindow();
                proc.Close();
            }
            }
            catch (System.Exception e)
            {
                if (exitCode == 0)
                    exitCode = -9999;
                this.SetErrorInfo(ERROR_UNREGISTER_SERVICE, e, strServName);
                Log(this.LastErrorCodePrefixString);
            }
            return exitCode;
        }

        private void OmniaWebRegisterWinServices()
        {
        }

        private void OmniaWebModifyDatabases()
        {
        }        
        
        /// <summary>
        /// Sets up the web hosting for Omnia. It makes sure the default site has bindings on ports
        /// 443 and 80, removes any earlier registration through OmniaWebUnregisterAppPoolAndWebApp,
        /// and creates the "AP - Omnia Web" pool. It then adds the "Omnia" application with two
        /// child applications. Nothing here catches exceptions, so a failing WSM call goes straight
        /// to the caller.
        /// </summary>
        private void OmniaWebRegisterAppPoolAndWebApp()
        {

            // Both ports go through DefaultSiteUseExistingOrAddBindingPort, which per its name
            // reuses an existing binding or adds one. Running this again is meant not to stack
            // duplicate bindings.
            this.WSM.DefaultSiteUseExistingOrAddBindingPort(443);
            this.WSM.DefaultSiteUseExistingOrAddBindingPort(80);

            string strTargetDir = OSP.TargetDir;
            // These paths join TargetDir and "Web" with no separator, so TargetDir has to end in a
            // backslash. With TargetDir "C:\Omnia\" the three paths are "C:\Omnia\Web",
            // "C:\Omnia\Web\WebDesktopApp" and "C:\Omnia\Web\WebServicesApp".
            string strOEWebPath = strTargetDir + "Web";
            string strOEWebDekstopAppPath = strOEWebPath + @"\WebDesktopApp";
            string strOEWebServicesAppPath = strOEWebPath + @"\WebServicesApp";
            
            // This runs before the create calls, so whatever it removes is gone before the pool
            // and the three applications are added again.
            OmniaWebUnregisterAppPoolAndWebApp();

            // The pool uses runtime "v4.0" in "Integrated" mode. The parent application "Omnia"
            // and its two children all run in this one pool, by the exact pool name given here.
            this.WSM.CreateApplicationPool("AP - Omnia Web", "v4.0", "Integrated");
            this.WSM.AddApplication("Omnia", strOEWebPath, "AP - Omnia Web");
            this.WSM.AddApplication("Omnia/WebDesktopApp", strOEWebDekstopAppPath, "AP - Omnia Web");
            this.WSM.AddApplication("Omnia/WebServicesApp", strOEWebServicesAppPath, "AP - Omnia Web");
        }       

        /// <summary>
        /// Rewrites the Web.config files with another machine's values without changing OSP for
        /// good. The current OSP is cloned into a new OmniaSetupParameters, OSP is cloned from
        /// ospNew, the placeholders are replaced, and OSP is cloned back from the saved copy.
        /// OmniaWebSetFileConfig logs its own errors instead of throwing, so the restore step is
        /// reached even when a file update fails.
        /// </summary>
        public void OmniaWebMoveMachineReferences(OmniaSetupParameters ospNew)
        {
            OmniaSetupParameters OSPOriginal = new OmniaSetupParameters(this);
            // The saved copy must be taken before OSP is overwritten on the next step. Otherwise
            // the original values could not be restored.
            OSPOriginal.Clone(OSP);

            OSP.Clone(ospNew);                       
            OmniaWebSetFileConfig();
            // This puts OSP back, so the methods that run after this one see the original values
            // again.
            OSP.Clone(OSPOriginal);
        }

        /// <summary>
        /// Registers Web Commons in its own pool, "AP - Omnia Web Commons", separate from the main
        /// Omnia pool. It adds a single "WebCommons" application at TargetDir + "WebCommons". As
        /// with the main registration, TargetDir needs a trailing backslash, and the unregister
        /// call runs first so the pool and application are created again from scratch.
        /// </summary>
        private void OmniaWebCommonsRegisterAppPoolAndWebApp()
        {
            string strTargetDir = OSP.TargetDir;
            string strWebCommonsPath = strTargetDir + "WebCommons";

            OmniaWebCommonsUnregisterAppPoolAndWebApp();            

            this.WSM.CreateApplicationPool("AP - Omnia Web Commons", "v4.0", "Integrated");
            this.WSM.AddApplication("WebCommons", strWebCommonsPath, "AP - Omnia Web Commons");
        }
        
        /// <summary>
        /// The Web Commons commit does only the application pool and application registration. It
        /// does no config-file work and no backup carry-over.
        /// </summary>
        public void OmniaWebCommonsCommitActions()
        {
            OmniaWebCommonsRegisterAppPoolAndWebApp();
        }

        /// <summary>
        /// Runs the full web commit in order. SetDSN(true) comes first, then placeholder
        /// replacement in both Web.config files, then database changes, then registration of the
        /// pool and applications. OmniaWebUpdateActions comes last, so on an upgrade the values
        /// carried over from the backup are written after the placeholders were replaced, and they
        /// are what the files end up with.
        /// </summary>
        public void OmniaWebCommitActions()
        {          
            SetDSN(true);
            OmniaWebSetFileConfig();
            OmniaWebModifyDatabases();
            OmniaWebRegisterAppPoolAndWebApp();

            OmniaWebUpdateActions();
        }
                
        /// <summary>
        /// Carries WebDesktopApp appSettings from the backup Web.config into the newly installed
        /// one. Each key goes through OmniaWebUpdateFileWebDesktopConfig_SingleParam with the
        /// parameter name "value", which is the attribute that holds an appSettings add element's
        /// setting. Each call catches its own errors, so a key missing or unreadable in either file
        /// is logged and the next key is still tried.
        /// </summary>
        public void OmniaWebUpdateFileWebDesktopConfig()
        {
            string strFolderBackup = OSP.BackupDir;
            string strFolderTarget = OSP.TargetDir;
            string absoluteXPathNode;
            
            string strPathToWebFileBackup = strFolderBackup + @"\Web\WebDesktopApp\Web.config";
            string strPathToWebFileTarget = strFolderTarget + @"\Web\WebDesktopApp\Web.config";

            Log(string.Format("Updating target file: {0} from backup file: {1}", strPathToWebFileTarget, strPathToWebFileBackup));

            // Set params update WebDesktopApp Web.config file

            string strParamValue_text = "value";

            // Each XPath picks the add element under /configuration/appSettings whose key
            // attribute matches exactly. Key matching in XPath is case-sensitive, so "crazyLogos"
            // will not match "CrazyLogos".
            absoluteXPathNode = "/configuration/appSettings/add[@key=\"TraceTranslations\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MapServerType\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"Developer\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"crazyLogos\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"crazyPlayer\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"PriorityReportsEnabled\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"CustomMode\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"AlarmSound\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MapGuideExtensionDir\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MapGuideWebLayout\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MapguideWebURL\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MapViewSymbolDimension\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"diagramDefaultLength\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"serverTcpPort\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"serverWSPort\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"InkScapeExecutable\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"BPRDiagramMaxFlow\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"BPRDiagramMaxDelay\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"OmniaResourcesProvider.ConnectionStringName\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"OmniaResourcesProvider.dbPrefix\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"CoordinateSystem\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"PasswordSystem\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"ShowEventTable\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"IconPTZ\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"DesktopTimeRefresh\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"TrafficAVLRefresh\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"TrafficEventRefresh\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"EveryMapLayerRefresh\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"AitekCentral\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"CustomLogo\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"ProviderList\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MapIsClustered\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"EnableTrafficDataProfiles\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"EnableTrafficDataProfiles\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"ShowLanguageSelector\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"ShowCalendarSelector\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MapHasNetwork\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MapIconResizeAlpha\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"CentroidMapClusterDistance\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MisticPhysicalPath\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MisticVersion\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MisticNetworkUrl\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"ShowCalendarSelector\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MisticNetworkStarterLayer\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"ProviderList\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"SignalGroupDiagramMinutes\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"BusAverageSpeed\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"SystemConfiguredTime\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);

            absoluteXPathNode = "/configuration/appSettings/add[@key=\"MaxNumberOfGroups\"]";
            OmniaWebUpdateFileWebDesktopConfig_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, strParamValue_text);
        }

        /// <summary>
        /// Copies one value from the backup file to the target file when the two differ. It reads
        /// the value at absoluteXPathNode from the backup, then from the target. If both reads
        /// succeed and the texts differ, it writes the backup text into the target. For example,
        /// with a backup of "true" and a target of "false", the target becomes "true". When the two
        /// are equal, it only logs a confirmation.
        /// </summary>
        public void OmniaWebUpdateFileWebDesktopConfig_SingleParam(string strFileTarget, string strFileBackup, string absoluteXPathNode, string strParamToSet)
        {
            try {
                ConfigKeyData  SingleParamObj = new ConfigKeyData(strParamToSet);
                string backupValue = string.Empty;
                // The parameter name is passed both to the ConfigKeyData constructor and to each
                // read or write call. The value itself comes back through the ref argument, and
                // the bool only says whether the read worked.
                bool flagGetParamValueBackup = SingleParamObj.ConfigReadValueTextOrParam(strFileBackup, absoluteXPathNode, strParamToSet, ref backupValue);
                if (flagGetParamValueBackup)
                {
                    Log(string.Format("File: {0} param: {1} backup value: {2} XPath: {3} ", strFileTarget, strParamToSet, backupValue, absoluteXPathNode));
                    string targetValue = string.Empty;
                    // The target is read only after the backup read has worked. When either read
                    // returns false, nothing is written, so a node that exists in just one of the
                    // two files is never added to the target.
                    bool flagGetParamValueTarget = SingleParamObj.ConfigReadValueTextOrParam(strFileTarget, absoluteXPathNode, strParamToSet, ref targetValue);
                    if (flagGetParamValueTarget)
                    {
                        Log(string.Format("File: {0} param: {1} target value: {2} XPath: {3} ", strFileTarget, strParamToSet, targetValue, absoluteXPathNode));

                        // The comparison is an exact, case-sensitive string comparison. A
                        // difference only in case or in white space still causes a write.
                        if (targetValue != backupValue)
                        {
                            SingleParamObj.ConfigWriteValueTextOrParam(strFileTarget, absoluteXPathNode, strParamToSet, backupValue);
                            Log(string.Format("Update file: {0} param: {1} value: {2} XPath: {3} ", strFileTarget, strParamToSet, backupValue, absoluteXPathNode));
                        }
                        else
                        {
                            Log(string.Format("File: {0} param: {1} value: {2} is confirmed - no action - XPath: {3} ", strFileTarget, strParamToSet, targetValue, absoluteXPathNode));
                        }
                    }
                    else
                    {
                        Log(string.Format("###ERROR: Reading file: {0} param: {1} XPath: {2}", strFileTarget, strParamToSet, absoluteXPathNode));
                    }
                }
                else
                {
                    Log(string.Format("###ERROR: Reading file: {0} param: {1} value: {2} XPath: {3} ", strFileTarget, strParamToSet, backupValue, absoluteXPathNode));
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged here, not the full exception, and nothing is rethrown.
                // The caller's remaining keys still run.
                Log(string.Format("###ERROR: Updating file: {0} param: {1} XPath: {2} - Error Details: {3}", strFileTarget, strParamToSet, absoluteXPathNode, ex.Message));
            }
        }

        /// <summary>
        /// Compares the target and backup directories with FileConfigDataParser and then calls
        /// CopyBackupDirDataToTargetDirData on the result. The summary from GetStringInfo is logged
        /// before any copying is done. Any exception, from the compare or from the copy, ends this
        /// method with a single error log line.
        /// </summary>
        public void OmniaWebUpdateFileConfig(string strIniTargetDirectory, string strIniBackupDirectory)
        {

            try
            {
                FileConfigDataParser config = new FileConfigDataParser();
                // The target directory is the first argument and the backup directory the second.
                // Compare receives them in that order.
                FileConfigDataCompareResults fileConfigData = config.Compare(strIniTargetDirectory, strIniBackupDirectory);
                Log(fileConfigData.GetStringInfo());
                // The log handler is attached after the compare and after the summary has been
                // logged. Because of that, only events raised while
                // CopyBackupDirDataToTargetDirData runs reach HandleNotifyConfigLogEvent.
                fileConfigData.NotifyLogEvent += new NotifyConfigLogEventHandler(HandleNotifyConfigLogEvent);

                if (fileConfigData != null)
                {
                    fileConfigData.CopyBackupDirDataToTargetDirData();
                }
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: Comparing .config files - Error Details: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Carries the MisticDb and OmniaDb connection strings from the backup WebServicesApp
        /// Web.config into the new one. It uses AppServerUpdateConf_SingleParam with the
        /// connectionString attribute, so each string is only written when its text differs from
        /// the backup.
        /// </summary>
        private void OmniaWebServicesAppUpdateFileConfig()
        {
            Log("Set WebServicesApp Web.config file");
            string strFolderBackup = OSP.BackupDir;
            string strFolderTarget = OSP.TargetDir;

            string strPathToWebFileBackup = strFolderBackup + @"\Web\WebServicesApp\Web.config";
            string strPathToWebFileTarget = strFolderTarget + @"\Web\WebServicesApp\Web.config";

            Log(string.Format("Updating target file: {0} from backup file: {1}", strPathToWebFileTarget, strPathToWebFileBackup));

            // Set params update WebServicesApp Web.config file
            string value = "connectionString";
            // The XPath starts with "configuration" and no leading slash. It is written as a path
            // relative to the document, and the attribute test matches the add element whose name
            // is exactly MisticDb.
            string absoluteXPathNode = "configuration/connectionStrings/add[@name ='MisticDb']";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, value);

            absoluteXPathNode = "configuration/connectionStrings/add[@name ='OmniaDb']";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, value);
        }

        /// <summary>
        /// Carries the WebDesktopApp service endpoints and web-service URL settings from the backup
        /// Web.config into the new one. Endpoint addresses are copied through the address attribute
        /// of each named endpoint. The nine settings under WebDesktopApp.Properties.Settings are
        /// copied through their value elements using the "[innerXml]" parameter name.
        /// </summary>
        private void OmniaWebDesktopAppUpdateFileConfig()
        {
            Log("Set WebDesktopApp Web.config file");
            string strFolderBackup = OSP.BackupDir;
            string strFolderTarget = OSP.TargetDir;

            string strPathToWebFileBackup = strFolderBackup + @"\Web\WebDesktopApp\Web.config";
            string strPathToWebFileTarget = strFolderTarget + @"\Web\WebDesktopApp\Web.config";

            Log(string.Format("Updating target file: {0} from backup file: {1}", strPathToWebFileTarget, strPathToWebFileBackup));

            // Set params update WebDesktopApp Web.config file


            string value = "address";
            // "[innerXml]" is passed to ConfigKeyData in the place of an attribute name. It is
            // used for the XPaths that end in a value element, whose setting sits in the element's
            // content rather than in an attribute.
            string valueinnerXml = "[innerXml]";
            string absoluteXPathNode;

            // Each endpoint is picked by its name attribute. If a new install renames an endpoint,
            // the target read fails, only an error is logged, and that endpoint keeps its new
            // address.
            absoluteXPathNode = "/configuration/system.serviceModel/client/endpoint[@name='BasicHttpBinding_IServerWSContracts']";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, value);

            absoluteXPathNode = "/configuration/system.serviceModel/client/endpoint[@name='BasicHttpBinding_IOmniaWebService']";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, value);

            // Each of these XPaths goes down to the value child of one setting element, which is
            // selected by its name attribute.
            absoluteXPathNode = "/configuration/applicationSettings/WebDesktopApp.Properties.Settings/setting[@name='WebDesktopApp_WS_Access_WS_Access2']/value";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, valueinnerXml);

            absoluteXPathNode = "/configuration/applicationSettings/WebDesktopApp.Properties.Settings/setting[@name='WebDesktopApp_WS_TrafficData_WS_TrafficData2']/value";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, valueinnerXml);

            absoluteXPathNode = "/configuration/applicationSettings/WebDesktopApp.Properties.Settings/setting[@name='WebDesktopApp_WS_Configuration_WS_Configuration']/value";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, valueinnerXml);

            absoluteXPathNode = "/configuration/applicationSettings/WebDesktopApp.Properties.Settings/setting[@name='WebDesktopApp_WS_Topology_WS_Topology2']/value";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, valueinnerXml);

            absoluteXPathNode = "/configuration/applicationSettings/WebDesktopApp.Properties.Settings/setting[@name='WebDesktopApp_WS_Search_WS_Search']/value";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, valueinnerXml);

            absoluteXPathNode = "/configuration/applicationSettings/WebDesktopApp.Properties.Settings/setting[@name='WebDesktopApp_WS_Status_WS_Status2']/value";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, valueinnerXml);

            absoluteXPathNode = "/configuration/applicationSettings/WebDesktopApp.Properties.Settings/setting[@name='WebDesktopApp_WS_Mistic_WS_Mistic']/value";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, valueinnerXml);

            absoluteXPathNode = "/configuration/applicationSettings/WebDesktopApp.Properties.Settings/setting[@name='WebDesktopApp_WS_LogManager_WS_LogManager']/value";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, valueinnerXml);

            absoluteXPathNode = "/configuration/applicationSettings/WebDesktopApp.Properties.Settings/setting[@name='WebDesktopApp_WS_Diagnostic_WS_Diagnostic2']/value";
            AppServerUpdateConf_SingleParam(strPathToWebFileTarget, strPathToWebFileBackup, absoluteXPathNode, valueinnerXml);

        }

        /// <summary>
        /// Follows the same read-compare-write path as
        /// OmniaWebUpdateFileWebDesktopConfig_SingleParam. It reads from the backup, then from the
        /// target, writes the backup value only when the two differ, and logs without rethrowing.
        /// The configuration-update methods use it for attributes such as connectionString and
        /// address, and for element content through "[innerXml]".
        /// </summary>
        public void AppServerUpdateConf_SingleParam(string strFileTarget, string strFileBackup, string absoluteXPathNode, string strParamToSet)
        {
            try
            {
                ConfigKeyData SingleParamObj = new ConfigKeyData(strParamToSet);
                string backupValue = string.Empty;
                bool flagGetParamValueBackup = SingleParamObj.ConfigReadValueTextOrParam(strFileBackup, absoluteXPathNode, strParamToSet, ref backupValue);
                if (flagGetParamValueBackup)
                {
                    Log(string.Format("File: {0} param: {1} backup value: {2} XPath: {3} ", strFileTarget, strParamToSet, backupValue, absoluteXPathNode));
                    string targetValue = string.Empty;
                    bool flagGetParamValueTarget = SingleParamObj.ConfigReadValueTextOrParam(strFileTarget, absoluteXPathNode, strParamToSet, ref targetValue);
                    if (flagGetParamValueTarget)
                    {
                        Log(string.Format("File: {0} param: {1} target value: {2} XPath: {3} ", strFileTarget, strParamToSet, targetValue, absoluteXPathNode));

                        // If the target value already equals the backup value, the file is left
                        // unchanged and only a confirmation is logged.
                        if (targetValue != backupValue)
                        {
                            SingleParamObj.ConfigWriteValueTextOrParam(strFileTarget, absoluteXPathNode, strParamToSet, backupValue);
                            Log(string.Format("Update file: {0} param: {1} value: {2} XPath: {3} ", strFileTarget, strParamToSet, backupValue, absoluteXPathNode));
                        }
                        else
                        {
                            Log(string.Format("File: {0} param: {1} value: {2} is confirmed - no action - XPath: {3} ", strFileTarget, strParamToSet, targetValue, absoluteXPathNode));
                        }
                    }
                    else
                    {
                        Log(string.Format("###ERROR: Reading file: {0} param: {1} XPath: {2}", strFileTarget, strParamToSet, absoluteXPathNode));
                    }
                }
                else
                {
                    Log(string.Format("###ERROR: Reading file: {0} param: {1} value: {2} XPath: {3} ", strFileTarget, strParamToSet, backupValue, absoluteXPathNode));
                }
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: Updating file: {0} param: {1} XPath: {2} - Error Details: {3}", strFileTarget, strParamToSet, absoluteXPathNode, ex.Message));
            }
        }

        /// <summary>
        /// Carries user data from the previous install into the new one, but only when the registry
        /// has a backup directory and that directory name is not blank. There are four independent
        /// steps: Web.config carry-over, the WebData folder, license.xml and the SvgBackgrounds
        /// folder. A missing folder in one step is logged as an error and the steps after it still
        /// run.
        /// </summary>
        public void OmniaWebUpdateActions()
        {
            Log("Update actions");

            // Having a backup directory in the registry is what tells an upgrade apart from a new
            // install here. When it returns false, everything is skipped with the new-install
            // message.
            bool bHasBackupDir = OSP.GetBackupDirFromRegistry();

            if (bHasBackupDir)
            {
                // Trim means a directory made only of spaces counts as undefined. A null BackupDir
                // would throw at this line, because no exception is caught in this method.
                if (OSP.BackupDir.Trim() != String.Empty)
                {
                    // Backup paths add their own backslash, while target paths join straight onto
                    // TargetDir. TargetDir is therefore expected to end in a backslash, and
                    // BackupDir is expected not to.
                    string strFolderBackupWeb = OSP.BackupDir + @"\Web";                    
                    string strFolderTargetWeb = OSP.TargetDir + "Web";                    

                    Log(string.Format("Web Backup Directory: {0}", strFolderBackupWeb));
                    if (System.IO.Directory.Exists(strFolderBackupWeb))
                    {
                        // The config carry-over runs only when both Web folders exist. The
                        // directory-wide copy runs first, and the targeted per-value updates of
                        // the two Web.config files run after it.
                        if (System.IO.Directory.Exists(strFolderTargetWeb))
                        {
                            // Update all web backup files which are different from target web files
                            OmniaWebUpdateFileConfig(strFolderTargetWeb, strFolderBackupWeb);

                            // Update new values on WebDesktopApp Web.config file (not .Production or .Release)
                            OmniaWebDesktopAppUpdateFileConfig();

                            // Update new values on WebServicesApp Web.config file (not .Production or .Release)
                            OmniaWebServicesAppUpdateFileConfig();
                        }
                        else
                        {
                            Log(string.Format("###ERROR: Web Target directory not found - Path: {0}", strFolderTargetWeb));
                        }
                    }
                    else
                    {
                        Log(string.Format("###ERROR: Web Backup directory not found - Path: {0}", strFolderBackupWeb));
                    }

                    // Update WebData files
                    string strFolderBackupWebData = OSP.BackupDir + @"\Web\WebData";
                    Log(string.Format("Web WebData Backup Directory: {0}", strFolderBackupWebData));
                    string strFolderTargetWebData = OSP.TargetDir + @"Web\WebData";
                    Log(string.Format("Web WebData Target Directory: {0}", strFolderTargetWebData));
                    // The WebData copy is checked separately from the Web folders above. It can
                    // still run when the config step was skipped, as long as both WebData folders
                    // exist.
                    if (System.IO.Directory.Exists(strFolderBackupWebData))
                    {
                        if (System.IO.Directory.Exists(strFolderTargetWebData))
                        {
                            CopyDirectory(strFolderBackupWebData, strFolderTargetWebData);
                        }
                        else
                        {
                            Log(string.Format("###ERROR: Web WebData Target directory not found - Path: {0}", strFolderTargetWebData));
                        }
                    }
                    else
                    {
                        Log(string.Format("###ERROR: Web WebData Backup directory not found - Path: {0}", strFolderBackupWebData));
                    }


                    // Update license.xml file (is in another folder in the new installation)
                    string sBackupFile = OSP.BackupDir + @"\Web\WebDesktopApp\license.xml";
                    // In the backup, license.xml sits in WebDesktopApp. In the new layout it goes
                    // to WebData.
                    string sTargetFile = OSP.TargetDir + @"Web\WebData\license.xml";
                    string sTargetFile2 = OSP.TargetDir + @"Web\WebDesktopApp\license.xml";
                    if (System.IO.File.Exists(sBackupFile))
                    {
                        CopyFile(sBackupFile, sTargetFile);

                        // The old-location copy in the target's WebDesktopApp is deleted only
                        // after CopyFile has returned and only when a backup license was found.
                        // That leaves a single license.xml, in WebData.
                        if (System.IO.File.Exists(sTargetFile2))
                        {
                            System.IO.File.Delete(sTargetFile2);
                        }
                    }

                    // Update SvgBackgrounds files
                    string strFolderBackupSvgBackgrounds = OSP.BackupDir + @"\Web\WebDesktopApp\SvgBackgrounds";
                    Log(string.Format("Web SvgBackgrounds Backup Directory: {0}", strFolderBackupSvgBackgrounds));
                    string strFolderTargetSvgBackgrounds = OSP.TargetDir + @"Web\WebDesktopApp\SvgBackgrounds";
                    Log(string.Format("Web SvgBackgrounds Target Directory: {0}", strFolderTargetSvgBackgrounds));
                    // SvgBackgrounds are copied only when both the backup and target folders
                    // exist. Otherwise the missing side is logged and the method ends.
                    if (System.IO.Directory.Exists(strFolderBackupSvgBackgrounds))
                    {
                        if (System.IO.Directory.Exists(strFolderTargetSvgBackgrounds))
                        {
                            CopyDirectory(strFolderBackupSvgBackgrounds, strFolderTargetSvgBackgrounds);
                        }
                        else
                        {
                            Log(string.Format("###ERROR: Web SvgBackgrounds Target directory not found - Path: {0}", strFolderTargetSvgBackgrounds));
                        }
                    }
                    else
                    {
                        Log(string.Format("###ERROR: Web SvgBackgrounds Backup directory not found - Path: {0}", strFolderBackupSvgBackgrounds));
                    }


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
        /// Has the same body as OmniaWebUpdateFileConfig. It compares the target and backup
        /// directories, logs the summary, attaches the log handler, copies backup data into the
        /// target, and logs ex.Message if anything throws.
        /// </summary>
        public void OmniaWebUpdateFolders(string strConfigTargetDirectory, string strConfigBackupDirectory)
        {

            try
            {
                FileConfigDataParser config = new FileConfigDataParser();
                FileConfigDataCompareResults fileConfigData = config.Compare(strConfigTargetDirectory, strConfigBackupDirectory);
                Log(fileConfigData.GetStringInfo());
                fileConfigData.NotifyLogEvent += new NotifyConfigLogEventHandler(HandleNotifyConfigLogEvent);

                if (fileConfigData != null)
                {
                    fileConfigData.CopyBackupDirDataToTargetDirData();
                }
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: Comparing .config files - Error Details: {0}", ex.Message));
            }
        }
        #endregion Public Methods
    }
}
