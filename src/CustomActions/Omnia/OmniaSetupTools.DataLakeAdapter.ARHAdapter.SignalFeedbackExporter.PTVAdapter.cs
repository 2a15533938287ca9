/*
 * Installer custom-action steps for four Omnia microservices, each in its own region:
 * DataLakeAdapter, ArhAdapter and PtvAdapter under Microservices\Adapters, and
 * SignalFeedbackExporter under Microservices\Core. The ARH, SignalFeedbackExporter and PTV unzip
 * checks unregister the service and extract each shipped archive into the folder that holds it.
 * The DataLakeAdapter, ARH and SignalFeedbackExporter commit actions run three steps in order:
 * fill placeholder values in each *settings.json from OSP, register the Windows service, and merge
 * settings from the backup folder whose path the registry holds. Their uninstall actions back up,
 * unregister and delete, in that order. The backup step writes the backup path and a timestamp
 * into OSP and the registry, so the next install's update step can find them. OSP and the registry
 * carry all state between steps, and paths are built by plain string concatenation on
 * OSP.TargetDir.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using System.Configuration.Install;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
    {
    public partial class OmniaSetupTools : SetupTools
        {
        #region Microservice - DataLakeAdapter
        /// <summary>
        /// Removes the DataLakeAdapter Windows service by name, handing UnregisterService the
        /// Installer folder under TargetDir. In the uninstall sequence it runs after the backup has
        /// copied the service folder and before that folder is deleted.
        /// </summary>
        private void OmniaDataLakeAdapter_UnregisterWinServices()
            {
            Log(string.Format("DataLakeAdapter Services uninstall"));
            // TargetDir is concatenated with no separator here and in most paths below, so it is
            // expected to end with a backslash. For example, C:\App\ gives C:\App\Installer.
            string strInstallerPath = this.OSP.TargetDir + "Installer";

            //Unregistro il servizio (MC)
            UnregisterService("DataLakeAdapter", strInstallerPath);
            }

        /// <summary>
        /// Registers the DataLakeAdapter service only when its executable exists under
        /// Microservices\Adapters\DataLakeAdapter. A missing binary is skipped without logging and
        /// without failing the commit.
        /// </summary>
        private void OmniaDataLakeAdapter_RegisterWinServices()
            {
            Log(string.Format("DataLakeAdapter Services Install"));

            string strInstallerPath = this.OSP.TargetDir + "Installer";

            string strTargetDir = this.OSP.TargetDir;
            string strDirC = strTargetDir + @"Microservices";
            string strDirA = strDirC + @"\Adapters";

            //DataLakeAdapter
            string strDataLakeAdapterDir = strDirA + @"\DataLakeAdapter";
            string strDataLakeAdapterBinFile = strDataLakeAdapterDir + @"\DataLakeAdapter.exe";
            if (File.Exists(strDataLakeAdapterBinFile))
                {
                RegisterService("DataLakeAdapter", "Omnia Microservice - DataLakeAdapter", "Omnia Microservice DataLakeAdapter Service", strDataLakeAdapterBinFile);
                // Recovery options are applied by service name right after registration. The name
                // must therefore match the one passed to RegisterService and to UnregisterService.
                RegisterService_SetRecoveryOptionsDefault("DataLakeAdapter");
                }
            }

        /// <summary>
        /// Merges settings from a backup folder into the installed one. Both folders must exist;
        /// otherwise only a NOT FOUND line is logged and nothing changes. The parser pairs files of
        /// the same name that match strFilter, and the compare result then writes the backup data
        /// into the target files. An exception from comparing or copying is logged by message only
        /// and swallowed, so the commit goes on.
        /// </summary>
        public void UpdateFileConfigJsonDataLake(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
            {
            if (Directory.Exists(strIniBackupDirectory) == true)  //Esiste la Backup folder
                {
                if (Directory.Exists(strIniTargetDirectory) == true)  //Esiste la Target folder
                    {
                    try
                        {
                        //Creazione del Parser
                        FileConfigJsonDataParser ifp = new FileConfigJsonDataParser();

                        //Comparo il contenuto delle cartelle alla ricerca di file che hanno lo stesso nome per modificare le chiavi/valori sul file nella TargetFolder
                        FileConfigJsonDataCompareResults fc = ifp.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(fc.GetStringInfo());
                        // The handler is attached after Compare and after the summary is logged,
                        // but before the copy. Notifications raised while copying therefore reach
                        // the installer log.
                        fc.NotifyLogEvent += HandleNotify_JsonLogEvent;

                        if (fc != null)
                            {
                            //Aggiorna la Target folder
                            fc.CopyBackupDirDataToTargetDirData();
                            }
                        }
                    catch (Exception e)
                        {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", e.Message));
                        }
                    }
                else
                    {
                    string strInfo = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfo);
                    }
                }
            else
                {
                string strInfo = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfo);
                }
            }

        /// <summary>
        /// Runs the backup merge only on updates. A false result from GetBackupDirFromRegistry is
        /// read as a new installation. A BackupDir that is empty or only whitespace (checked after
        /// Trim) is reported as undefined, and the merge is skipped.
        /// </summary>
        public void OmniaDataLakeAdapter_UpdateActions()
            {
            Log("Update actions");

            // The registry value read here is the one the backup step writes during uninstall.
            // That step runs through OmniaDataLakeAdapter_BackupBeforeUninstall and
            // SetBackupDirInRegistry, which fill OSP.BackupDir.
            bool rc = OSP.GetBackupDirFromRegistry();
            if (rc == true)
                {
                if (OSP.BackupDir.Trim() != string.Empty)
                    {
                    //Fill Backup ini- config files DataLakeAdapter
                    string strBackupMsPath = OSP.BackupDir + @"\Microservices\Adapters";
                    string strTargetMsPath = OSP.TargetDir + @"Microservices\Adapters";
                    string strTargetMsDataLakeAdapterPath = strTargetMsPath + "\\DataLakeAdapter";
                    string strBackupMsDataLakeAdapterPath = strBackupMsPath + "\\DataLakeAdapter";
                    // Example: BackupDir D:\Bak and TargetDir C:\App\ merge the settings files of
                    // D:\Bak\Microservices\Adapters\DataLakeAdapter into
                    // C:\App\Microservices\Adapters\DataLakeAdapter. This matches the layout the
                    // backup step copied out.
                    UpdateFileConfigJsonDataLake(strTargetMsDataLakeAdapterPath, strBackupMsDataLakeAdapterPath, @"*settings.json");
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

        /// <summary>
        /// Replaces placeholder text in every *settings.json under strTargetDir, subfolders
        /// included, with the database values held in OSP. An empty string, or a folder that does
        /// not exist, logs a warning and touches nothing. Each file has its own try block, so a
        /// failing file is logged with full exception details and the loop moves on to the next
        /// file.
        /// </summary>
        private void OmniaDataLakeAdapter_SetFileJsonConfig(string strTargetDir)
            {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir) == true)
                {
                // On Windows the pattern ignores case and matches names ending in settings.json,
                // such as appsettings.json. A name like appsettings.Development.json does not
                // match.
                var files = Directory.GetFiles(strTargetDir, @"*settings.json", SearchOption.AllDirectories);
                foreach (string path in files)
                    {
                    //Sostituzione chiavi/valori all'interno dei file .JSON
                    try
                        {
                        Log(string.Format("Set {0} file", path));

                        //DataBase Server Name and IP
                        ReplaceInFile(path, this.DEFAULT_DB_SERVER_NAME, this.OSP.DBServerName);
                        // With no named SQL instance, the whole placeholder made of IP, backslash
                        // and instance becomes the bare DBServerIP. The verbatim @"\\" is two
                        // characters, as a backslash appears escaped inside a JSON string. With an
                        // instance name, the IP and instance placeholders are replaced one by one,
                        // so the escaped separator between them stays in place.
                        if (string.IsNullOrEmpty(this.OSP.SqlServerInstanceName))
                            {
                            ReplaceInFile(path, this.DEFAULT_DB_SERVER_IP + @"\\" + this.DEFAULT_DB_INSTANCE, this.OSP.DBServerIP);
                            }
                        else
                            {
                            ReplaceInFile(path, this.DEFAULT_DB_SERVER_IP, this.OSP.DBServerIP);
                            ReplaceInFile(path, this.DEFAULT_DB_INSTANCE, this.OSP.SqlServerInstanceName);
                            }

                        //Omnia DataBase name
                        ReplaceInFile(path, this.DEFAULT_OMN_SERVER_NAME, this.OSP.OmniaDBName);

                        //Mistic DataBase name
                        ReplaceInFile(path, this.DEFAULT_MST_SERVER_NAME, this.OSP.MisticDBName);

                        //PostGre DataBase
                        ReplaceInFile(path, this.DEFAULT_NEO_SERVER_IP, this.OSP.PostGreSQLServerIP);
                        ReplaceInFile(path, this.DEFAULT_NEO_SERVER_PORT, this.OSP.PostGreSQLServerPort);
                        ReplaceInFile(path, this.DEFAULT_NEO_SERVER_NAME, this.OSP.PostGreSQLDBName);

                        Log(string.Format("End of the {0} file setting", path));
                        }
                    catch (Exception e)
                        {
                        // e.ToString() puts the exception type and stack trace in the log, not
                        // only the message.
                        string strInfo = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", path, e.ToString());
                        Log(strInfo);
                        }
                    }
                }
            else
                {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
                }
            }

        /// <summary>
        /// Points the placeholder replacement at Microservices\Adapters\DataLakeAdapter only, so
        /// settings files of other microservices are not touched here.
        /// </summary>
        private void OmniaDataLakeAdapter_SetFileConfig()
            {
            string strTargetDir = this.OSP.TargetDir + @"Microservices";

            //DataLakeAdapter
            string strTargetDirA = strTargetDir + @"\Adapters";
            string strDataLakeAdapterDir = strTargetDirA + @"\DataLakeAdapter";

            //DataLakeAdapter - Aggiorno i file Settings.json
            OmniaDataLakeAdapter_SetFileJsonConfig(strDataLakeAdapterDir);

            }

        /// <summary>
        /// Commit sequence for DataLakeAdapter. Placeholders are filled from OSP first, then the
        /// service is registered. The backup merge runs last, so it works on files that already
        /// carry the current OSP values.
        /// </summary>
        public void OmniaDataLakeAdapter_CommitActions()
            {
            //Imposto dei valori di setting sui file .config 
            OmniaDataLakeAdapter_SetFileConfig();

            //Register and start the Windows Services
            OmniaDataLakeAdapter_RegisterWinServices();

            //Applico azioni legate alla versione precedentemente installata 
            OmniaDataLakeAdapter_UpdateActions();

            }

        /// <summary>
        /// Deletes the DataLakeAdapter folder under Microservices\Adapters. In the uninstall
        /// sequence it runs last, after the backup has copied this folder and the service has been
        /// unregistered.
        /// </summary>
        public void OmniaDataLakeAdapter_DeleteWorkingDirectories()
            {
            string strTargetDir = this.OSP.TargetDir + @"\Microservices";

            //Cancellazione cartella .\Microservices\Adapters\DataLakeAdapter
            string strDirA = strTargetDir + @"\Adapters";
            string strDirDataLakeAdapter = strDirA + @"\DataLakeAdapter";
            this.DeletePathRecursively(strDirDataLakeAdapter, true);
            }

        /// <summary>
        /// On anything but a new installation, copies the DataLakeAdapter folder into a backup
        /// directory, records that directory and the start time in OSP and the registry, and then
        /// moves this component's setup logs there. A new installation has nothing to back up and
        /// only logs that.
        /// </summary>
        public void OmniaDataLakeAdapter_BackupBeforeUninstall()
            {
            // GetInstallationType receives this flag by value and it is never changed, so it stays
            // false. The log move below therefore runs on every non-new installation.
            bool bNewInstall = false;

            //Verifico il tipo di installazione
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
                {
                //Backup configurazione pre Uninstall
                string strBackupDir = GetBackupDir(iInstallationType);

                // Stores the start time of the operation held in _dtStartOperation, not the
                // current time, as day/month/year with 24-hour time. All backup steps of this
                // instance therefore record the same value.
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.BackupDir = strBackupDir;
                // Persisting the path here lets a later UpdateActions find it through
                // GetBackupDirFromRegistry and merge the saved settings back.
                OSP.SetBackupDirInRegistry();

                Log("---------------------------------------------------------------------------------------");

                string strTargetDir = this.OSP.TargetDir + @"Microservices";
                string strBackup = strBackupDir + @"\Microservices";

                //DataLakeAdapter
                string strDataLakeAdapterTargetDir = strTargetDir + @"\Adapters\DataLakeAdapter";
                string strDataLakeAdapterBackupDir = strBackup + @"\Adapters\DataLakeAdapter";
                // Example: TargetDir C:\App\ and backup D:\Bak copy
                // C:\App\Microservices\Adapters\DataLakeAdapter to
                // D:\Bak\Microservices\Adapters\DataLakeAdapter, keeping the relative layout
                // UpdateActions reads back.
                this.CopyDirectory(strDataLakeAdapterTargetDir, strDataLakeAdapterBackupDir);

                Log("************* End Backup **************");

                if (bNewInstall == false)
                    {
                    //Copio i file di Log all'interno della cartella di Backup
                    string strTargetLogDir = this.OSP.TargetDir + @"Installer\OmniaSetupDataLakeAdapterCustomActions";
                    // The filter matches files whose names end with an underscore followed by
                    // MS_DLA_ADAPTER_SETUP_PRODUCT_LOG, with any prefix before it.
                    string strLogFilter = "*_" + MS_DLA_ADAPTER_SETUP_PRODUCT_LOG;
                    MoveFileTypeFromDirectory(strTargetLogDir, strBackupDir, strLogFilter, true);
                    }
                }
            else
                {
                Log("New installation - no backup to be performed");
                }

            }

        /// <summary>
        /// The order matters here. The backup copies the folder while it still exists, the service
        /// is unregistered, and only then is the folder deleted. Deleting first would leave nothing
        /// to back up for the next install's merge.
        /// </summary>
        public void OmniaDataLakeAdapter_UninstallActions()
            {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia DataLakeAdapter Uninstall actions START");

            //Backup configuration before Uninstall 
            OmniaDataLakeAdapter_BackupBeforeUninstall();

            //Unregister old Windows Services
            OmniaDataLakeAdapter_UnregisterWinServices();

            //Delete working directories
            OmniaDataLakeAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia DataLakeAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");

            }

        #endregion

        #region Microservice - ARH Adapter

        /// <summary>
        /// Unregisters the ArhAdapter service, then extracts Microservices\Adapters\ArhAdapter.zip.
        /// The result starts true and turns false when an extraction fails or any exception is
        /// thrown. An absent zip is skipped and leaves the result true.
        /// </summary>
        public bool OmniaARHAdapter_CheckUnzip(bool bShowMessageAndThrowException)
            {
            bool rc = true;

            //Fermo il servizio (Non potendo sovrascrivere i file in uso)
            OmniaARHAdapter_UnregisterWinServices();

            try
                {
                string strTargetDir = this.OSP.TargetDir + @"\Microservices";
                string strTargetDirA = strTargetDir + @"\Adapters";
                string strDataLakeAdapterZipFile = strTargetDirA + @"\ArhAdapter.zip";

                //Imposto la lista dei file da estrarre
                List<string> zipsPath = new List<string>();
                zipsPath.Add(strDataLakeAdapterZipFile);  //ZIP file - ArhAdapter

                // Each archive is extracted into the folder that holds it, Path.GetDirectoryName
                // of the zip path. ArhAdapter.zip in Adapters therefore unpacks into Adapters.
                foreach (string zipPath in zipsPath)
                    {
                    //UnZIP
                    if (File.Exists(zipPath) == true)
                        {
                        //Scompatto la versione ZIPpata
                        if (!UnZipFiles(zipPath, Path.GetDirectoryName(zipPath), null, false))
                        {
                            rc = false;
                        }
                        }
                    }
                }
            catch (Exception e)
                {
                // The exception message is logged, and the failure joins the same false result as
                // a failed extraction. The throw below can still turn it into an install error.
                rc = false;
                string strInfo = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", e.Message);
                Log(strInfo);
                }

            if (bShowMessageAndThrowException == true && rc == false)
                {
                string strInfo = string.Format("Unzip microservices failed!",
                    this.OSP.AppServerName, this.OSP.AppServerIP);
                MessageBox.Show(strInfo, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                // When the caller asks for it, a failure is shown in a dialog that blocks until
                // confirmed, then thrown as InstallException to the installation framework.
                // Otherwise the false result is only returned.
                throw new InstallException(strInfo);
                }

            return rc;
            }

        /// <summary>
        /// Records the backup directory and the start timestamp in OSP and the registry, then
        /// copies Microservices\Adapters\ArhAdapter to the same relative path under that directory.
        /// The returned path is where the caller moves the setup logs.
        /// </summary>
        public string OmniaARHAdapter_BackupResources(InstallationType iInstallationType)
            {
            string strBackupDir = GetBackupDir(iInstallationType);

            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strTargetDir = this.OSP.TargetDir + @"Microservices";
            string strBackup = strBackupDir + @"\Microservices";

            //ArhAdapter
            string strArhAdapterTargetDir = strTargetDir + @"\Adapters\ArhAdapter";
            string strArhAdapterBackupDir = strBackup + @"\Adapters\ArhAdapter";
            this.CopyDirectory(strArhAdapterTargetDir, strArhAdapterBackupDir);

            return strBackupDir;
            }

        /// <summary>
        /// Same flow as the DataLakeAdapter backup. The copy goes through
        /// OmniaARHAdapter_BackupResources, and the logs come from the ARH custom-actions folder
        /// under Installer.
        /// </summary>
        public void OmniaARHAdapter_BackupBeforeUninstall()
            {
            // The flag is passed by value and stays false, so the log move below runs for every
            // update or reinstall.
            bool bNewInstall = false;

            //Verifico il tipo di installazione
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
                {
                //Backup configurazione pre Uninstall
                string strBackupDir = OmniaARHAdapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                if (bNewInstall == false)
                    {
                    //Copio i file di Log all'interno della cartella di Backup
                    string strTargetLogDir = this.OSP.TargetDir + @"Installer\OmniaSetupARHAdapterCustomActions";
                    string strLogFilter = "*_" + MS_ARHA_ADAPTER_SETUP_PRODUCT_LOG;
                    MoveFileTypeFromDirectory(strTargetLogDir, strBackupDir, strLogFilter, true);
                    }
                }
            else
                {
                Log("New installation - no backup to be performed");
                }

            }

        /// <summary>
        /// On anything but a new installation, stamps OSP with the operation's start time and
        /// writes it to the registry; a new installation only logs. Here the caller's flag feeds
        /// GetInstallationType, while the backup methods always pass false.
        /// </summary>
        public void OmniaARHAdapter_SetUpdateInfo(bool bNewInstall)
            {
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
                {
                //Imposto esito installazione
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                //Per Windows
                OSP.SetLastProductUpdateInRegistry();
                }
            else
                {
                Log("New installation - no update time will be inserted in the registry");
                }

            }

        #region PreCopy

        /// <summary>
        /// Called by the unzip check before archives are extracted over the installed files, and
        /// again in the uninstall sequence.
        /// </summary>
        private void OmniaARHAdapter_UnregisterWinServices()
            {
            Log(string.Format("ARH Adapter Microservices uninstall"));
            string strInstallerPath = this.OSP.TargetDir + "Installer";

            //Unregistro il servizio (MC)
            UnregisterService("ArhAdapter", strInstallerPath);
            }

        #endregion

        #region PostCopy

        /// <summary>
        /// Registers ArhAdapter only when ArhAdapter.exe exists, under the same service name that
        /// OmniaARHAdapter_UnregisterWinServices removes.
        /// </summary>
        private void OmniaARHAdapter_RegisterWinServices()
            {
            Log(string.Format("Omnia ARH Adapter Services Install"));

            string strInstallerPath = this.OSP.TargetDir + "Installer";

            string strTargetDir = this.OSP.TargetDir;
            string strDirC = strTargetDir + @"Microservices";
            string strDirA = strDirC + @"\Adapters";

            //ArhAdapter
            string strArhAdapterDir = strDirA + @"\ArhAdapter";
            string strArhAdapterBinFile = strArhAdapterDir + @"\ArhAdapter.exe";
            if (File.Exists(strArhAdapterBinFile))
                {
                RegisterService("ArhAdapter", "Omnia Microservice - ArhAdapter", "Omnia Microservice ArhAdapter Service", strArhAdapterBinFile);
                RegisterService_SetRecoveryOptionsDefault("ArhAdapter");
                }
            }

        /// <summary>
        /// Same merge logic as the DataLakeAdapter version. Both folders must exist, same-named
        /// files matching strFilter are paired, and backup data is copied into the target files.
        /// Errors are logged and swallowed.
        /// </summary>
        public void UpdateFileConfigJsonARH(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
            {
            if (Directory.Exists(strIniBackupDirectory) == true)  //Esiste la Backup folder
                {
                if (Directory.Exists(strIniTargetDirectory) == true)  //Esiste la Target folder
                    {
                    try
                        {
                        //Creazione del Parser
                        FileConfigJsonDataParser ifp = new FileConfigJsonDataParser();

                        //Comparo il contenuto delle cartelle alla ricerca di file che hanno lo stesso nome per modificare le chiavi/valori sul file nella TargetFolder
                        FileConfigJsonDataCompareResults fc = ifp.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(fc.GetStringInfo());
                        // Subscribed before the copy so the copy's notifications reach the
                        // installer log.
                        fc.NotifyLogEvent += HandleNotify_JsonLogEvent;

                        if (fc != null)
                            {
                            //Aggiorna la Target folder
                            fc.CopyBackupDirDataToTargetDirData();
                            }
                        }
                    catch (Exception e)
                        {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", e.Message));
                        }
                    }
                else
                    {
                    string strInfo = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfo);
                    }
                }
            else
                {
                string strInfo = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfo);
                }
            }

        /// <summary>
        /// Reads the backup path stored during the previous uninstall. A false result from the
        /// registry read means a new installation, and a whitespace-only path counts as undefined;
        /// both skip the merge.
        /// </summary>
        public void OmniaARHAdapter_UpdateActions()
            {
            Log("Update actions");

            bool rc = OSP.GetBackupDirFromRegistry();
            if (rc == true)
                {
                if (OSP.BackupDir.Trim() != string.Empty)
                    {
                    //Fill Backup ini- config files ArhAdapter
                    string strBackupMsPath = OSP.BackupDir + @"\Microservices\Adapters";
                    string strTargetMsPath = OSP.TargetDir + @"Microservices\Adapters";
                    string strTargetMsArhAdapterPath = strTargetMsPath + "\\ArhAdapter";
                    string strBackupMsArhAdapterPath = strBackupMsPath + "\\ArhAdapter";
                    // Example: BackupDir D:\Bak and TargetDir C:\App\ merge
                    // D:\Bak\Microservices\Adapters\ArhAdapter into
                    // C:\App\Microservices\Adapters\ArhAdapter.
                    UpdateFileConfigJsonARH(strTargetMsArhAdapterPath, strBackupMsArhAdapterPath, @"*settings.json");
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

        /// <summary>
        /// Walks the *settings.json files the same way as the DataLakeAdapter version. ARH files
        /// get only Redis, message broker type and IP, and Omnia Server REST interface values; no
        /// database placeholders are replaced.
        /// </summary>
        private void OmniaARHAdapter_SetFileJsonConfig(string strTargetDir)
            {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir) == true)
                {
                var files = Directory.GetFiles(strTargetDir, @"*settings.json", SearchOption.AllDirectories);
                foreach (string path in files)
                    {
                    //Sostituzione chiavi/valori all'interno dei file .JSON
                    try
                        {
                        Log(string.Format("Set {0} file", path));

                        #region Address IP Swap

                        //Redis
                        ReplaceInFile(path, this.DEFAULT_REDIS_IP, this.OSP.RedisIP);

                        //Broker server type
                        ReplaceInFile(path, this.DEFAULT_BRK_SERVER_TYPE, this.OSP.BrokerServerType);
                        //Broker server IP
                        ReplaceInFile(path, this.DEFAULT_BRK_SERVER_IP, this.OSP.BrokerServerIP);

                        //Omnia Server Rest Interface IP
                        ReplaceInFile(path, this.DEFAULT_OMNIASERVER_RESTIF_IP, this.OSP.OmniaServerRestInterfaceIP);

                        #endregion

                        Log(string.Format("End of the {0} file setting", path));
                        }
                    catch (Exception e)
                        {
                        string strInfo = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", path, e.ToString());
                        Log(strInfo);
                        }
                    }
                }
            else
                {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
                }
            }

        /// <summary>
        /// Limits the placeholder replacement to the Microservices\Adapters\ArhAdapter folder.
        /// </summary>
        private void OmniaARHAdapter_SetFileConfig()
            {
            //Imposto dei valori di setting sui file .json in tutta la cartella Microservices
            string strTargetDir = this.OSP.TargetDir + @"Microservices";

            //..\Microservices\Adapters\ArhAdapter\
            string strTargetDirA = strTargetDir + @"\Adapters";
            string strMsPtvAdapterDir = strTargetDirA + @"\ArhAdapter";
            OmniaARHAdapter_SetFileJsonConfig(strMsPtvAdapterDir);
            }

        /// <summary>
        /// Placeholders are filled first and the service is registered. The backup merge comes last
        /// and operates on the already filled settings files.
        /// </summary>
        public void OmniaARHAdapter_CommitActions()
            {
            //Imposto dei valori di setting sui file .config 
            OmniaARHAdapter_SetFileConfig();

            //Register Windows Services
            OmniaARHAdapter_RegisterWinServices();

            //Applico azioni legate alla versione precedentemente installata 
            OmniaARHAdapter_UpdateActions();

            }

        #endregion

        #region Uninstall

        /// <summary>
        /// Deletes the ArhAdapter folder under Microservices\Adapters. In the uninstall sequence it
        /// runs after the backup and the unregistration.
        /// </summary>
        public void OmniaARHAdapter_DeleteWorkingDirectories()
            {
            string strTargetDir = this.OSP.TargetDir + @"\Microservices";

            //Cancellazione cartella .\Microservices\Adapters\ArhAdapter
            string strDirA = strTargetDir + @"\Adapters";
            string strDirPTV = strDirA + @"\ArhAdapter";
            this.DeletePathRecursively(strDirPTV, true);
            }

        /// <summary>
        /// Backup runs before unregistration and deletion, so the settings still exist when they
        /// are copied for the next install's merge.
        /// </summary>
        public void OmniaARHAdapter_UninstallActions()
            {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia ARHAdapter Uninstall actions START");

            //Backup configuration before Uninstall 
            OmniaARHAdapter_BackupBeforeUninstall();

            //Unregister old Windows Services
            OmniaARHAdapter_UnregisterWinServices();

            //Delete working directories
            OmniaARHAdapter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia ARHAdapter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");

            }

        #endregion

        #endregion

        #region Microservice - Signal Feedback Exporter

        /// <summary>
        /// Same contract as the ARH check, for Microservices\Core\SignalFeedbackExporter.zip. It
        /// unregisters the service, extracts the archive beside itself, and returns false on a
        /// failed extraction or an exception; an absent zip leaves true. On request it shows a
        /// dialog and throws InstallException.
        /// </summary>
        public bool OmniaSignalFeedbackExporter_CheckUnzip(bool bShowMessageAndThrowException)
            {
            bool rc = true;

            //Fermo il servizio (Non potendo sovrascrivere i file in uso)
            OmniaSignalFeedbackExporter_UnregisterWinServices();

            try
                {
                string strMsDir = this.OSP.TargetDir + @"\Microservices";
                string strTargetDirC = this.OSP.TargetDir + @"\Microservices";
                string strTargetDirA = strTargetDirC + @"\Core";
                string strSignalFeedbackExporterZipFile = strTargetDirA + @"\SignalFeedbackExporter.zip";

                //Imposto la lista dei file da estrarre
                List<string> zipsPath = new List<string>();
                zipsPath.Add(strSignalFeedbackExporterZipFile);  //ZIP file - SignalFeedbackExporter

                foreach (string zipPath in zipsPath)
                    {
                    //UnZIP
                    if (File.Exists(zipPath) == true)
                        {
                        //Scompatto la versione ZIPpata
                        if (!UnZipFiles(zipPath, Path.GetDirectoryName(zipPath), null, false))
                        {
                            rc = false;
                        }
                        }
                    }
                }
            catch (Exception e)
                {
                rc = false;
                string strInfo = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", e.Message);
                Log(strInfo);
                }

            if (bShowMessageAndThrowException == true && rc == false)
                {
                string strInfo = string.Format("Unzip microservices failed!",
                    this.OSP.AppServerName, this.OSP.AppServerIP);
                MessageBox.Show(strInfo, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strInfo);
                }

            return rc;
            }

        /// <summary>
        /// Progress helper that passes a size of -1 to the size-and-step routine and hands back
        /// only the step through iStep.
        /// </summary>
        public void OmniaSignalFeedbackExporter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
            {
            //Stimo uno step di avanzamento
            long lDim = -1;
            OmniaSignalFeedbackExporter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
            }

        /// <summary>
        /// Resets the step to 0, then measures the whole Microservices folder under the given root,
        /// not just SignalFeedbackExporter. The root is concatenated directly, so C:\App\ gives
        /// C:\App\Microservices.
        /// </summary>
        public void OmniaSignalFeedbackExporter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
            {
            iStep = 0;
            string strSource_1 = strOmniaNetDirRoot + @"Microservices";

            //Calcolo spazio occupato dalle risorse da copiare per estimarne lo step di avanzamento della progress bar
            GetDimAndStep(strSource_1, ref lDim, ref iStep);
            }

        /// <summary>
        /// Records the backup directory and timestamp in OSP and the registry, then copies
        /// Microservices\Core\SignalFeedbackExporter to the same relative path under that
        /// directory. Example: D:\Bak receives D:\Bak\Microservices\Core\SignalFeedbackExporter.
        /// </summary>
        public string OmniaSignalFeedbackExporter_BackupResources(InstallationType iInstallationType)
            {
            string strBackupDir = GetBackupDir(iInstallationType);

            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strTargetDirC = this.OSP.TargetDir + @"Microservices\Core";
            string strBackupC = strBackupDir + @"\Microservices\Core";

            //SignalFeedbackExporter
            string strSignalFeedbackExporterTargetDir = strTargetDirC + @"\SignalFeedbackExporter";
            string strSignalFeedbackExporterBackupDir = strBackupC + @"\SignalFeedbackExporter";
            this.CopyDirectory(strSignalFeedbackExporterTargetDir, strSignalFeedbackExporterBackupDir);

            return strBackupDir;
            }

        /// <summary>
        /// Backs up SignalFeedbackExporter on updates or reinstalls and moves its setup logs into
        /// the backup directory; a new installation only logs.
        /// </summary>
        public void OmniaSignalFeedbackExporter_BackupBeforeUninstall()
            {
            bool bNewInstall = false;

            //Verifico il tipo di installazione
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
                {
                //Backup configurazione pre Uninstall
                string strBackupDir = OmniaSignalFeedbackExporter_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                // The flag was handed to GetInstallationType by value and stays false, so this
                // move runs whenever a backup was made.
                if (bNewInstall == false)
                    {
                    //Copio i file di Log all'interno della cartella di Backup
                    string strTargetLogDir = this.OSP.TargetDir + @"Installer\OmniaSetupSignalFeedbackExporterCustomActions";
                    string strLogFilter = "*_" + MS_SIGNAL_FEEDEXP_SETUP_PRODUCT_LOG;
                    MoveFileTypeFromDirectory(strTargetLogDir, strBackupDir, strLogFilter, true);
                    }
                }
            else
                {
                Log("New installation - no backup to be performed");
                }

            }

        /// <summary>
        /// Writes the operation start time to the registry only when the installation type derived
        /// from the caller's flag is not a new installation.
        /// </summary>
        public void OmniaSignalFeedbackExporter_SetUpdateInfo(bool bNewInstall)
            {
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
                {
                //Imposto esito installazione
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                //Per Windows
                OSP.SetLastProductUpdateInRegistry();
                }
            else
                {
                Log("New installation - no update time will be inserted in the registry");
                }

            }

        #region PreCopy

        /// <summary>
        /// Called by the unzip check before extraction and by the uninstall sequence, with the same
        /// service name used to register it.
        /// </summary>
        private void OmniaSignalFeedbackExporter_UnregisterWinServices()
            {
            Log(string.Format("SignalFeedbackExporter Services uninstall"));
            string strInstallerPath = this.OSP.TargetDir + "Installer";

            //Unregistro il servizio (MC)
            UnregisterService("SignalFeedbackExporter", strInstallerPath);
            }

        #endregion

        #region PostCopy

        /// <summary>
        /// Registers SignalFeedbackExporter only when its executable exists under
        /// Microservices\Core\SignalFeedbackExporter, then applies recovery options under the same
        /// name.
        /// </summary>
        private void OmniaSignalFeedbackExporter_RegisterWinServices()
            {
            Log(string.Format("SignalFeedbackExporter Services Install"));

            string strInstallerPath = this.OSP.TargetDir + "Installer";

            string strTargetDir = this.OSP.TargetDir;

            string strDirM = strTargetDir + @"Microservices";
            string strDirC = strDirM + @"\Core";

            //SignalFeedbackExporter
            string strSignalFeedbackExporterDir = strDirC + @"\SignalFeedbackExporter";
            string strSignalFeedbackExporterBinFile = strSignalFeedbackExporterDir + @"\SignalFeedbackExporter.exe";
            if (File.Exists(strSignalFeedbackExporterBinFile))
                {
                RegisterService("SignalFeedbackExporter", "Omnia Microservices - SignalFeedbackExporter", "Omnia Microservice Signal Feedback Exporter Service", strSignalFeedbackExporterBinFile);
                RegisterService_SetRecoveryOptionsDefault("SignalFeedbackExporter");
                }
            }

        /// <summary>
        /// Same merge logic as the other two versions. Both folders must exist, same-named files
        /// matching strFilter are paired, backup data is copied into the target, and exceptions are
        /// logged and swallowed.
        /// </summary>
        public void UpdateFileConfigJsonSFE(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
            {
            if (Directory.Exists(strIniBackupDirectory) == true)  //Esiste la Backup folder
                {
                if (Directory.Exists(strIniTargetDirectory) == true)  //Esiste la Target folder
                    {
                    try
                        {
                        //Creazione del Parser
                        FileConfigJsonDataParser ifp = new FileConfigJsonDataParser();

                        //Comparo il contenuto delle cartelle alla ricerca di file che hanno lo stesso nome per modificare le chiavi/valori sul file nella TargetFolder
                        FileConfigJsonDataCompareResults fc = ifp.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
                        Log(fc.GetStringInfo());
                        fc.NotifyLogEvent += HandleNotify_JsonLogEvent;

                        if (fc != null)
                            {
                            //Aggiorna la Target folder
                            fc.CopyBackupDirDataToTargetDirData();
                            }
                        }
                    catch (Exception e)
                        {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", e.Message));
                        }
                    }
                else
                    {
                    string strInfo = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(strInfo);
                    }
                }
            else
                {
                string strInfo = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(strInfo);
                }
            }

        /// <summary>
        /// Paths here sit under Microservices\Core, not Adapters, to match where the
        /// SignalFeedbackExporter backup step copied the folder.
        /// </summary>
        public void OmniaSignalFeedbackExporter_UpdateActions()
            {
            Log("Update actions");

            bool rc = OSP.GetBackupDirFromRegistry();
            if (rc == true)
                {
                if (OSP.BackupDir.Trim() != string.Empty)
                    {
                    //Fill Backup ini- config files SignalFeedbackExporter
                    string strBackupMsPath = OSP.BackupDir + @"\Microservices\Core";
                    string strTargetMsPath = OSP.TargetDir + @"Microservices\Core";
                    string strTargetMsSignalFeedbackExporterPath = strTargetMsPath + "\\SignalFeedbackExporter";
                    string strBackupMsSignalFeedbackExporterPath = strBackupMsPath + "\\SignalFeedbackExporter";
                    // Example: BackupDir D:\Bak and TargetDir C:\App\ merge
                    // D:\Bak\Microservices\Core\SignalFeedbackExporter into
                    // C:\App\Microservices\Core\SignalFeedbackExporter.
                    UpdateFileConfigJsonSFE(strTargetMsSignalFeedbackExporterPath, strBackupMsSignalFeedbackExporterPath, @"*settings.json");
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

        /// <summary>
        /// The broadest replacement of the three. It replaces the database placeholders as for
        /// DataLakeAdapter, plus Redis, broker and REST interface values as for ArhAdapter.
        /// Per-file errors are logged and the loop continues.
        /// </summary>
        private void OmniaSignalFeedbackExporter_SetFileJsonConfig(string strTargetDir)
            {
            if (strTargetDir != string.Empty && Directory.Exists(strTargetDir) == true)
                {
                var files = Directory.GetFiles(strTargetDir, @"*settings.json", SearchOption.AllDirectories);
                foreach (string path in files)
                    {
                    //Sostituzione chiavi/valori all'interno dei file .JSON
                    try
                        {
                        Log(string.Format("Set {0} file", path));

                        //DataBase Server Name and IP
                        ReplaceInFile(path, this.DEFAULT_DB_SERVER_NAME, this.OSP.DBServerName);
                        if (string.IsNullOrEmpty(this.OSP.SqlServerInstanceName))
                            {
                            // Without a named instance, the IP, escaped backslash and instance
                            // placeholder becomes the bare IP. With an instance, both parts are
                            // replaced separately.
                            ReplaceInFile(path, this.DEFAULT_DB_SERVER_IP + @"\\" + this.DEFAULT_DB_INSTANCE, this.OSP.DBServerIP);
                            }
                        else
                            {
                            ReplaceInFile(path, this.DEFAULT_DB_SERVER_IP, this.OSP.DBServerIP);
                            ReplaceInFile(path, this.DEFAULT_DB_INSTANCE, this.OSP.SqlServerInstanceName);
                            }

                        //Omnia DataBase name
                        ReplaceInFile(path, this.DEFAULT_OMN_SERVER_NAME, this.OSP.OmniaDBName);

                        //Mistic DataBase name
                        ReplaceInFile(path, this.DEFAULT_MST_SERVER_NAME, this.OSP.MisticDBName);

                        //PostGre DataBase
                        ReplaceInFile(path, this.DEFAULT_NEO_SERVER_IP, this.OSP.PostGreSQLServerIP);
                        ReplaceInFile(path, this.DEFAULT_NEO_SERVER_PORT, this.OSP.PostGreSQLServerPort);
                        ReplaceInFile(path, this.DEFAULT_NEO_SERVER_NAME, this.OSP.PostGreSQLDBName);

                        //Redis
                        ReplaceInFile(path, this.DEFAULT_REDIS_IP, this.OSP.RedisIP);

                        //Broker server type
                        ReplaceInFile(path, this.DEFAULT_BRK_SERVER_TYPE, this.OSP.BrokerServerType);
                        //Broker server IP
                        ReplaceInFile(path, this.DEFAULT_BRK_SERVER_IP, this.OSP.BrokerServerIP);

                        //Omnia Server Rest Interface IP
                        ReplaceInFile(path, this.DEFAULT_OMNIASERVER_RESTIF_IP, this.OSP.OmniaServerRestInterfaceIP);

                        Log(string.Format("End of the {0} file setting", path));
                        }
                    catch (Exception e)
                        {
                        string strInfo = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", path, e.ToString());
                        Log(strInfo);
                        }
                    }
                }
            else
                {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
                }
            }

        /// <summary>
        /// Limits the placeholder replacement to Microservices\Core\SignalFeedbackExporter.
        /// </summary>
        private void OmniaSignalFeedbackExporter_SetFileConfig()
            {
            string strTargetDirM = this.OSP.TargetDir + @"Microservices";

            //SignalFeedbackExporter
            string strMsPtvAdapterDir = strTargetDirM + @"\Core\SignalFeedbackExporter";

            //..\Microservices\Core\SignalFeedbackExporter\
            OmniaSignalFeedbackExporter_SetFileJsonConfig(strMsPtvAdapterDir);
            }

        /// <summary>
        /// Same order as the other commits: fill placeholders, register the service, then merge
        /// from the backup last.
        /// </summary>
        public void OmniaSignalFeedbackExporter_CommitActions()
            {
            //Imposto dei valori di setting sui file .config 
            OmniaSignalFeedbackExporter_SetFileConfig();

            //Register and start the Windows Services (ALL)
            OmniaSignalFeedbackExporter_RegisterWinServices();

            //Applico azioni legate alla versione precedentemente installata 
            OmniaSignalFeedbackExporter_UpdateActions();

            }

        #endregion

        #region Uninstall

        /// <summary>
        /// Deletes only the SignalFeedbackExporter folder under Microservices\Core. In the
        /// uninstall sequence it runs after the backup and the unregistration.
        /// </summary>
        public void OmniaSignalFeedbackExporter_DeleteWorkingDirectories()
            {
            string strTargetDirM = this.OSP.TargetDir + @"\Microservices";

            //SignalFeedbackExporter
            string strMsPtvAdapterDir = this.OSP.TargetDir + @"\Microservices\Core\SignalFeedbackExporter";

            //Cancellazione cartella .\Microservices\Core\SignalFeedbackExporter
            this.DeletePathRecursively(strMsPtvAdapterDir, true);
            }

        /// <summary>
        /// Backup first while the folder exists, then unregistration, then deletion.
        /// </summary>
        public void OmniaSignalFeedbackExporter_UninstallActions()
            {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia SignalFeedbackExporter Uninstall actions START");

            //Backup configuration before Uninstall 
            OmniaSignalFeedbackExporter_BackupBeforeUninstall();

            //Unregister old Windows Services
            OmniaSignalFeedbackExporter_UnregisterWinServices();

            //Delete working directories
            OmniaSignalFeedbackExporter_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia SignalFeedbackExporter Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");

            }

        #endregion

        #endregion

        #region Microservice - PTV Adapter

        /// <summary>
        /// Unregisters the PtvAdapter service, then tries two archives: PtvAdapter.zip under
        /// Microservices\Adapters and MeasurementExtension.zip under Microservices\Core. Each is
        /// extracted beside itself, and an absent archive is skipped.
        /// </summary>
        public bool OmniaPTVAdapter_CheckUnzip(bool bShowMessageAndThrowException)
            {
            bool rc = true;

            //Fermo il servizio (Non potendo sovrascrivere i file in uso)
            OmniaPTVAdapter_UnregisterWinServices();

            try
                {
                string strMsDir = this.OSP.TargetDir + @"\Microservices";
                string strTargetDirC = this.OSP.TargetDir + @"\Microservices";
                string strTargetDirA = strTargetDirC + @"\Adapters";
                string strPtvAdapterZipFile = strTargetDirA + @"\PtvAdapter.zip";

                //Imposto la lista dei file da estrarre
                List<string> zipsPath = new List<string>();
                zipsPath.Add(strPtvAdapterZipFile);  //ZIP file - PtvAdapter

                // MeasurementExtension sits under Core, not Adapters, so its archive path is built
                // again from the Microservices folder.
                string strTargetDirA1 = strTargetDirC + @"\Core";
                string strPtvMeasurementZipFile = strTargetDirA1 + @"\MeasurementExtension.zip";
                zipsPath.Add(strPtvMeasurementZipFile);  //ZIP file - MeasurementExtension

                foreach (string zipPath in zipsPath)
                    {
                    //UnZIP
                    if (File.Exists(zipPath) == true)
                        {
                        //Scompatto la versione ZIPpata
                        if (!UnZipFiles(zipPath, Path.GetDirectoryName(zipPath), null, false))
                        {
                            // The loop does not stop at a failed extraction, so the second archive
                            // is still tried; either failure makes the result false.
                            rc = false;
                        }
                        }
                    }
                }
            catch (Exception e)
                {
                rc = false;
                string strInfo = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", e.Message);
                Log(strInfo);
                }

            // As in the other checks, the caller chooses between a returned false and a dialog
            // followed by InstallException.
            if (bShowMessageAndThrowException == true && rc == false)
                {
                string strInfo = string.Format("Unzip microservices failed!",
                    this.OSP.AppServerName, this.OSP.AppServerIP);
                MessageBox.Show(strInfo, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strInfo);
                }

            return rc;

            }

        /// <summary>
        /// Progress helper that passes a size of -1 to the size-and-step routine and hands back
        /// only the step.
        /// </summary>
        public void OmniaPTVAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
            {
            //Stimo uno step di avanzamento
            long lDim = -1;
            OmniaPTVAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
            }

        /// <summary>
        /// Resets the step to 0 and measures the whole Microservices folder under the root, which
        /// must end with a separator for the concatenation to form a valid path.
        /// </summary>
        public void OmniaPTVAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
            {
            iStep = 0;
            string strSource_1 = strOmniaNetDirRoot + @"Microservices";

            //Calcolo spazio occupato dalle risorse da copiare per estimarne lo step di avanzamento della progress bar
            GetDimAndStep(strSource_1, ref lDim, ref iStep);
            }

        /// <summary>
        /// Records the backup directory and timestamp in OSP and the registry, then copies two
        /// folders with their relative layout kept. These are Microservices\Adapters\PtvAdapter and
        /// Microservices\Core\MeasurementExtension, the same pair the PTV unzip check installs.
        /// </summary>
        public string OmniaPTVAdapter_BackupResources(InstallationType iInstallationType)
            {
            string strBackupDir = GetBackupDir(iInstallationType);

            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

            string strTargetDir = this.OSP.TargetDir + @"Microservices\Adapters";
            string strBackup = strBackupDir + @"\Microservices\Adapters";

            //PtvAdapter
            string strPtvAdapterTargetDir = strTargetDir + @"\PtvAdapter";
            string strPtvAdapterBackupDir = strBackup + @"\PtvAdapter";
            this.CopyDirectory(strPtvAdapterTargetDir, strPtvAdapterBackupDir);

            //Measurement DLL
            string strTargetDirC = this.OSP.TargetDir + @"Microservices\Core";
            string strBackupC = strBackupDir + @"\Microservices\Core";

            // Example: TargetDir C:\App\ and backup D:\Bak copy
            // C:\App\Microservices\Core\MeasurementExtension to
            // D:\Bak\Microservices\Core\MeasurementExtension.
            string strPtvMeasurementTargetDir = strTargetDirC + @"\MeasurementExtension";
            string strPtvMeasurementBackupDir = strBackupC + @"\MeasurementExtension";
            this.CopyDirectory(strPtvMeasurementTargetDir, strPtvMeasurementBackupDir);

            return strBackupDir;
            }

        /// <summary>
        /// Backs up PtvAdapter and MeasurementExtension on updates or reinstalls, then moves the
        /// PTV setup logs into the backup directory; a new installation only logs.
        /// </summary>
        public void OmniaPTVAdapter_BackupBeforeUninstall()
            {
            bool bNewInstall = false;

            //Verifico il tipo di installazione
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
                {
                //Backup configurazione pre Uninstall
                string strBackupDir = OmniaPTVAdapter_BackupResources(iInstallationType);

                Log("************* End Backup **************");

                // The flag stays false because GetInstallationType gets it by value, so the logs
                // move on every backup.
                if (bNewInstall == false)
                    {
                    //Copio i file di Log all'interno della cartella di Backup
                    string strTargetLogDir = this.OSP.TargetDir + @"Installer\OmniaSetupPTVAdapterCustomActions";
                    // Matches log files whose names end with an underscore followed by
                    // MS_PTV_ADAPTER_SETUP_PRODUCT_LOG, with any prefix before it.
                    string strLogFilter = "*_" + MS_PTV_ADAPTER_SETUP_PRODUCT_LOG;
                    MoveFileTypeFromDirectory(strTargetLogDir, strBackupDir, strLogFilter, true);
                    }

                }
            else
                {
                Log("New installation - no backup to be performed");
                }

            }

        #endregion

        }
                    }//fine namespace
