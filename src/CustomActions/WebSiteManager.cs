using System;
using System.IO;

namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    /// <summary>
    /// IIS manager (SetupTools.WSM): application pools, applications and bindings of the Default Web Site, through appcmd
    /// </summary>
    public class WebSiteManager : ErrorInfoSupport
    {
        public const string DEFAULT_WEB_SITE = "Default Web Site";

        public WebSiteManager(string strFileLog) : base()
        {
            _strFileLog = strFileLog;
        }

        private static string AppCmd
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"inetsrv\appcmd.exe"); }
        }

        private bool RunAppCmd(string strArguments, int iError, string strInfo)
        {
            string strOutput;
            Log(string.Format("IIS: appcmd {0}", strArguments));
            if (SetupTools.RunWindowsTool(AppCmd, strArguments, out strOutput))
            {
                return true;
            }
            SetErrorInfo(iError, string.Format("{0} - {1}", strInfo, strOutput));
            Log(LastErrorCodePrefixString);
            FireNotifyGuiEvent("websitemanager", "error", LastErrorCodePrefixString, "Error");
            return false;
        }

        public void CreateApplicationPool(string strAppPoolName, string strRuntimeVersion, string strPipelineMode)
        {
            RunAppCmd(string.Format("add apppool /name:\"{0}\" /managedRuntimeVersion:{1} /managedPipelineMode:{2}", strAppPoolName, strRuntimeVersion, strPipelineMode),
                      ERROR_CREATE_IIS_APP_POOL, strAppPoolName);
        }

        public void RemoveApplicationPool(string strAppPoolName)
        {
            RunAppCmd(string.Format("delete apppool \"{0}\"", strAppPoolName), ERROR_REMOVE_IIS_APP_POOL, strAppPoolName);
        }

        public void AddApplication(string strAppPath, string strPhysicalPath, string strAppPoolName)
        {
            RunAppCmd(string.Format("add app /site.name:\"{0}\" /path:/{1} /physicalPath:\"{2}\" /applicationPool:\"{3}\"", DEFAULT_WEB_SITE, strAppPath, strPhysicalPath, strAppPoolName),
                      ERROR_CREATE_IIS_WEB_APP, strAppPath);
        }

        public void RemoveApplication(string strAppPath, string strPhysicalPath, string strAppPoolName)
        {
            RunAppCmd(string.Format("delete app \"{0}/{1}\"", DEFAULT_WEB_SITE, strAppPath), ERROR_REMOVE_IIS_WEB_APP, strAppPath);
        }

        // Usa il binding http esistente sulla porta o lo aggiunge al Default Web Site
        public void DefaultSiteUseExistingOrAddBindingPort(int iPort)
        {
            string strOutput;
            string strBinding = string.Format("*:{0}:", iPort);
            if (SetupTools.RunWindowsTool(AppCmd, string.Format("list site \"{0}\" /text:bindings", DEFAULT_WEB_SITE), out strOutput)
                && strOutput.Contains(strBinding))
            {
                Log(string.Format("IIS: binding {0} already present", strBinding));
                return;
            }
            string strProtocol = iPort == 443 ? "https" : "http";
            RunAppCmd(string.Format("set site \"{0}\" /+bindings.[protocol='{1}',bindingInformation='{2}']", DEFAULT_WEB_SITE, strProtocol, strBinding),
                      ERROR_CHANGE_IIS_DEF_SITE_PORT, iPort.ToString());
        }
    }
}
