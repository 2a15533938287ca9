/*
 * Manages one Windows service, identified by its service name. It checks whether the service is
 * registered, reads its start mode and run state, starts and stops it with a timeout, registers or
 * unregisters it through the installer classes, and sets restart-on-failure actions by running sc.
 * Query results are cached in fields behind read-only properties. GetServiceInfo refreshes them
 * together, and IsServiceInstalled, GetStartupType and GetServiceStatus each also update their own
 * field. Most failures are caught rather than thrown: they become a false or sentinel return
 * value, an error recorded through SetErrorInfo, and a notification raised through
 * FireNotifyGuiEvent or FireGuiEvent.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Diagnostics;
using Microsoft.Win32;
using Elvovia.Setup.ClassLibraries.CustomActions;
using System.Management;

namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    /// <summary>
    /// From its base class it uses SetErrorInfo, the ERROR_ codes, LastErrorCodePrefixString and
    /// FireNotifyGuiEvent. Every notification built here carries ActionName "winservicemanager" and
    /// the current service name.
    /// </summary>
    public class WinServiceManager : ErrorInfoSupport
    {
        /// <summary>
        /// Default delays in milliseconds before the first and second restart after a failure: 5 *
        /// 60 * 1000 = 300000 ms, which is five minutes each.
        /// RegisterService_SetRecoveryOptionsDefault passes them to sc.
        /// </summary>
        public const int DEF_WINSERV_RECOV_OPT_TIME_RESTART_1 = 5 * 60 * 1000;
        public const int DEF_WINSERV_RECOV_OPT_TIME_RESTART_2 = 5 * 60 * 1000;

        /// <summary>
        /// Key for every lookup: ServiceController matching, the registry subkey, the WMI query,
        /// the installer and sc. Matching with == is ordinal and case-sensitive, so a name that
        /// differs only in letter case is not found by the ServiceController scans.
        /// </summary>
        private string _serviceName = null;

        private string _strDisplayName = "";
        private string _strServDescr = "";
        private string _strServExePath = "";
        /// <summary>
        /// Used only by RegisterService, as the installer's StartType.
        /// </summary>
        private ServiceStartMode _enumServiceStartModeDefault = ServiceStartMode.Automatic;
        private bool _bIsInstalled = false;
        /// <summary>
        /// Holds "unknown" until GetStartupType reads a WMI StartMode string such as "Auto",
        /// "Manual" or "Disabled".
        /// </summary>
        private string _strStartupType = "unknown";
        /// <summary>
        /// Stopped is both the initial value and the value reported for a service that cannot be
        /// found.
        /// </summary>
        private ServiceControllerStatus _serviceStatus = ServiceControllerStatus.Stopped;

        /// <summary>
        /// This is strong name of the Windows service 
        /// </summary>
        public string WinServiceName
        {
            get
            {
                return _serviceName;
            }
            set
            {
                // The value is stored even when it is null or empty; the GUI is then told "NOT
                // DEFINED" instead of the assignment being rejected.
                _serviceName = value;
                if ((_serviceName == null) || (_serviceName == string.Empty))
                {
                    GenericTaskActionElement eVarInfo = new GenericTaskActionElement();
                    eVarInfo.ActionName = "winservicemanager";
                    eVarInfo.ActionType = "new";
                    eVarInfo.VariableName = "winserviceName";
                    eVarInfo.VariableValue = "NOT DEFINED";
                    FireNotifyGuiEvent(eVarInfo);
                }
            }
        }
        /// <summary>
        /// Set by GetServiceInfo: is the service present/registered on the system
        /// </summary>
        public bool IsInstalled
        {
            get
            {
                return _bIsInstalled;
            }
        }
        /// <summary>
        /// Set by GetServiceInfo: the startupo TYpe of the service
        /// </summary>
        public string StartupType
        {
            get
            {
                return _strStartupType;
            }
         }
        /// <summary>
        /// Set by GetServiceInfo: the running status of the service if present/installed and found by the system
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {
                return _serviceStatus;
            }
        }

        /// <summary>
        /// Lookups with the default name only match a service registered under exactly that text,
        /// so WinServiceName should be set before any query.
        /// </summary>
        public WinServiceManager() : base()
        {
            _bIsInstalled = false;
            _strStartupType = "unknown";
            _serviceStatus = ServiceControllerStatus.Stopped;
            _serviceName = "unknown service";
            _strDisplayName = string.Empty;
            _strServDescr = string.Empty;
            _strServExePath = string.Empty;
            _enumServiceStartModeDefault = ServiceStartMode.Automatic;
        }

        /// <summary>
        /// An empty display name or description falls back to the service name. For example, new
        /// WinServiceManager("MySvc") gives display "MySvc", description "MySvc", an empty exe path
        /// and Automatic start. A null display name or description is kept as null, because only
        /// string.Empty is tested.
        /// </summary>
        public WinServiceManager(string strServiceName, string strDisplayName = ""
                                 , string strServDescr = "", string strServExePath = ""
                                 , ServiceStartMode _enumStartMode= ServiceStartMode.Automatic) : base()
        {
            _bIsInstalled = false;
            _strStartupType = "unknown";
            _serviceStatus = ServiceControllerStatus.Stopped;
            _serviceName = strServiceName;
            _strDisplayName = strDisplayName;
            if (_strDisplayName == string.Empty)
            {
                _strDisplayName = _serviceName;
            }
            _strServDescr = strServDescr;
            if (_strServDescr == string.Empty)
            {
                _strServDescr = _serviceName;
            }
            _strServExePath = strServExePath;
            _enumServiceStartModeDefault = _enumStartMode;
        }

        /// <summary>
        /// Refreshes all cached properties. When the service is not installed, StartupType and
        /// Status keep their previous values, which for a new instance are "unknown" and Stopped.
        /// </summary>
        public void GetServiceInfo()
        {
            _bIsInstalled = IsServiceInstalled();
            if (_bIsInstalled)
            {
                _strStartupType = GetStartupType();
                _serviceStatus = GetServiceStatus();
            }
        }

        /// <summary>
        /// This methods checks the service status returning it or "Stopped" if not present
        /// </summary>
        public ServiceControllerStatus GetServiceStatus()
        {
            // Scans every installed service without stopping early. A missing service yields
            // Stopped, the same as a stopped one. Use IsServiceInstalled or
            // GetServiceStatusAndDescription to tell these apart. Exceptions from GetServices are
            // not caught.
            ServiceControllerStatus result = ServiceControllerStatus.Stopped;
            ServiceController[] serviceControllers = ServiceController.GetServices();
            foreach (ServiceController serviceController in serviceControllers)
            {
                if (serviceController.ServiceName == _serviceName)
                {
                    result = serviceController.Status;
                }
            }

            _serviceStatus = result;
            return result;
        }

        public string GetServiceInstalledPath()
        {
            string strResult = string.Empty;

            try
            {
                // OpenSubKey returns null when the service key is absent. The resulting exception
                // on the next line is caught, and the method returns an empty string, as it does
                // for denied registry access.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(string.Format("SYSTEM\\CurrentControlSet\\services\\{0}", _serviceName));
                if (key.GetValue("ImagePath") != null)
                {
                    // All double quotes are removed, so "\"C:\\Svc\\svc.exe\"" becomes
                    // C:\Svc\svc.exe. Any arguments in ImagePath remain part of the string.
                    strResult = ((string)key.GetValue("ImagePath")).Replace("\"", "");
                }
            }
            catch (Exception)
            {
                strResult = string.Empty;
            }

            return strResult;
        }

        /// <summary>
        /// Returns the first running process whose main module path equals the service's ImagePath,
        /// ignoring case. It returns null when the path is empty, when nothing matches, or on any
        /// exception. The returned Process is handed to the caller without being disposed here.
        /// </summary>
        public Process SearchProcessForServiceOnMyMachine()
        {
            Process result = null;

            try
            {
                string strPath = GetServiceInstalledPath();

                // An empty path means the service is not registered or its key is unreadable, so
                // the process scan is skipped.
                if (strPath.Trim() != string.Empty)
                {
                    Process[] processes = System.Diagnostics.Process.GetProcesses();
                    result = processes.FirstOrDefault(ii =>
                    {
                        string fileName = GetProcessFileName(ii);
                        return fileName != string.Empty
                               && fileName.ToUpper() == strPath.ToUpper()
                               && fileName.ToUpper().Trim() == strPath.ToUpper().Trim();
                    });
                }
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// MainModule throws for processes whose modules cannot be read, such as protected system
        /// processes. Returning an empty string lets the FirstOrDefault predicate skip them instead
        /// of ending the whole search.
        /// </summary>
        private static string GetProcessFileName(Process process)
        {
            try
            {
                return process.MainModule.FileName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This method checks the service status and description returning them by ref parameters
        /// </summary>
        /// <param name="status">"Running",..ecc ref. Param for service status</param>
        /// <param name="statusDescr">"Running",...ecc ref. Param for service status description</param>
        public bool GetServiceStatusAndDescription(ref ServiceControllerStatus status, ref string statusDescr)
        {
            // Returns false only when enumerating services throws; status and description then
            // keep their preset values, Stopped and "Unknown". A service that is not found still
            // returns true, with Stopped and "Not Installed".
            bool result = true;
            status = ServiceControllerStatus.Stopped;
            statusDescr = "Unknown";

            try
            {
                ServiceController[] serviceControllers = ServiceController.GetServices();
                ServiceController service = serviceControllers.FirstOrDefault((ii) =>
                {
                    return (ii.ServiceName == _serviceName);
                });

                if (service != null)
                {
                    status = service.Status;
                    statusDescr = GetServiceStatusDescription(status);
                }
                else
                {
                    statusDescr = "Not Installed";
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Checks if the named service is installed
        /// </summary>
        /// <returns>true if service is installed</returns>
        public bool IsServiceInstalled()
        {
            // Exact ordinal name match against the installed services. It stops at the first hit,
            // updates the cached IsInstalled value, and lets exceptions from GetServices
            // propagate.
            bool result = false;
            ServiceController[] serviceControllers = ServiceController.GetServices();
            foreach (ServiceController serviceController in serviceControllers)
            {
                if (serviceController.ServiceName == _serviceName)
                {
                    result = true;
                    break;
                }
            }

            _bIsInstalled = result;
            return result;
        }
            
        /// <summary>
        /// Reads the start mode through WMI rather than ServiceController. The result is cached
        /// even when it is the "unknown" fallback. Failures are reported as an "error" GUI event,
        /// not through SetErrorInfo.
        /// </summary>
        public string GetStartupType()
        {
            string result = "unknown";

            try
            {
                // Escapes backslashes and single quotes for the WQL string literal, so O'Svc
                // becomes 'O\'Svc'. A null name becomes an empty string, which matches nothing.
                string escapedServiceName = (_serviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                string sqlString = string.Format("SELECT * FROM Win32_Service WHERE Name = '{0}'", escapedServiceName);
                ManagementObjectSearcher wmiSearcher = new ManagementObjectSearcher(sqlString);

                if (wmiSearcher != null)
                {
                    ManagementObjectCollection runningServices = wmiSearcher.Get();
                    foreach (ManagementObject serviceItem in runningServices)
                    {
                        // The last returned object wins. StartServiceWithCheck relies on this
                        // text, comparing it in upper case with "DISABLED".
                        result = serviceItem.GetPropertyValue("StartMode").ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                FireGuiEvent("error", ex.Message);
            }

            _strStartupType = result;

            return result;
        }

        /// <summary>
        /// Tries to start the service
        /// </summary>
        /// <param name="timeoutMilliseconds">time-out (es 30000 millisec = 30 sec.)</param>
        /// <returns>true if start success</returns>
        public bool StartService(int timeoutMilliseconds)
        {
            // No pre-checks are made here. Start throws if the service is missing or already
            // running, and WaitForStatus throws when the timeout runs out. Each case returns
            // false, records ERROR_START_WIN_SERVICES and sends a "start" notification with the
            // exception as CustomObject. After a timeout the service may still reach Running
            // later.
            bool result = false;
            ServiceController service = new ServiceController(_serviceName);
            try
            {
                // For example, 30000 gives a 30-second wait for the Running state.
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                SetErrorInfo(ERROR_START_WIN_SERVICES, ex, _serviceName);
                GenericTaskActionElement eVarInfo = new GenericTaskActionElement();
                eVarInfo.ActionName = "winservicemanager";
                eVarInfo.ActionType = "start";
                eVarInfo.VariableName = "winserviceName";
                eVarInfo.VariableValue = _serviceName;
                eVarInfo.CustomObject = ex;
                FireNotifyGuiEvent(eVarInfo);
            }

            return result;
        }

        /// <summary>
        /// Tries to stop the service
        /// </summary>
        /// <param name="timeoutMilliseconds">time-out (es 30000 millisec = 30 sec.)</param>
        /// <returns>true if stop success</returns>
        public bool StopService(int timeoutMilliseconds)
        {
            // Mirrors StartService. Stop throws if the service is missing or cannot accept a stop,
            // and WaitForStatus throws if Stopped is not reached in time. The failure is recorded
            // as ERROR_STOP_WIN_SERVICES.
            bool result = false;
            ServiceController service = new ServiceController(_serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                SetErrorInfo(ERROR_STOP_WIN_SERVICES, ex, _serviceName);
                GenericTaskActionElement eVarInfo = new GenericTaskActionElement();
                eVarInfo.ActionName = "winservicemanager";
                eVarInfo.ActionType = "stop";
                eVarInfo.VariableName = "winserviceName";
                eVarInfo.VariableValue = _serviceName;
                eVarInfo.CustomObject = ex;
                FireNotifyGuiEvent(eVarInfo);
            }

            return result;
        }
                                                               
        /// <param name="timeoutMilliseconds">time-out (es 30000 millisec = 30 sec.)</param>
        /// <returns>true if start success</returns>
        public bool StartServiceWithCheck(int timeoutMilliseconds)
        {
            // The checks run in order: installed, start mode not Disabled, and status exactly
            // Stopped; only then is StartService called. A running, paused or pending service
            // returns false with no notification. If WMI fails, "unknown" is not "DISABLED", so
            // the start is still attempted. Each check also refreshes the matching cached
            // property.
            bool result = false;

            if (IsServiceInstalled())
            {
                if (GetStartupType().ToUpper() != "DISABLED")
                {
                    ServiceControllerStatus status = GetServiceStatus();
                    if (status == ServiceControllerStatus.Stopped)
                    {
                        result = StartService(timeoutMilliseconds);
                    }
                }
                else
                {
                    result = false;
                    GenericTaskActionElement eVarInfo = new GenericTaskActionElement();
                    eVarInfo.ActionName = "winservicemanager";
                    eVarInfo.ActionType = "start";
                    eVarInfo.VariableName = "winserviceName";
                    eVarInfo.VariableValue = _serviceName;
                    eVarInfo.StatusMessage = "DISABLED";
                    FireNotifyGuiEvent(eVarInfo);
                }
            }
            else
            {
                result = false;
                GenericTaskActionElement eVarInfo = new GenericTaskActionElement();
                eVarInfo.ActionName = "winservicemanager";
                eVarInfo.ActionType = "start";
                eVarInfo.VariableName = "winserviceName";
                eVarInfo.VariableValue = _serviceName;
                eVarInfo.StatusMessage = "NOT INSTALLED";
                FireNotifyGuiEvent(eVarInfo);
            }

            return result;
        }

        /// <param name="timeoutMilliseconds">time-out (es 30000 millisec = 30 sec.)</param>
        /// <returns>true if stop success</returns>
        public bool StopServiceWithCheck(int timeoutMilliseconds)
        {
            // The start mode is not checked here. Any status other than Stopped, including
            // StopPending and Paused, leads to StopService. A service that is already stopped
            // returns false without a notification.
            bool result = false;

            if (IsServiceInstalled())
            {
                ServiceControllerStatus status = GetServiceStatus();
                if (status != ServiceControllerStatus.Stopped)
                {
                    result = StopService(timeoutMilliseconds);
                }
            }
            else
            {
                result = false;
                GenericTaskActionElement eVarInfo = new GenericTaskActionElement();
                eVarInfo.ActionName = "winservicemanager";
                eVarInfo.ActionType = "stop";
                eVarInfo.VariableName = "winserviceName";
                eVarInfo.VariableValue = _serviceName;
                eVarInfo.StatusMessage = "NOT INSTALLED";
                FireNotifyGuiEvent(eVarInfo);
            }

            return result;
        }

        /// <summary>
        /// Turns a status into display text; any value outside the seven listed cases gives
        /// "Unknown".
        /// </summary>
        public string GetServiceStatusDescription(ServiceControllerStatus serviceStatus)
        {
            string strResult = "Unknown";

            switch (serviceStatus)
            {
                case ServiceControllerStatus.Stopped:
                    strResult = "Stopped"; break;
                case ServiceControllerStatus.StartPending:
                    strResult = "Start Pending"; break;
                case ServiceControllerStatus.StopPending:
                    strResult = "Stop Pending"; break;
                case ServiceControllerStatus.Running:
                    strResult = "Running"; break;
                case ServiceControllerStatus.ContinuePending:
                    strResult = "Continue Pending"; break;
                case ServiceControllerStatus.PausePending:
                    strResult = "Pause Pending"; break;
                case ServiceControllerStatus.Paused:
                    strResult = "Paused"; break;
            }

            return strResult;
        }

        /// <summary>
        /// Installs the service only if no service with this name exists, running under
        /// LocalSystem. An existing service counts as success, with an "already_present" event. Any
        /// exception returns false, records ERROR_REGISTER_SERVICE and sends an "error" event
        /// prefixed by a timestamp.
        /// </summary>
        public bool RegisterService()
        {
            bool result = true;
            
            FireGuiEvent("register", string.Format("Register windows service {0}", _serviceName));

            try
            {
                ServiceController _serviceController = ServiceController.GetServices().Where((s) => s.ServiceName == _serviceName).FirstOrDefault();
                if (_serviceController == null)
                {
                    ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
                    processInstaller.Account = ServiceAccount.LocalSystem;
                    ServiceInstaller winserviceInstaller = new ServiceInstaller();

                    InstallContext installContext = new InstallContext();
                    // ServiceInstaller takes the executable path from the "assemblypath" context
                    // parameter, so _strServExePath must name the service binary.
                    string strAssemblypath = string.Format("/assemblypath={0}", _strServExePath);
                    string[] arrCmdLine = { strAssemblypath };
                    installContext = new InstallContext("", arrCmdLine);

                    winserviceInstaller.Context = installContext;
                    winserviceInstaller.DisplayName = _strDisplayName;
                    winserviceInstaller.Description = _strServDescr;
                    winserviceInstaller.ServiceName = _serviceName;
                    winserviceInstaller.StartType = _enumServiceStartModeDefault;
                    // The parent ServiceProcessInstaller supplies the LocalSystem account during
                    // Install.
                    winserviceInstaller.Parent = processInstaller;
                    System.Collections.Specialized.ListDictionary state = new System.Collections.Specialized.ListDictionary();
                    winserviceInstaller.Install(state);

                    FireGuiEvent("registered", string.Format("Windows service {0} registered", _serviceName));
                }
                else
                {
                    FireGuiEvent("already_present", string.Format("Windows service {0} already present - status: {1}", _serviceName, _serviceController.Status));
                }
            }
            catch (Exception e)
            {
                result = false;
                // Day/month/year and hours:minutes:seconds.milliseconds, with a trailing space
                // that separates it from the error prefix.
                string timeStamp = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff ");
                SetErrorInfo(ERROR_REGISTER_SERVICE, e, _serviceName);
                FireGuiEvent("error", timeStamp + LastErrorCodePrefixString);
            }

            return result;
        }

        /// <summary>
        /// Removes the service only when a service with this name is found; otherwise it returns
        /// true with a "not_present" event. Errors return false and record
        /// ERROR_UNREGISTER_SERVICE.
        /// </summary>
        public bool UnregisterService(string logFilePath)
        {
            bool result = true;

            FireGuiEvent("unregister", string.Format("Unregister windows service {0}", _serviceName));

            try
            {
                ServiceController _serviceController = ServiceController.GetServices().Where((s) => s.ServiceName == _serviceName).FirstOrDefault();
                if (_serviceController != null)
                {
                    ServiceInstaller winserviceInstaller = new ServiceInstaller();
                    // logFilePath becomes the installer's log file. No command-line parameters are
                    // needed, because only ServiceName is required to uninstall.
                    InstallContext Context = new InstallContext(logFilePath, null);
                    winserviceInstaller.Context = Context;
                    winserviceInstaller.ServiceName = _serviceName;
                    winserviceInstaller.Uninstall(null);

                    FireGuiEvent("unregistered", string.Format("Windows service {0} unregistered", _serviceName));
                }
                else
                {
                    FireGuiEvent("not_present", string.Format("Windows service {0} not present - useless deregistration", _serviceName));
                }
            }
            catch (Exception e)
            {
                result = false;
                string timeStamp = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff ");
                SetErrorInfo(ERROR_UNREGISTER_SERVICE, e, _serviceName);
                FireGuiEvent("error", timeStamp + LastErrorCodePrefixString);
            }
            
            return result;
        }

        /// <summary>
        /// Applies the 300000 ms defaults to both restarts, giving restart/300000/restart/300000.
        /// </summary>
        public int RegisterService_SetRecoveryOptionsDefault()
        {
            return RegisterService_SetRecoveryOptions(_serviceName, DEF_WINSERV_RECOV_OPT_TIME_RESTART_1
                                                                  , DEF_WINSERV_RECOV_OPT_TIME_RESTART_2);
        }

        public int RegisterService_SetRecoveryOptions(int iTimeMsRestart1, int iTimeMsRestart2)
        {
            return RegisterService_SetRecoveryOptions(_serviceName, iTimeMsRestart1, iTimeMsRestart2);
        }

        /// <summary>
        /// Returns sc's exit code, 0 for success, or -9999 when launching or waiting fails before
        /// an exit code is known. If both delays are zero or negative, it returns 0 at once without
        /// running sc.
        /// </summary>
        public int RegisterService_SetRecoveryOptions(string strServiceName, int iTimeMsRestart1, int iTimeMsRestart2)
        {
            int result = 0;

            if ((iTimeMsRestart1 <= 0) && (iTimeMsRestart2 <= 0)) { return 0; }

            try
            {
                FireGuiEvent("recovery_options", string.Format("Set recovery options for windows service: {0}", strServiceName));

                // Double quotes are removed, so the name cannot end the quoted argument built
                // below.
                string safeServiceName = (strServiceName ?? string.Empty).Replace("\"", "");

                using (Process process = new Process())
                {
                    ProcessStartInfo startInfo = process.StartInfo;
                    startInfo.FileName = "sc";
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    if ((iTimeMsRestart1 > 0) && (iTimeMsRestart2 > 0))
                    {
                        // For example, "MySvc" with 60000 and 120000 builds: failure "MySvc"
                        // reset= 0 actions= restart/60000/restart/120000//, which leaves the third
                        // failure action empty.
                        startInfo.Arguments = string.Format("failure \"{0}\" reset= 0 actions= restart/{1}/restart/{2}//" , safeServiceName
                                                          , iTimeMsRestart1
                                                          , iTimeMsRestart2);
                    }
                    else if (iTimeMsRestart1 > 0)
                    {
                        // Only the first failure restarts the service; the two trailing empty
                        // pairs leave the second and third actions empty.
                        startInfo.Arguments = string.Format("failure \"{0}\" reset= 0 actions= restart/{1}////" , safeServiceName,  iTimeMsRestart1);
                    }

                    process.Start();
                    // Waits with no timeout, so the call blocks until sc exits.
                    process.WaitForExit();
                    result = process.ExitCode;
                    process.Close();
                }
            }
            catch (Exception e)
            {
                // A nonzero exit code already captured is kept; only an unset result is replaced
                // by the -9999 sentinel.
                if (result == 0) { result = -9999; }
                string timeStamp = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff ");
                SetErrorInfo(ERROR_REGISTER_SERVICE, e, strServiceName);
                FireGuiEvent("error", timeStamp + LastErrorCodePrefixString);
            }

            return result;
        }

        /// <summary>
        /// Builds the common notification payload, so every event carries the current service name
        /// as VariableValue along with the given action type and message.
        /// </summary>
        public void FireGuiEvent(string actionType, string strStatusMessage)
        {
            GenericTaskActionElement eVarInfo = new GenericTaskActionElement();
            eVarInfo.ActionName = "winservicemanager";
            eVarInfo.ActionType = actionType;
            eVarInfo.VariableName = "winserviceName";
            eVarInfo.VariableValue = _serviceName;
            eVarInfo.StatusMessage = strStatusMessage;
            FireNotifyGuiEvent(eVarInfo);
        }
    }
}
