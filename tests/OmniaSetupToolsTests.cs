/*
 * Integration tests for the product's setup tools, run against the real HKLM\SOFTWARE registry, a
 * temporary target directory and the library's log file. Each test either stores setup parameters
 * in the product key through StoreParametersAndInit or calls NewTools to run without them. It then
 * runs one group of actions and checks files, registry values and log text. Windows-style relative
 * paths go through Target to become '/' paths. One test also relies on chmod, sh and ':' as the
 * PATH separator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text.RegularExpressions;
using Elvovia.Setup.ClassLibraries.CustomActions;
using Elvovia.Setup.ClassLibraries.CustomActions.Omnia;
using Microsoft.Win32;
using Xunit;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Tests
{
    /// <summary>
    /// The jobs of OmniaSetupTools, joined as the installer (and the example) joins them:
    /// setup parameters stored in the product's registry key, then the component's actions.
    /// Each test owns its registry key, target directory and log file.
    /// </summary>
    public class OmniaSetupToolsTests : IDisposable
    {
        /// <summary>
        /// Name of the registry value that records the backup directory, and also part of the
        /// backup folder's name.
        /// </summary>
        const string BACKUP_CODE = "MS_TEST";
        /// <summary>
        /// xUnit creates a new instance for every test, so these unique names give each test its
        /// own directory, registry key and log.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), "omnia_" + Guid.NewGuid().ToString("N"));
        readonly string _subkey = "Omnia Test " + Guid.NewGuid().ToString("N");
        readonly string _fileLog = "test_" + Guid.NewGuid().ToString("N") + ".log";

        public OmniaSetupToolsTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            // throwOnMissingSubKey is false because tests that only call NewTools never create the
            // key.
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\" + _subkey, false);
            Directory.Delete(_root, true);
            File.Delete(LogPath);
        }

        string LogPath
        {
            // Rebuilt on each read to match the library's date-prefixed log beside its assembly.
            get { return Path.Combine(Path.GetDirectoryName(typeof(SetupTools).Assembly.Location), DateTime.Now.ToString("yyyyMMdd_") + _fileLog); }
        }

        string LogText
        {
            // Empty when nothing was logged, so Contains checks fail on the text instead of on a
            // missing file.
            get { return File.Exists(LogPath) ? File.ReadAllText(LogPath) : string.Empty; }
        }

        string Target(string strRelative)
        {
            // Backslashes become '/' so the Windows-style relative paths also resolve where '/' is
            // the separator, e.g. "Data\dbase\SysConf.ini" becomes <root>/Data/dbase/SysConf.ini.
            return Path.Combine(_root, strRelative.Replace('\\', '/'));
        }

        void Write(string strRelative, string strText)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Target(strRelative)));
            File.WriteAllText(Target(strRelative), strText);
        }

        // the setup program stores what its user typed, then the installer starts the custom actions
        OmniaSetupTools StoreParametersAndInit(string strSqlInstance = "")
        {
            // CreateSubKey opens the key if it already exists, so values a test wrote earlier,
            // such as the password, are kept.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\" + _subkey))
            {
                key.SetValue("TargetDir", _root);
                key.SetValue("DBServerName", "dbsrv");
                key.SetValue("DBServerIP", "127.0.0.1");
                key.SetValue("SqlServerInstanceName", strSqlInstance);
                key.SetValue("OmniaDBName", "OmniaDB");
                key.SetValue("MisticDBName", "MisticDB");
                key.SetValue("PostGreSQLServerIP", "127.0.0.2");
                key.SetValue("PostGreSQLServerPort", "5432");
                key.SetValue("PostGreSQLDBName", "neo");
                key.SetValue("AppServerName", "appsrv");
                key.SetValue("WebServerName", "websrv");
            }
            return NewTools();
        }

        OmniaSetupTools NewTools()
        {
            OmniaSetupTools tools = new OmniaSetupTools(_subkey, BACKUP_CODE, _fileLog);
            // Init has to succeed even without a product key, which the first test and the
            // database test rely on.
            Assert.True(tools.Init());
            return tools;
        }

        static void Zip(string strZip, string strEntry, string strText)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(strZip));
            using (ZipArchive zip = ZipFile.Open(strZip, ZipArchiveMode.Create))
            {
                using (StreamWriter w = new StreamWriter(zip.CreateEntry(strEntry).Open())) w.Write(strText);
                // An empty entry beside the settings file, so the archive holds more than the one
                // file the test checks.
                zip.CreateEntry("TomTomAdapter/TomTomAdapter.exe");
            }
        }

        const string TOMTOM_DIR = @"Microservices\Adapters\TomTomAdapter";
        const string TOMTOM_SETTINGS = TOMTOM_DIR + @"\appsettings.json";

        [Fact]
        public void SetupParameters_InitReadsProductKey_NoKeyIsNewInstallation()
        {
            OmniaSetupTools fresh = NewTools();
            // With no product key, GetInstallationType(true) reports a new installation and
            // GetInstallationType(false) an uninstall.
            Assert.Equal(SetupTools.InstallationType.NEW_INSTALLATION, fresh.GetInstallationType(true));
            Assert.Equal(SetupTools.InstallationType.UNINSTALL, fresh.GetInstallationType(false));

            OmniaSetupTools tools = StoreParametersAndInit("SQLEXPRESS");
            // TargetDir is read back with a trailing backslash added, which later code in these
            // tests appends paths to directly.
            Assert.Equal(_root + "\\", tools.OSP.TargetDir);
            Assert.Equal("127.0.0.1", tools.OSP.DBServerIP);
            Assert.Equal("SQLEXPRESS", tools.OSP.SqlServerInstanceName);
            // Once the key exists, the same call reports a product update.
            Assert.Equal(SetupTools.InstallationType.PRODUCT_UPDATE, tools.GetInstallationType(true));
        }

        [Theory]
        [InlineData("", "Data Source=127.0.0.1;")]
        [InlineData("SQLEXPRESS", @"Data Source=127.0.0.1\\SQLEXPRESS;")]
        public void InstallMicroservice_UnzipsReplacesPlaceholdersAndGoesOnPastServiceErrors(string strInstance, string strExpectedSource)
        {
            OmniaSetupTools tools = StoreParametersAndInit(strInstance);
            // Inside this JSON text, "\\" is one backslash between the IP placeholder and the
            // instance placeholder.
            Zip(Target(@"Microservices\Adapters\TomTomAdapter.zip"), "TomTomAdapter/appsettings.json",
                @"{ ""Omnia"": ""Data Source=OMN-DBS-IP\\$SQLOMNIA$;Initial Catalog=OMN-DBS-NAME"", ""Mistic"": ""Server=OMN-DBS-SRV;Database=MST-DBS-NAME"", ""Neo"": ""Host=NEO-DBS-IP;Port=NEO-DBS-PORT;Database=NEO-DBS-NAME"" }");

            Assert.True(tools.OmniaTomTomAdapter_CheckUnzip(false));
            // Commit still replaces the placeholders even though registering the service fails, as
            // the log checks below show.
            tools.OmniaTomTomAdapter_CommitActions();

            string strSettings = File.ReadAllText(Target(TOMTOM_SETTINGS));
            Assert.Contains(strExpectedSource + "Initial Catalog=OmniaDB", strSettings);
            Assert.Contains("Server=dbsrv;Database=MisticDB", strSettings);
            Assert.Contains("Host=127.0.0.2;Port=5432;Database=neo", strSettings);
            Assert.DoesNotContain("$SQLOMNIA$", strSettings);
            Assert.Contains("###ERROR: Register windows service failed - Service Name: TomTomAdapter", LogText);
            Assert.Contains("New installation - no update action will be performed", LogText);
        }

        [Fact]
        public void Upgrade_BacksUpThenCarriesPreviousValuesIntoNewFiles()
        {
            OmniaSetupTools tools = StoreParametersAndInit();
            Write(TOMTOM_SETTINGS, @"{ ""Omnia"": ""Data Source=127.0.0.1"", ""Timeout"": 99, ""Log"": { ""Level"": ""Debug"" }, ""Removed"": 1 }");

            // Copies the current files into a new folder under Installer and records its path in
            // the registry value named BACKUP_CODE.
            string strBackupDir = tools.OmniaTomTomAdapter_BackupResources(tools.GetInstallationType(true));

            // The folder name is eight digits, an underscore, four digits, then the backup code
            // and the installation type, e.g.
            // <root>\Installer\dddddddd_dddd_MS_TEST_BKP_PRODUCT_UPDATE.
            Assert.Matches("^" + Regex.Escape(_root + @"\Installer\") + @"\d{8}_\d{4}_" + BACKUP_CODE + "_BKP_PRODUCT_UPDATE$", strBackupDir);
            Assert.True(File.Exists(strBackupDir + @"\Microservices\Adapters\TomTomAdapter\appsettings.json"));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + _subkey))
                Assert.Equal(strBackupDir, key.GetValue(BACKUP_CODE));

            // the new version's files are laid down, then committed
            Write(TOMTOM_SETTINGS, @"{ ""Omnia"": ""Data Source=OMN-DBS-IP\\$SQLOMNIA$"", ""Timeout"": 30, ""Log"": { ""Level"": ""Info"", ""Path"": ""logs"" }, ""Added"": true }");
            // Keys present in both files keep the backup's value: Timeout stays 99, Log.Level
            // stays Debug, and Omnia keeps its old connection string instead of the placeholder
            // replacement. Keys only in the new file stay (Log.Path, Added), and keys only in the
            // old file are gone (Removed).
            tools.OmniaTomTomAdapter_CommitActions();

            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Target(TOMTOM_SETTINGS)));
            Assert.Equal(99, (int)json["Timeout"]);
            Assert.Equal("Debug", (string)json["Log"]["Level"]);
            Assert.Equal("logs", (string)json["Log"]["Path"]);
            Assert.True((bool)json["Added"]);
            Assert.Null(json["Removed"]);
            Assert.Equal("Data Source=127.0.0.1", (string)json["Omnia"]);
        }

        [Fact]
        public void ClassicProduct_RestoresIniAndConfigAndSetsConfigKey()
        {
            OmniaSetupTools tools = StoreParametersAndInit();
            Write(@"Global\Ini\FlashManager.ini", "[Flash]\r\nA=1\r\n");
            Write(@"Apps\Utopia.ini", "[Server]\r\nPort=2000\r\nOldKey=old\r\n");
            Write(@"Apps\Utopia.exe.config", "<configuration><appSettings><add key=\"Mode\" value=\"tuned\" /></appSettings>"
                                            + "<connectionStrings><add name=\"Db\" connectionString=\"old\" /></connectionStrings></configuration>");

            // The backup must be taken before the new files are written, since commit restores
            // values from it.
            tools.UtopiaAppServerBackupResources(tools.GetInstallationType(true));

            // the new version's files are laid down, then committed
            Write(@"Apps\Utopia.ini", "[Server]\r\nPort=1000\r\nNewKey=new\r\n");
            Write(@"Apps\Utopia.exe.config", "<configuration><appSettings><add key=\"Mode\" value=\"default\" /><add key=\"Fresh\" value=\"1\" /></appSettings>"
                                            + "<connectionStrings><add name=\"Db\" connectionString=\"new\" /></connectionStrings></configuration>");
            // The ini and .config files are merged the same way: old values win for keys in both,
            // new-only keys stay and old-only keys are dropped. The ini under Global\Ini also gets
            // a copy named with DEFAULT appended to its base name.
            tools.UtopiaAppServerCommitActions();

            Assert.True(File.Exists(Target(@"Global\Ini\FlashManagerDEFAULT.ini")));
            string strIni = File.ReadAllText(Target(@"Apps\Utopia.ini"));
            Assert.Contains("Port=2000", strIni);
            Assert.Contains("NewKey=new", strIni);
            Assert.DoesNotContain("OldKey", strIni);
            string strConfig = File.ReadAllText(Target(@"Apps\Utopia.exe.config"));
            Assert.Contains("value=\"tuned\"", strConfig);
            Assert.Contains("key=\"Fresh\" value=\"1\"", strConfig);
            Assert.Contains("connectionString=\"old\"", strConfig);

            // one value of a .config set through its XPath
            Write(@"WinApps\OmniaDbBuilder.exe.config", "<configuration><appSettings><add key=\"pathDbVersions\" value=\"C:\\old\" /></appSettings></configuration>");
            // Sets pathDbVersions to the scripts folder under TargetDir and logs the previous
            // value.
            tools.DBMachineUpdateFileOmniaDBBuilderConfig(Target(@"WinApps\OmniaDbBuilder.exe.config"));
            Assert.Contains("value=\"" + tools.OSP.TargetDir + "Databases\\Omnia\\Scripts\"", File.ReadAllText(Target(@"WinApps\OmniaDbBuilder.exe.config")));
            Assert.Contains(@"value OLD: C:\old", LogText);
        }

        [Fact]
        public void Uninstall_BacksUpMovesSetupLogsAndDeletesFolders()
        {
            OmniaSetupTools tools = StoreParametersAndInit();
            Write(TOMTOM_SETTINGS, "{ }");
            string strSetupLog = @"Installer\OmniaSetupTomTomAdapterCustomActions\20260101_" + OmniaSetupTools.MS_TTA_ADAPTER_SETUP_PRODUCT_LOG;
            Write(strSetupLog, "setup log");

            // Backs up the component, moves setup logs out of the Installer subfolder into the
            // backup root, then removes the component directory.
            tools.OmniaTomTomAdapter_UninstallActions();

            string strBackupDir;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + _subkey))
                strBackupDir = (string)key.GetValue(BACKUP_CODE);
            // Uninstall backups end with _BKP_UNINSTALL instead of the update suffix.
            Assert.EndsWith("_" + BACKUP_CODE + "_BKP_UNINSTALL", strBackupDir);
            Assert.True(File.Exists(strBackupDir + @"\Microservices\Adapters\TomTomAdapter\appsettings.json"));
            Assert.True(File.Exists(strBackupDir + @"\20260101_" + OmniaSetupTools.MS_TTA_ADAPTER_SETUP_PRODUCT_LOG));
            Assert.False(File.Exists(Target(strSetupLog)));
            Assert.False(Directory.Exists(Target(TOMTOM_DIR)));
        }

        [Fact]
        public void SetUpdateInfo_WritesLastUpdateUnlessNewInstallation()
        {
            // Without a product key nothing is written, and the key is not even created.
            NewTools().OmniaTomTomAdapter_SetUpdateInfo(true);
            Assert.Null(Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + _subkey));

            // With the key present, LastProductUpdate is set to a date with a time to the second.
            StoreParametersAndInit().OmniaTomTomAdapter_SetUpdateInfo(true);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + _subkey))
                Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d$", (string)key.GetValue("LastProductUpdate"));
        }

        [Fact]
        public void UtopiaAppServerSetFileIni_SetsServerNamesInIniFiles()
        {
            OmniaSetupTools tools = StoreParametersAndInit();
            Write(@"Data\dbase\SysConf.ini", "[Server]\r\nApp=OMN-APP-SRV\r\nWeb=OMN-WEB-SRV\r\n");
            Write(@"Data\dbase\Processi.ini", "[P1]\r\nHost=OMN-APP-SRV\r\n");

            // Replaces the application and web server placeholders with AppServerName and
            // WebServerName in both ini files.
            tools.UtopiaAppServerSetFileIni();

            CFileIni sysConf = new CFileIni(Target(@"Data\dbase\SysConf.ini"));
            Assert.Equal("appsrv", sysConf.IniReadValueString("Server", "App"));
            Assert.Equal("websrv", sysConf.IniReadValueString("Server", "Web"));
            Assert.Equal("appsrv", new CFileIni(Target(@"Data\dbase\Processi.ini")).IniReadValueString("P1", "Host"));
        }

        [Fact]
        public void Database_NoServer_UpdateAndSelectReportFailure()
        {
            OmniaSetupTools tools = NewTools();
            object result = "previous";
            // No database server is reachable, so both calls report false and the ref result keeps
            // its earlier value.
            Assert.False(tools.UpdateDatabase("OmniaDB", "UPDATE T SET A = 1", "user", "pwd"));
            Assert.False(tools.SelectDatabaseExecuteScalar("OmniaDB", "SELECT A FROM T", "user", "pwd", true, ref result));
            Assert.Equal("previous", result);
        }

        [Fact]
        public void UtopiaAppServerLocalAccount_PasswordFromSetupParameters()
        {
            // Stored before StoreParametersAndInit, so Init reads the password along with the
            // other parameters.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\" + _subkey))
                key.SetValue("AppServerUserPassword", "Typed-Pw-1");
            OmniaSetupTools tools = StoreParametersAndInit();
            // Windows' net tool, here a script that records its arguments
            Write(@"bin\net", "#!/bin/sh\necho \"$*\" >> " + Target("net.calls") + "\n");
            // The script has to be executable to be found and run through PATH.
            Process.Start("chmod", "+x " + Target(@"bin\net")).WaitForExit();
            string strPath = Environment.GetEnvironmentVariable("PATH");
            // Prepended with ':' so this directory is searched first; the original PATH is
            // restored in finally.
            Environment.SetEnvironmentVariable("PATH", Target("bin") + ":" + strPath);
            try { tools.UtopiaAppServerCreateLocalAccountAndAddAccessRules(); }
            finally { Environment.SetEnvironmentVariable("PATH", strPath); }

            // The first recorded call creates the local user with the password taken from the
            // registry.
            Assert.StartsWith("user omniauser Typed-Pw-1 /add", File.ReadAllText(Target("net.calls")));
        }

        [Fact]
        public void NetworkChecks_KnowThisMachine()
        {
            OmniaSetupTools tools = StoreParametersAndInit();
            Assert.True(tools.CheckIfHostnameAndIpAddressIsMy(Dns.GetHostName(), "127.0.0.1"));
            Assert.False(tools.CheckIfHostnameAndIpAddressIsMy(Dns.GetHostName(), "192.0.2.1"));
            Assert.False(tools.CheckIfHostnameAndIpAddressIsMy("another-host", "127.0.0.1"));
            // An unknown host name is also written to the log as an error.
            Assert.Contains("###ERROR: Check Hostname failed - Hostname: another-host", LogText);
        }

        [Fact]
        public void CheckUnzip_CorruptZip_ReturnsFalseAndLogsError()
        {
            OmniaSetupTools tools = StoreParametersAndInit();
            // Plain text written where the unzip step expects an archive.
            File.WriteAllText(Target("OmniaServer.zip"), "not a zip");

            // A corrupt archive makes the check return false and log the unzip error instead of
            // throwing.
            Assert.False(tools.OmniaSetupOmniaServerCheckUnzip(false));
            Assert.Contains("###ERROR: Unzip file failed", LogText);

            // The same holds for a component archive under Microservices\Core.
            Write(@"Microservices\Core\AlarmManager.zip", "not a zip");
            Assert.False(tools.OmniaCoreManagers_CheckUnzip(false));
        }
    }
}
