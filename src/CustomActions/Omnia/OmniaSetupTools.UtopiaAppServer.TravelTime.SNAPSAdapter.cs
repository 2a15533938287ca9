using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration.Install;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

using Elvovia.Setup.ClassLibraries.FileIniParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region Application Server Methods

        /// <summary>
        /// Set Utopia Environment
        /// Metodo per l'impostazione dell'ambiente Utopia sul sistema.
        /// </summary>
        public void SetUtopiaEnvironment()
        {
            Log("Set Utopia Environment");

            string strTargetDir = OSP.TargetDir;

            try
            {
                string strDbase = strTargetDir + @"Data\dbase";
                string strDbf = strTargetDir + @"Data\dbf";
                string strLfslib = strTargetDir + @"Data\lfslib";
                string strDaily = strTargetDir + @"Data\Daily";
                string strProfiles = strTargetDir + @"Data\Profiles";
                string strExport = strTargetDir + @"Data\Export";
                string strOutput = strTargetDir + @"Data\Output";
                string strSysAv = strTargetDir + @"Data\Sysav";
                string strUtilityDir = strTargetDir + @"Apps\Utility";

                // %DBASE% = Data\dbase
                Environment.SetEnvironmentVariable("DBASE", strDbase, EnvironmentVariableTarget.Machine);
                Log("%DBASE% = " + strDbase);
                // %DBF% = Data\dbf
                Environment.SetEnvironmentVariable("DBF", strDbf, EnvironmentVariableTarget.Machine);
                Log("%DBF% = " + strDbf);
                // %LFSLIB% = Data\lfslib
                Environment.SetEnvironmentVariable("LFSLIB", strLfslib, EnvironmentVariableTarget.Machine);
                Log("%LFSLIB% = " + strLfslib);
                // %STORICI% = Data\Daily
                Environment.SetEnvironmentVariable("STORICI", strDaily, EnvironmentVariableTarget.Machine);
                Log("%STORICI% = " + strDaily);
                // %PROFILI% = Data\Profiles
                Environment.SetEnvironmentVariable("PROFILI", strProfiles, EnvironmentVariableTarget.Machine);
                Log("%PROFILI% = " + strProfiles);
                // %EXPORT% = Data\Export
                Environment.SetEnvironmentVariable("EXPORT", strExport, EnvironmentVariableTarget.Machine);
                Log("%EXPORT% = " + strExport);
                // %OUT% = Data\Output
                Environment.SetEnvironmentVariable("OUT", strOutput, EnvironmentVariableTarget.Machine);
                Log("%OUT% = " + strOutput);
                // %SYSAV% = Data\Sysav
                Environment.SetEnvironmentVariable("SYSAV", strSysAv, EnvironmentVariableTarget.Machine);
                Log("%SYSAV% = " + strSysAv);
                // %UTI% = Apps\Utility
                Environment.SetEnvironmentVariable("UTI", strUtilityDir, EnvironmentVariableTarget.Machine);
                Log("%UTI% = " + strUtilityDir);
            }
            catch (Exception ex)
            {
                string msg = ex.ToString();
                Log(msg);
            }
        }

        /// <summary>
        /// Set DSN - Rule: Data Source Name
        /// Metodo per l'impostazione della Data Source Names su sistema SQL SERVER.
        /// </summary>
        public void SetDSN(bool bDbAlreadyPresent)
        {
            Log("Set Omnia Data Source Names - START");

            // ODBC User DSN Creation - Omnia
            CreateDSN("Omnia", "Omnia", DEFAULT_USER_NAME_APP_SERVER, "<DSN_PASSWORD>", bDbAlreadyPresent);

            Log("Set Omnia Data Source Names - END");
        }

        /// <summary>
        /// Set Utopia DSN -  Rule: Data Source Name
        /// Metodo per l'impostazione della Users Data Source Name su sistema Utopia.
        /// </summary>
        public void SetUtopiaDSN(bool bDbAlreadyPresent)
        {
            Log("Set Utopia Data Source Names - START");

            OdbcManager odbcManager = new OdbcManager();

            // ODBC Microsoft Access User DSN Creation - DBUtopia
            string strVirginDb = OSP.TargetDir + @"Data\Database\empty.mdb";
            string strDbUtopia = OSP.TargetDir + @"Data\Database\DbUtopia.mdb";

            // Copio il db virgine se non è già presente
            if (!File.Exists(strDbUtopia) && File.Exists(strVirginDb))
            {
                File.Copy(strVirginDb, strDbUtopia);
            }
            odbcManager.AccessDSN_Add("DBUtopia", strDbUtopia);

            // ODBC Microsoft Access User DSN Creation - UtopiaConstants
            string strDbUtopiaConstants = OSP.TargetDir + @"Data\Database\UtopiaConstants.mdb";
            odbcManager.AccessDSN_Add("UtopiaConstants", strDbUtopiaConstants);

            // ODBC Microsoft Access User DSN Creation - UtopiaOnLine
            string strDbUtopiaOnline = OSP.TargetDir + @"Data\Database\UtopiaOnLine.mdb";
            odbcManager.AccessDSN_Add("UtopiaOnLine", strDbUtopiaOnline);

            Log("Set Utopia Data Source Names - END");
        }

        /// <summary>
        /// Set Utopia Local User Appplication Server - Il servizio SetUtopiaLocalUser è responsabile della
        /// creazione degli account locali omniauser  attraverso l'uso del comando Net User e la creazione di
        /// share Appserver.
        /// </summary>
        public void UtopiaAppServerCommitActions()
        {
            // Imposto l'ambiente Utopia
            SetUtopiaEnvironment();

            // Imposto la Data Source di Utopia
            SetUtopiaDSN(true);

            // Imposto il file Ini Di Utopia
            UtopiaAppServerSetFileIni();

            // Creo le utenze locali di Appserver e aggiungo le access rule ai folder di utopia
            UtopiaAppServerCreateLocalAccountAndAddAccessRules();

            // Creo la share del folder target Apps e Data
            string strResourceSet = OSP.TargetDir + @"Apps";
            bool bResult = UtopiaAppServerShareFolder(strResourceSet, DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_NAME_APPS,
                                                                      DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_DESCR_APPS);
            if (bResult)
            {
                // Faccio il map dello share tramite Net Use
                UtopiaAppServerMapSharedDrive(DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_NAME_APPS, OSP.AppServerDriveMapApps);
            }

            strResourceSet = OSP.TargetDir + @"Data";
            bResult = UtopiaAppServerShareFolder(strResourceSet, DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_NAME_DATA,
                                                                 DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_DESCR_DATA);
            if (bResult)
            {
                // Faccio il map dello share tramite Net Use
                UtopiaAppServerMapSharedDrive(DEFAULT_TARGET_DRIVE_UTOPIA_SHARE_NAME_DATA, OSP.AppServerDriveMapData);
            }

            UtopiaAppServerUpdateActions();
        }


        /// <summary>
        /// Aggiorna il file Ini Di utopia in caso di Upgrade.
        /// </summary>
        public void UtopiaAppServerUpdateFileIni(string strIniTargetDirectory, string strIniBackupDirectory)
        {
            try
            {
                // Preparo il parser del file Ini
                FileIniDataParserBaseConfiguration basaConfig = new FileIniDataParserDefaultConfiguration();
                basaConfig.SkipInvalidLines = true;
                basaConfig.AllowDuplicateSections = true;
                basaConfig.AllowDuplicateKeys = true;
                FileIniDataParser iniParser = new FileIniDataParser(basaConfig);
                
                // Eseguo l'operazione di comparazione delle directory
                FileIniDataCompareResults iniDataCompareResults = iniParser.Compare(strIniTargetDirectory, strIniBackupDirectory);

                // Scrivo nel log le directory e i file che ho contolato
                Log(iniDataCompareResults.GetStringInfo());

                // Definisco l'handler per la notifica di log
                iniDataCompareResults.NotifyLogEvent += new NotifyIniLogEventHandler(HandleNotifyIniLogEvent);

                // Se ci sono delle differenze, gestisce se aggiornare il file di ini target
                if (iniDataCompareResults != null)
                {
                    // Copio il file di backup nella cartella target eliminando i precedenti
                    iniDataCompareResults.CopyBackupDirDataToTargetDirData();
                }
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: Comparing .ini files - Error Details: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Aggiorna il file Config Di utopia in caso di Upgrade.
        /// </summary>
        public void UtopiaAppServerUpdateFileConfig(string strConfigTargetDirectory, string strConfigBackupDirectory)
        {
            try
            {
                // Preparo il parser del file Config
                FileConfigParser.FileConfigDataParser iniParser = new FileConfigParser.FileConfigDataParser();

                // Eseguo l'operazione di comparazione delle directory
                FileConfigParser.FileConfigDataCompareResults iniDataCompareResults = iniParser.Compare(strConfigTargetDirectory, strConfigBackupDirectory);

                // Scrivo nel log le directory e i file che ho contolato
                Log(iniDataCompareResults.GetStringInfo());

                // Definisco l'handler per la notifica di log
                iniDataCompareResults.NotifyLogEvent += new FileConfigParser.NotifyConfigLogEventHandler(HandleNotifyConfigLogEvent);

                // Se ci sono delle differenze, gestisce se aggiornare il file di ini target
                if (iniDataCompareResults != null)
                {
                    // Copio il file di backup nella cartella target eliminando i precedenti
                    iniDataCompareResults.CopyBackupDirDataToTargetDirData();
                }
            }
            catch (Exception ex)
            {
                Log(string.Format("###ERROR: Comparing .config files - Error Details: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Aggiorna il folder target in caso di Upgrade.
        /// </summary>
        public void UtopiaAppServerUpdateActions()
        {
            Log("Update actions");

            bool bResult = OSP.GetBackupDirFromRegistry();

            if (bResult)
            {
                string strIniBackupDirectory = OSP.BackupDir + @"\Apps";
                string strIniTargetDirectory = OSP.TargetDir + @"Apps";

                Log(string.Format("Ini Backup Directory: {0}", strIniBackupDirectory));
                Log(string.Format("Ini Target Directory: {0}", strIniTargetDirectory));

                if (OSP.BackupDir.Trim() != String.Empty)
                {
                    if (Directory.Exists(strIniBackupDirectory))
                    {
                        if (Directory.Exists(strIniTargetDirectory))
                        {
                            // 1. Copio FlashManager.ini su FlashManagerDEFAULT.ini
                            string strFlashManagerFile = OSP.TargetDir + @"\Global\Ini\FlashManager.ini";
                            string strFlashManagerFileBkp = OSP.TargetDir + @"Global\Ini\FlashManagerDEFAULT.ini";
                            CopyFile(strFlashManagerFile, strFlashManagerFileBkp);

                            // Aggiorna file .ini
                            this.UtopiaAppServerUpdateFileIni(strIniTargetDirectory, strIniBackupDirectory);

                            // Aggiorna file .Config
                            this.UtopiaAppServerUpdateFileConfig(strIniTargetDirectory, strIniBackupDirectory);                            
                        }
                        else
                        {
                            Log(string.Format("###ERROR: Ini Target directory not found - Path: {0}", strIniTargetDirectory));    
                        }
                        
                    }
                    else
                    {
                        Log(string.Format("###ERROR: Ini Backup directory not found - Path: {0}", strIniBackupDirectory));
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
        /// Unregister Omnia Application Server Modules (solo i servizi di windows).
        /// </summary>
        private void UtopiaAppServerUnRegisterWinServices()
        {
        }


        /// <summary>
        /// Delete Omnia Application Server Modules (solo IIS e WCF).
        /// </summary>
        private void UtopiaAppServerUnregisterAppPoolAndWebApp()
        {
        }


        #region custom action di msi - uninstall

        /// <summary>
        /// Cancellazione della share del target folder
        /// </summary>
        public void DeleteShareTargetDrive(string strShareName)
        {
            Log("Delete Share Target Folder");

            if (OSP.TargetDir != String.Empty)
            {
                FileInfo fileInfo = new FileInfo(OSP.TargetDir);
                string strTarget = Path.GetPathRoot(fileInfo.FullName);

                FileFolderShareManager fileFolderShareManager = new FileFolderShareManager(this);
                fileFolderShareManager.DeleteSharedFolder(strTarget, "SAE");
            }
        }


        /// <summary>
        /// Unmap dello share
        /// </summary>
        public void UnMapSharedDrive(string strShareName, string strDriveMap)
        {
            Log("Unmap Network Drive");

            string strSharedFolderPath = string.Format(@"\\{0}\{1}", OSP.AppServerName, strShareName);
            UnMapNetworkDrive(strSharedFolderPath, strDriveMap);
        }

        #endregion

        /// <summary>
        /// Delete Omnia Application Working Directories
        /// </summary>
        public void UtopiaAppServerDeleteWorkingDirectories()
        {
        }


        /// <summary>
        /// Metodo per la cancellazione delle variabili ambiente utopia
        /// </summary>
        public void DelUtopiaEnvironment()
        {
            Log("Delete Utopia Environment");

            string strTargetDir = OSP.TargetDir;

            try
            {
                string strDbase = strTargetDir + @"Data\dbase";
                string strDbf = strTargetDir + @"Data\dbf";
                string strLfslib = strTargetDir + @"Data\lfslib";
                string strDaily = strTargetDir + @"Data\Daily";
                string strProfiles = strTargetDir + @"Data\Profiles";
                string strExport = strTargetDir + @"Data\Export";
                string strOutput = strTargetDir + @"Data\Output";
                string strSysAv = strTargetDir + @"Data\Sysav";
                string strUtilityDir = strTargetDir + @"Apps\Utility";

                // %DBASE% = Data\dbase
                Environment.SetEnvironmentVariable("DBASE", string.Empty, EnvironmentVariableTarget.Machine);
                Log("Delete environment %DBASE%");
                // %DBF% = Data\dbf
                Environment.SetEnvironmentVariable("DBF", string.Empty, EnvironmentVariableTarget.Machine);
                Log("Delete environment %DBF%");
                // %LFSLIB% = Data\lfslib
                Environment.SetEnvironmentVariable("LFSLIB", string.Empty, EnvironmentVariableTarget.Machine);
                Log("Delete environment %LFSLIB%");
                // %STORICI% = Data\Daily
                Environment.SetEnvironmentVariable("STORICI", string.Empty, EnvironmentVariableTarget.Machine);
                Log("Delete environment %STORICI%");
                // %PROFILI% = Data\Profiles
                Environment.SetEnvironmentVariable("PROFILI", string.Empty, EnvironmentVariableTarget.Machine);
                Log("Delete environment %PROFILI%");
                // %EXPORT% = Data\Export
                Environment.SetEnvironmentVariable("EXPORT", string.Empty, EnvironmentVariableTarget.Machine);
                Log("Delete environment %EXPORT%");
                // %OUT% = Data\Output
                Environment.SetEnvironmentVariable("OUT", string.Empty, EnvironmentVariableTarget.Machine);
                Log("Delete environment %OUT%");
                // %SYSAV% = Data\Sysav
                Environment.SetEnvironmentVariable("SYSAV", string.Empty, EnvironmentVariableTarget.Machine);
                Log("Delete environment %SYSAV%");
                // %UTI% = Apps\Utility
                Environment.SetEnvironmentVariable("UTI", string.Empty, EnvironmentVariableTarget.Machine);
                Log("Delete environment %UTI%");
            }
            catch (Exception ex)
            {
                string msg = ex.ToString();
                Log(msg);
            }
        }

        /// <summary>
        /// Metodo per l'uninstall di Utopia-Application Server
        /// </summary>
        public void UtopiaAppServerUninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("Omnia Platform Utopia Components Installer - Applications Uninstall actions START");

            #region Backup del folder Target

            // Eseguo il backup prima dell'uninstallazione
            UtopiaAppServerBackupBeforeUninstall();

            #endregion

            #region Elimino le variabili d'ambiente

            this.DelUtopiaEnvironment();

            #endregion

            #region Aggiornamento chiavi di registro

            // Elimino le chiavi di registro
            OSP.RemoveSubKeyInfoProductInRegistry();
            Log(OSP.Info);

            #endregion

            Log("Omnia Platform Utopia Components Installer - Applications Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }


        #region I/O Handler

        private void HandleNotifyIniLogEvent(object sender, NotifyIniLogEventArgs e)
        {
            this.Log(e.strLog);
        }

        private void HandleNotifyConfigLogEvent(object sender, FileConfigParser.NotifyConfigLogEventArgs e)
        {
            this.Log(e.strLog);
        }

        #endregion

        #endregion

        #region OmniaTravelTime Methods

        /// <summary>
        /// Check Unzip OmniaTravelTime.
        /// Metodo per l'esecuzione dell'unzip del buildpackage Microservice se presente.
        /// </summary>
        /// <param name="bShowMessageAndThrowException"></param>
        /// <returns></returns>
        public bool OmniaTravelTime_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bResult = true;

            // Facciamo la Unregistration dei microservizi in modo tale che non siano bloccati dopo
            OmniaTravelTime_UnregisterWinServices();

            try
            {
                // Nomi delle cartelle
                string tmpDir = this.OSP.TargetDir + @"\Microservices";
                string mainDir = OSP.TargetDir + @"\Microservices";
                string servDir = mainDir + @"\Core";

                string servTravelTime = servDir + @"\TravelTimeManager.zip";
                string servOdManager = servDir + @"\ODManager.zip";

                var batList = new List<string> { servTravelTime, servOdManager };

                foreach (var servSrc in batList)
                {
                    if (File.Exists(servSrc))
                    {
                        if (!UnZipFiles(servSrc, Path.GetDirectoryName(servSrc), null, false))
                        {
                            bResult = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bResult = false;

                string msg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(msg);
            }

            if (bShowMessageAndThrowException && (!bResult))
            {
                string msg = string.Format("Unzip microservices failed!",
                                          OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(msg);
            }
            return bResult;
        }

        /// <summary>
        /// Salvataggio delle risorse prima dell'aggiornamento di build package
        /// </summary>
        /// <param name="iInstallationType"></param>
        /// <returns></returns>
        public string OmniaTravelTime_BackupResources(InstallationType iInstallationType)
        {
            string strDestBackupDir = GetBackupDir(iInstallationType);

            // Aggiorno il nome del backup dir su registro
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strDestBackupDir;
            OSP.SetBackupDirInRegistry();

            Log(@"---------------------------------------------------------------------------------------");

            string strBaseSrcPath = String.Empty;
            string strBaseDestPath = String.Empty;
            
            // Backup servizi .NET
            strBaseSrcPath = OSP.TargetDir + @"Microservices\Core";
            strBaseDestPath = strDestBackupDir + @"\Microservices\Core";
            
            string strBaseSrc_TravelTimeManager = strBaseSrcPath + @"\TravelTimeManager";
            string strBaseSrc_ODManager = strBaseSrcPath + @"\ODManager";

            string strBaseDest_TravelTimeManager = strBaseDestPath + @"\TravelTimeManager";
            string strBaseDest_ODManager = strBaseDestPath + @"\ODManager";

            CopyDirectory(strBaseSrc_TravelTimeManager, strBaseDest_TravelTimeManager);
            CopyDirectory(strBaseSrc_ODManager, strBaseDest_ODManager);

            return strDestBackupDir;
        }
        
        /// <summary>
        /// Backup - gestisce le fasi che precedono un'uninstallazione.
        /// </summary>
        public void OmniaTravelTime_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Se presente una versione precedente effettuo il backup
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Se eseguo un BACKUP avvengono azioni di Cancellazione/Spostamento dei file di log del server
                // appena fatto il backup bisogna di nuovo impostare la directory di backup nel registro
                string strBackupPath = OmniaTravelTime_BackupResources(iInstallationType);

                Log(@"************* End Backup **************");

                // Sposto il file di log all'interno della cartella del backup
                if (!bNewInstall)
                {
                    string strSourceDir = OSP.TargetDir + @"Installer\OmniaSetupTravelTimeCustomActions";
                    string filter = string.Format("*_{0}", MS_TT_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strSourceDir, strBackupPath, filter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");    
            }
        }

        /// <summary>
        /// Imposta l'aggiornamento
        /// </summary>
        public void OmniaTravelTime_SetUpdateInfo(bool bNewInstall)
        {
            // Definisco il tipo d'installazione per distinguere i backup ed identificarli poi in caso di ripristino
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Imposto la data dell'ultimo aggiornamento
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        #region Gestione Servizi di windows

        /// <summary>
        /// Unregistra i servizi di windows
        /// </summary>
        private void OmniaTravelTime_UnregisterWinServices()
        {
            Log(string.Format("Electronic Signs Services uninstall"));

            var installerDir = OSP.TargetDir + "Installer";
            UnregisterService("TravelTimeManager", installerDir);
            UnregisterService("ODManager", installerDir);
        }

        /// <summary>
        /// Registra i servizi di windows
        /// </summary>
        private void OmniaTravelTime_RegisterWinServices()
        {
            Log(string.Format("Electronic Signs Services Install"));

            // Recupero il path dove incollare log di servizio come worker/service.stdout.log
            var installerDir = OSP.TargetDir + "Installer";
            
            // Servizi esterni
            var tmpDir = OSP.TargetDir;
            var mainDir = tmpDir + "Microservices";
            var coreDir = mainDir + "\\Core";

            // TravelTimeManager 
            var travelTimeManager = coreDir + "\\TravelTimeManager";
            var travelTimeManagerFile = travelTimeManager + "\\TravelTimeManager.exe";
            if (File.Exists(travelTimeManagerFile))
            {
                /// TravelTimeManager - register service - cmd: sc.exe create TravelTimeManager binPath= PATH_TTIMEMANAGER
                RegisterService("TravelTimeManager", "Omnia Travel Time - TravelTimeManager", "Omnia Microservice TravelTimeManager Service", travelTimeManagerFile);

                /// TravelTimeManager - impostazione recovery options - cmd: sc.exe failure TravelTimeManager actions= PATH_TTIMEMANAGER
                RegisterService_SetRecoveryOptionsDefault("TravelTimeManager");
            }

            // ODManager 
            var odManager = coreDir + "\\ODManager";
            var odManagerFile = odManager + "\\ODManager.exe";
            if (File.Exists(odManagerFile))
            {
                RegisterService("ODManager", "Omnia Travel Tome - ODManager", "Omnia Microservice ODManager Service", odManagerFile);

                /// ODManager - impostazione recovery options - cmd: sc.exe failure ODManager actions= PATH_ODMANAGER
                RegisterService_SetRecoveryOptionsDefault("ODManager");
            }
        }

        #endregion

        #region Aggiornamento e Setting File Json

        /// <summary>
        /// UpdateFileConfigJson
        /// </summary>
        public void UpdateFileConfigJsonTTime(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Controllo la presenza della cartella di backup passata dall'aggiornamento
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        // Preparo il parser del file
                        FileJsonParser.FileConfigJsonDataParser iniParser = new FileJsonParser.FileConfigJsonDataParser();

                        // Eseguo l'operazione di comparazione delle directory
                        FileJsonParser.FileConfigJsonDataCompareResults iniDataCompareResults = iniParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        // Scrivo nel log le directory e i file che ho contolato
                        Log(iniDataCompareResults.GetStringInfo());

                        // Definisco l'handler per la notifica di log
                        iniDataCompareResults.NotifyLogEvent += new FileJsonParser.NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        // Se ci sono delle differenze, gestisce se aggiornare il file di ini target
                        if (iniDataCompareResults != null)
                        {
                            // Copio il file di backup nella cartella target eliminando i precedenti
                            iniDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string msg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(msg);
                }
            }
            else
            {
                string msg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(msg);
            }
        }

        /// <summary>
        /// Aggiorna gli altri file .json al proprio interno
        /// </summary>
        public void OmniaTravelTime_UpdateActions()
        {
            Log("Update actions");

            bool bResult = OSP.GetBackupDirFromRegistry();

            if (bResult)
            {
                if (OSP.BackupDir.Trim() != String.Empty)
                {
                    // Backup
                    var bkpDir = OSP.BackupDir + @"\Microservices\Core";
                    var bkptravelTimeDir = bkpDir + @"\TravelTimeManager";
                    var bkpodManagerDir = bkpDir + @"\ODManager";

                    // Target dir
                    var tmpDir = OSP.TargetDir + @"Microservices\Core";
                    var traveltimeDir = tmpDir + @"\TravelTimeManager";
                    var odmanagerDir = tmpDir + @"\ODManager";
                    
                    UpdateFileConfigJsonTTime(traveltimeDir, bkptravelTimeDir, "*settings.json");
                    UpdateFileConfigJsonTTime(odmanagerDir, bkpodManagerDir, "*settings.json");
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
        /// Imposta il file Json
        /// </summary>
        /// <param name="strTargetDir"></param>
        private void OmniaTravelTime_SetFileJsonConfig(string strTargetDir)
        {
            if ((strTargetDir != String.Empty) && Directory.Exists(strTargetDir))
            {
                // recupero tutta la lista dei file
                string[] objConfigFileJson = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);

                foreach (string file in objConfigFileJson)
                {
                    try
                    {
                        Log(string.Format("Set {0} file", file));

                        ReplaceInFile(file, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

                        if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP + @"\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
                        else
                        {
                            ReplaceInFile(file, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
                            ReplaceInFile(file, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
                        }

                        // NUOVA DB Omnia
                        ReplaceInFile(file, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);

                        // NUOVA DB Mistic
                        ReplaceInFile(file, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

                        // NUOVA DB NEO - POSTGRES
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
                        ReplaceInFile(file, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

                        ReplaceInFile(file, DEFAULT_APP_SERVER_IP, OSP.AppServerIP);
                        ReplaceInFile(file, DEFAULT_WEB_SERVER_IP, OSP.WebServerIP);

                        if ((OSP.WebServerPort == null) || (OSP.WebServerPort == string.Empty))
                        {
                            Log(string.Format("#WARNING: {0} - Web port not configured", file));
                            if (!OSP.SetWebPort()) OSP.WebServerPort = "80";
                        }
                        ReplaceInFile(file, DEFAULT_WEB_SERVER_PORT, OSP.WebServerPort);

                        Log(string.Format("End of the {0} file setting", file));
                    }
                    catch (Exception ex)
                    {
                        string msg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", file, ex.ToString());
                        Log(msg);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }

        }
        
        /// <summary>
        /// Imposta i file di configurazione
        /// </summary>
        private void OmniaTravelTime_SetFileConfig()
        {
            string strTmpDir = OSP.TargetDir + "Microservices";
            string strCoreTime = strTmpDir + @"\Core";
            
            // 1. Core strCoreTime
            var traveltimeDir = strCoreTime + @"\TravelTimeManager";
            var odmanagerDir = strCoreTime + @"\ODManager";

            this.OmniaTravelTime_SetFileJsonConfig(traveltimeDir);
            this.OmniaTravelTime_SetFileJsonConfig(odmanagerDir);
        }
     
        #endregion

        /// <summary>
        /// Commit Actions
        /// </summary>
        public void OmniaTravelTime_CommitActions()
        {
            // Imposto anche i file config
            OmniaTravelTime_SetFileConfig();

            // Registro il servizio
            OmniaTravelTime_RegisterWinServices();

            // Aggiorno i file presenti nella cartella microservice->core->TravelTimeManager
            OmniaTravelTime_UpdateActions();
        }

        /// <summary>
        /// Elimina le cartelle
        /// </summary>
        public void OmniaTravelTime_DeleteWorkingDirectories()
        {
            string rootDirectory = OSP.TargetDir + @"\Microservices";
            string strDir = OSP.TargetDir + @"\Microservices";
            string strDirBackup = strDir + @"\Core\TravelTimeManager";
            string strDirBackup2 = strDir + @"\Core\ODManager";

            DeletePathRecursively(strDirBackup, true);
            DeletePathRecursively(strDirBackup2, true);
        }
        
        /// <summary>
        /// Metodo richiamato per l'uninstall
        /// </summary>
        public void OmniaTravelTime_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - Omnia TravelTime Uninstall actions START");
            
            // Backup before uninstall
            this.OmniaTravelTime_BackupBeforeUninstall();

            // Eseguo la unregistrazione dei microservizi
            this.OmniaTravelTime_UnregisterWinServices();

            // Elimino il target
            this.OmniaTravelTime_DeleteWorkingDirectories();

            Log("OMNIA Platform Installer - Omnia TravelTime Uninstall actions END");
            Log("---------------------------------------------------------------------------------------");
        }

        #endregion

        #region Omnia SNAPSAdapter Methods

        /// <summary>
        /// Check Unzip Omnia SNAPSAdapter.
        /// Metodo per l'esecuzione dell'unzip del buildpackage Microservice se presente.
        /// </summary>
        /// <param name="bShowMessageAndThrowException"></param>
        /// <returns></returns>
        public bool OmniaSNAPSAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bResult = true;

            // Facciamo la Unregistration dei microservizi in modo tale che non siano bloccati dopo
            OmniaSNAPSAdapter_UnregisterWinServices();

            try
            {
                // Nomi delle cartelle
                string tmpDir = this.OSP.TargetDir + @"\Microservices";
                string mainDir = OSP.TargetDir + @"\Microservices";
                string servDir = mainDir + @"\Adapters";

                string servSNAPSAdapter = servDir + @"\SNAPSAdapter.zip";

                var batList = new List<string> { servSNAPSAdapter };

                // UnZip
                foreach (var servSrc in batList)
                {
                    if (File.Exists(servSrc))
                    {
                        if (!UnZipFiles(servSrc, Path.GetDirectoryName(servSrc), null, false))
                        {
                            bResult = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bResult = false;

                string msg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(msg);
            }

            if (bShowMessageAndThrowException && (!bResult))
            {
                string msg = string.Format("Unzip microservices failed!",
                                          OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(msg);
            }
            return bResult;
        }

        /// <summary>
        /// Calcola i byte totali da copiare nel backup.
        /// </summary>
        /// <param name="strOmniaNetDirRoot"></param>
        /// <param name="iStep"></param>
        public void OmniaSNAPSAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
        {
            long lDim = -1;
            OmniaSNAPSAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
        }

        /// <summary>
        /// Calcola la dimensione totale e i byte totali da copiare nel backup.
        /// </summary>
        /// <param name="strOmniaNetDirRoot"></param>
        /// <param name="lDim"></param>
        /// <param name="iStep"></param>
        public void OmniaSNAPSAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
        {
            iStep = 0;

            string strOmniaMicroServicesDir = strOmniaNetDirRoot + @"Microservices";

            GetDimAndStep(strOmniaMicroServicesDir, ref lDim, ref iStep);
        }

        /// <summary>
        /// Salvataggio delle risorse prima dell'aggiornamento di build package
        /// </summary>
        /// <param name="iInstallationType"></param>
        /// <returns></returns>
        public string OmniaSNAPSAdapter_BackupResources(InstallationType iInstallationType)
        {
            string strDestBackupDir = GetBackupDir(iInstallationType);

            // Aggiorno il nome del backup dir su registro
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strDestBackupDir;
            OSP.SetBackupDirInRegistry();
            Log(@"---------------------------------------------------------------------------------------");

            // Microservices dir
            string strBaseSrcPath = OSP.TargetDir + @"Microservices";
            string strBaseDestPath = strDestBackupDir + @"\Microservices";

            // SNAPSAdapter = (Microservices dir)\Adapters\SNAPSAdapter
            string strSrcPath_Core = strBaseSrcPath + @"\Adapters\SNAPSAdapter";
            string strDestPath_Core = strBaseDestPath + @"\Adapters\SNAPSAdapter";
            CopyDirectory(strSrcPath_Core, strDestPath_Core);

            return strDestBackupDir;
        }

        /// <summary>
        /// Backup - gestisce le fasi che precedono un'uninstallazione.
        /// </summary>
        public void OmniaSNAPSAdapter_BackupBeforeUninstall()
        {
            bool bNewInstall = false;
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            // Se presente una versione precedente effettuo il backup
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Se eseguo un BACKUP avvengono azioni di Cancellazione/Spostamento dei file di log del server
                // appena fatto il backup bisogna di nuovo impostare la directory di backup nel registro
                string strBackupPath = OmniaSNAPSAdapter_BackupResources(iInstallationType);

                Log(@"************* End Backup **************");

                // Sposto il file di log all'interno della cartella del backup
                if (!bNewInstall)
                {
                    string strSourceDir = OSP.TargetDir + @"Installer\OmniaSetupSNAPSAdapterCustomActions";
                    string filter = string.Format("*_{0}", MS_SNAPS_ADAPTER_SETUP_PRODUCT_LOG);
                    MoveFileTypeFromDirectory(strSourceDir, strBackupPath, filter, true);
                }
            }
            else
            {
                Log("New installation - no backup to be performed");
            }
        }

        /// <summary>
        /// Imposta l'aggiornamento
        /// </summary>
        public void OmniaSNAPSAdapter_SetUpdateInfo(bool bNewInstall)
        {
            // Definisco il tipo d'installazione per distinguere i backup ed identificarli poi in caso di ripristino
            InstallationType iInstallationType = GetInstallationType(bNewInstall);

            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // Imposto la data dell'ultimo aggiornamento
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        #region Gestione Servizi di windows

        /// <summary>
        /// Unregistra i servizi di windows
        /// </summary>
        private void OmniaSNAPSAdapter_UnregisterWinServices()
        {
            Log(string.Format("SNAPSAdapter Services uninstall"));
            var installerDir = OSP.TargetDir + "Installer";
            UnregisterService("SNAPSAdapter", installerDir);
        }

        /// <summary>
        /// Registra i servizi di windows
        /// </summary>
        private void OmniaSNAPSAdapter_RegisterWinServices()
        {
            Log(string.Format("SNAPSAdapter Services Install"));

            // Recupero il path dove incollare log di servizio come worker/service.stdout.log
            var installerDir = OSP.TargetDir + "Installer";

            // Servizi esterni
            var tmpDir = OSP.TargetDir;
            var mainDir = tmpDir + "Microservices";
            var coreDir = mainDir + "\\Adapters";

            // SNAPSAdapter 
            var SNAPSAdapter = coreDir + "\\SNAPSAdapter";
            var SNAPSAdapterFile = SNAPSAdapter + "\\SNAPSAdapter.exe";
            if (File.Exists(SNAPSAdapterFile))
            {
                // SNAPSAdapter - register service - cmd: sc.exe create SNAPSAdapter binPath= PATH_SNAPSAdapter
                RegisterService("SNAPSAdapter", "Omnia Microservice - SNAPSAdapter", "Omnia Microservice SNAPSAdapter Service", SNAPSAdapterFile);

                // SNAPSAdapter - impostazione recovery options - cmd: sc.exe failure SNAPSAdapter actions= PATH_SNAPSAdapter
                RegisterService_SetRecoveryOptionsDefault("SNAPSAdapter");
            }
        }

        #endregion

        #region Aggiornamento e Setting File Json

        /// <summary>
        /// UpdateFileConfigJson
        /// </summary>
        public void UpdateFileConfigJsonSNAPSAdapter(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
        {
            // Controllo la presenza della cartella di backup passata dall'aggiornamento
            if (Directory.Exists(strIniBackupDirectory))
            {
                if (Directory.Exists(strIniTargetDirectory))
                {
                    try
                    {
                        // Preparo il parser del file
                        FileJsonParser.FileConfigJsonDataParser iniParser = new FileJsonParser.FileConfigJsonDataParser();

                        // Eseguo l'operazione di comparazione delle directory
                        FileJsonParser.FileConfigJsonDataCompareResults iniDataCompareResults = iniParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

                        // Scrivo nel log le directory e i file che ho contolato
                        Log(iniDataCompareResults.GetStringInfo());

                        // Definisco l'handler per la notifica di log
                        iniDataCompareResults.NotifyLogEvent += new FileJsonParser.NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

                        // Se ci sono delle differenze, gestisce se aggiornare il file di ini target
                        if (iniDataCompareResults != null)
                        {
                            // Copio il file di backup nella cartella target eliminando i precedenti
                            iniDataCompareResults.CopyBackupDirDataToTargetDirData();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", ex.Message));
                    }
                }
                else
                {
                    string msg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
                    Log(msg);
                }
            }
            else
            {
                string msg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
                Log(msg);
            }
        }

        /// <summary>
        /// Aggiorna gli altri file .json al proprio interno
        /// </summary>
        public void OmniaSNAPSAdapter_UpdateActions()
        {
            Log("Update actions");

            bool bResult = OSP.GetBackupDirFromRegistry();

            if (bResult)
            {
                if (OSP.BackupDir.Trim() != String.Empty)
                {
                    // Backup
                    var bkpDir = OSP.BackupDir + @"\Microservices\Adapters";
                    var bkptravelTimeDir = bkpDir + @"\SNAPSAdapter";
                    
                    // Target dir
                    var tmpDir = OSP.TargetDir + @"Microservices\Adapters";
                    var traveltimeDir = tmpDir + @"\SNAPSAdapter";

                    UpdateFileConfigJsonSNAPSAdapter(traveltimeDir, bkptravelTimeDir, "*settings.json");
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

        #endregion

        #endregion
    }
};
