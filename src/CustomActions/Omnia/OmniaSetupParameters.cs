/*
 * Holds a product's setup parameters as string properties and moves them to and from
 * HKLM\SOFTWARE\<subkey>, where the subkey comes from the owning SetupTools. The names in
 * SETUP_PARAMETERS serve as both property names and registry value names, and reflection copies
 * values between the two. StorageDir, AppServerUserPassword, LastProductUpdate and the backup
 * directory value are read and written one by one. Readers leave the current values when the key
 * is absent, while writers create the key. Most failures become error info plus a GUI notification
 * rather than exceptions; CheckProductExist, SetWebPort and Clone do not catch.
 */
using System;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using Elvovia.Setup.ClassLibraries.CustomActions;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    /// <summary>
    /// Setup parameters of an Omnia product, one value per property in the product's registry key
    /// (HKLM\SOFTWARE\[product subkey]); the backup dir is the value named by the product's backup code
    /// </summary>
    public class OmniaSetupParameters : ErrorInfoSupport
    {
        /// <summary>
        /// Ends in a backslash so that the product subkey can be appended directly.
        /// </summary>
        private const string REGISTRY_ROOT = "SOFTWARE\\";
        private const string VALUE_LAST_PRODUCT_UPDATE = "LastProductUpdate";
        private const string VALUE_STORAGE_DIR = "StorageDir";
        // password dell'utente locale dell'Application Server: letta a parte, non scritta nel log
        private const string VALUE_APP_SERVER_USER_PASSWORD = "AppServerUserPassword";

        // parametri scritti dal setup e letti da GetParametersFromRegistryEx
        private static readonly string[] SETUP_PARAMETERS = {
            "TargetDir", "DBServerName", "DBServerIP", "SqlServerInstanceName", "OmniaDBName", "MisticDBName",
            "PostGreSQLServerIP", "PostGreSQLServerPort", "PostGreSQLDBName", "RedisIP", "BrokerServerType", "BrokerServerIP",
            "OmniaServerRestInterfaceIP", "IVRIDRestInterfaceIP", "AppServerName", "AppServerIP", "AppServerDriveMapApps",
            "AppServerDriveMapData", "WebServerName", "WebServerIP", "WebServerPort", "ScatsServerIP", "ScatsServerPort",
            "PtvServerIP", "PtvServerPort", "GenetecServerIP", "FluxServerIP", "FluxServerPort", "KstServerIP", "KstServerPort" };

        /// <summary>
        /// Both names are fixed at construction from the owner. Every registry method here, except
        /// SetWebPort, works on HKLM\SOFTWARE plus this subkey.
        /// </summary>
        private readonly string _strSubkeyProductInfo;
        private readonly string _strValueBackupDir;

        /// <summary>
        /// After a read from the registry, TargetDir always ends in a separator unless it is empty.
        /// Paths elsewhere are built by appending to it, such as Global\Exe.
        /// </summary>
        public string TargetDir { get; set; }
        public string BackupDir { get; set; }
        public string LastProductUpdateDate { get; set; }
        public string StorageDir { get; set; }
        public string AppServerUserPassword { get; set; }
        /// <summary>
        /// Holds the last readable outcome: the list of parameters read, the key-not-found warning,
        /// or the result of removing the key.
        /// </summary>
        public string Info { get; set; }
        public string DBServerName { get; set; }
        public string DBServerIP { get; set; }
        public string SqlServerInstanceName { get; set; }
        public string OmniaDBName { get; set; }
        public string MisticDBName { get; set; }
        public string PostGreSQLServerIP { get; set; }
        public string PostGreSQLServerPort { get; set; }
        public string PostGreSQLDBName { get; set; }
        public string RedisIP { get; set; }
        public string BrokerServerType { get; set; }
        public string BrokerServerIP { get; set; }
        public string OmniaServerRestInterfaceIP { get; set; }
        public string IVRIDRestInterfaceIP { get; set; }
        public string AppServerName { get; set; }
        public string AppServerIP { get; set; }
        public string AppServerDriveMapApps { get; set; }
        public string AppServerDriveMapData { get; set; }
        public string WebServerName { get; set; }
        public string WebServerIP { get; set; }
        public string WebServerPort { get; set; }
        public string ScatsServerIP { get; set; }
        public string ScatsServerPort { get; set; }
        public string PtvServerIP { get; set; }
        public string PtvServerPort { get; set; }
        public string GenetecServerIP { get; set; }
        public string FluxServerIP { get; set; }
        public string FluxServerPort { get; set; }
        public string KstServerIP { get; set; }
        public string KstServerPort { get; set; }

        /// <summary>
        /// Every property starts as an empty string rather than null, so callers can compare with
        /// string.Empty or call Trim before anything is read.
        /// </summary>
        public OmniaSetupParameters(SetupTools owner) : base()
        {
            _strSubkeyProductInfo = owner.SubkeyProductInfo;
            _strValueBackupDir = owner.SubkeyValueBackupDirProductInfo;
            _strFileLog = owner.FileLog;
            // Each name in SETUP_PARAMETERS must match a public string property of this class
            // exactly. Otherwise GetProperty returns null and SetParameter throws here, in the
            // constructor.
            foreach (string strName in SETUP_PARAMETERS)
            {
                SetParameter(strName, string.Empty);
            }
            BackupDir = LastProductUpdateDate = StorageDir = AppServerUserPassword = Info = string.Empty;
        }

        private void SetParameter(string strName, string strValue)
        {
            GetType().GetProperty(strName).SetValue(this, strValue, null);
        }

        private string GetParameter(string strName)
        {
            return (string)GetType().GetProperty(strName).GetValue(this, null);
        }

        /// <summary>
        /// Writable access uses CreateSubKey, which creates the key if it is absent. Read access
        /// uses OpenSubKey, which returns null if it is absent, and every reader handles that null.
        /// </summary>
        private RegistryKey OpenProductKey(bool bWritable)
        {
            return bWritable ? Registry.LocalMachine.CreateSubKey(REGISTRY_ROOT + _strSubkeyProductInfo)
                             : Registry.LocalMachine.OpenSubKey(REGISTRY_ROOT + _strSubkeyProductInfo);
        }

        /// <summary>
        /// Sends the code string of the last recorded error to the GUI. It is called after each
        /// SetErrorInfo in this class.
        /// </summary>
        private void NotifyError()
        {
            FireNotifyGuiEvent("omniasetupparameters", "error", LastErrorCodeString, "Error");
        }

        /// <summary>
        /// Returns the value it also stores in bRet. The result is true after a full read, and also
        /// when the key is missing, in which case only a warning fires and the properties keep
        /// their values. It is false only if an exception occurred; properties assigned before the
        /// failure keep their new values.
        /// </summary>
        public bool GetParametersFromRegistryEx(ref bool bRet)
        {
            bRet = true;
            try
            {
                using (RegistryKey key = OpenProductKey(false))
                {
                    if (key == null)
                    {
                        Info = string.Format("Registry key not found: HKLM\\{0}{1} - no setup parameters", REGISTRY_ROOT, _strSubkeyProductInfo);
                        FireNotifyGuiEvent("omniasetupparameters", "registry", Info, "Warning");
                        return bRet;
                    }
                    StringBuilder sbInfo = new StringBuilder();
                    foreach (string strName in SETUP_PARAMETERS)
                    {
                        // A missing value reads as empty. Non-string values, such as a DWORD, are
                        // turned into text with Convert.ToString.
                        string strValue = Convert.ToString(key.GetValue(strName, string.Empty));
                        // A separator is added so that, for example, D:\Omnia becomes D:\Omnia\,
                        // while D:\Omnia\ and an empty value stay as they are.
                        if (strName == "TargetDir" && strValue != string.Empty && !strValue.EndsWith("\\") && !strValue.EndsWith("/"))
                        {
                            strValue += "\\";
                        }
                        SetParameter(strName, strValue);
                        // Info collects each name=value pair followed by '; ', with the trailing
                        // blank trimmed, e.g. 'Setup parameters: TargetDir=D:\Omnia\;
                        // DBServerName=; ...'. The three values read below are not included.
                        sbInfo.AppendFormat("{0}={1}; ", strName, strValue);
                    }
                    StorageDir = Convert.ToString(key.GetValue(VALUE_STORAGE_DIR, string.Empty));
                    AppServerUserPassword = Convert.ToString(key.GetValue(VALUE_APP_SERVER_USER_PASSWORD, string.Empty));
                    LastProductUpdateDate = Convert.ToString(key.GetValue(VALUE_LAST_PRODUCT_UPDATE, string.Empty));
                    Info = "Setup parameters: " + sbInfo.ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                SetErrorInfo(ERROR_READ_SETUP_PARAMS_FROM_REGISTRY, ex, _strSubkeyProductInfo);
                NotifyError();
            }
            return bRet;
        }

        // true se la chiave del prodotto esiste (installazione precedente)
        public bool CheckProductExist()
        {
            // A using block accepts a null key and simply skips Dispose, so the missing-key case
            // needs no separate branch.
            using (RegistryKey key = OpenProductKey(false))
            {
                return key != null;
            }
        }

        /// <summary>
        /// Returns true only when the backup value exists, and then copies it as text into
        /// BackupDir. A missing key or value leaves BackupDir unchanged and returns false without
        /// error info. An exception also returns false, but records
        /// ERROR_READ_BACKUPDIR_FROM_REGISTRY.
        /// </summary>
        public bool GetBackupDirFromRegistry()
        {
            bool bRet = false;
            try
            {
                using (RegistryKey key = OpenProductKey(false))
                {
                    object value = key == null ? null : key.GetValue(_strValueBackupDir);
                    if (value != null)
                    {
                        BackupDir = value.ToString();
                        bRet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_READ_BACKUPDIR_FROM_REGISTRY, ex, _strSubkeyProductInfo);
                NotifyError();
            }
            return bRet;
        }

        /// <summary>
        /// Creates the product key if needed and writes the value as a string, turning null into
        /// empty. The caller supplies its own error code, and any failure is recorded and notified,
        /// not thrown.
        /// </summary>
        private void WriteValue(string strName, string strValue, int iError)
        {
            try
            {
                using (RegistryKey key = OpenProductKey(true))
                {
                    key.SetValue(strName, strValue ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                SetErrorInfo(iError, ex, string.Format("{0}\\{1}", _strSubkeyProductInfo, strName));
                NotifyError();
            }
        }

        public void SetBackupDirInRegistry()
        {
            WriteValue(_strValueBackupDir, BackupDir, ERROR_WRITE_BACKUPDIR_INTO_REGISTRY);
        }

        public void SetLastProductUpdateInRegistry()
        {
            WriteValue(VALUE_LAST_PRODUCT_UPDATE, LastProductUpdateDate, ERROR_WRITE_LAST_UPDATE_INTO_REGISTRY);
        }

        /// <summary>
        /// Unlike the other setters, this one writes its argument rather than the StorageDir
        /// property, which keeps its current value.
        /// </summary>
        public void SetStorageDirInRegistry(string strStorageDir)
        {
            WriteValue(VALUE_STORAGE_DIR, strStorageDir, ERROR_WRITE_PARAMS_INTO_REGISTRY);
        }

        /// <summary>
        /// Because false is passed, DeleteSubKeyTree does not throw when the key is already gone.
        /// Removing twice therefore succeeds and sets the removal message both times. Any other
        /// failure is recorded, copied into Info and notified.
        /// </summary>
        public void RemoveSubKeyInfoProductInRegistry()
        {
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(REGISTRY_ROOT + _strSubkeyProductInfo, false);
                Info = string.Format("Registry key removed: HKLM\\{0}{1}", REGISTRY_ROOT, _strSubkeyProductInfo);
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_RESET_PARAMS_INTO_REGISTRY, ex, _strSubkeyProductInfo);
                Info = LastErrorCodePrefixString;
                NotifyError();
            }
        }

        // porta web non impostata per il prodotto: la prende dal prodotto Omnia Web
        public bool SetWebPort()
        {
            // Returns true only when the key named by WEB_REGISTRY_SUBKEY_PRODUCT_INFO holds a
            // non-empty WebServerPort. Otherwise WebServerPort keeps its value and false is
            // returned. Nothing is written back to this product's key.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_ROOT + OmniaSetupTools.WEB_REGISTRY_SUBKEY_PRODUCT_INFO))
            {
                string strPort = key == null ? string.Empty : Convert.ToString(key.GetValue("WebServerPort", string.Empty));
                if (strPort != string.Empty)
                {
                    WebServerPort = strPort;
                }
                return strPort != string.Empty;
            }
        }

        /// <summary>
        /// Copies every public instance property declared on this class, including BackupDir and
        /// AppServerUserPassword. The private subkey and backup value name are not copied, so a
        /// clone keeps using its own product key. Inherited members are excluded by DeclaredOnly,
        /// and each copied property needs a setter or SetValue throws.
        /// </summary>
        public void Clone(OmniaSetupParameters source)
        {
            foreach (PropertyInfo pi in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                pi.SetValue(this, pi.GetValue(source, null), null);
            }
        }
    }
}
