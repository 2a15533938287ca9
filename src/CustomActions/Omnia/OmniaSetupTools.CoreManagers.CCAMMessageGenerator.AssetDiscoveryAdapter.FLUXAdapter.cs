/*
 * Installer custom actions that set up, back up and remove microservices running as Windows
 * services under TargetDir\Microservices: the Core managers, PedestrianEventsDispatcher,
 * AssetDiscoveryAdapter and FluxAdapter. The PedestrianEventsDispatcher and AssetDiscoveryAdapter
 * sections show the full cycle. CheckUnzip unregisters the service and unpacks its archive.
 * CommitActions replaces placeholder tokens in *settings.json files with values held on OSP,
 * registers the executable as a service, and then runs UpdateActions. UpdateActions reads a backup
 * folder path from the registry and copies the saved settings data over the new files.
 * UninstallActions runs the opposite way: it backs up the service folder, records that folder and
 * the start time of the operation in the registry, unregisters the service and deletes its folder.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Configuration.Install;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region OmniaCoreManagers

        /// <summary>
        /// Builds each Core manager folder under TargetDir\Microservices\Core and hands it to
        /// OmniaCoreManagers_SetFileJsonConfig one by one, in a fixed sequence of twelve calls. To
        /// cover a new manager, add another folder plus call pair here.
        /// </summary>
        private void OmniaCoreManagers_SetFileConfig()
        {
            // TargetDir is joined to "Microservices" with no separator, so it must already end
            // with a backslash. For example, a TargetDir ending in "\" gives
            // "...\Microservices\Core\AlarmManager"; without that trailing backslash the folder
            // names would run together.
            string strSourceDir = OSP.TargetDir + "Microservices";
            string strSourceConfigDir = strSourceDir + "\\Core";


			// AlarmManager
			string strAlarmManagerDir = strSourceConfigDir + "\\AlarmManager";
			OmniaCoreManagers_SetFileJsonConfig(strAlarmManagerDir);

			// ApiGateway
			string strApiGatewayDir = strSourceConfigDir + "\\ApiGateway";
			OmniaCoreManagers_SetFileJsonConfig(strApiGatewayDir);

			// DiagnosticManager
			string strDiagnosticMgrDir = strSourceConfigDir + "\\DiagnosticManager";
			OmniaCoreManagers_SetFileJsonConfig(strDiagnosticMgrDir);

			// MeasurementManager
			string strMeasurementMgrDir = strSourceConfigDir + "\\MeasurementManager";
			OmniaCoreManagers_SetFileJsonConfig(strMeasurementMgrDir);

			// NotificationManager
			string strNotificationMgrDir = strSourceConfigDir + "\\NotificationManager";
			OmniaCoreManagers_SetFileJsonConfig(strNotificationMgrDir);

			// OperativeStatusManager
			string strOperativeStatusMgrDir = strSourceConfigDir + "\\OperativeStatusManager";
			OmniaCoreManagers_SetFileJsonConfig(strOperativeStatusMgrDir);

			// DynamicContentManager
			string strDynamicContentMgrDir = strSourceConfigDir + "\\DynamicContentManager";
			OmniaCoreManagers_SetFileJsonConfig(strDynamicContentMgrDir);

			// TrafficDataExporterManager
			string strTrafficDataExporterMgrDir = strSourceConfigDir + "\\TrafficDataExporterManager";
			OmniaCoreManagers_SetFileJsonConfig(strTrafficDataExporterMgrDir);

			// DiagnosticGateway
			string strDiagnosticGatewayDir = strSourceConfigDir + "\\DiagnosticGateway";
			OmniaCoreManagers_SetFileJsonConfig(strDiagnosticGatewayDir);

			// ExportExcelManager
			string strExportExcelMgrDir = strSourceConfigDir + "\\ExportExcelManager";
			OmniaCoreManagers_SetFileJsonConfig(strExportExcelMgrDir);

			// ProfilerManager
			string strProfilerMgrDir = strSourceConfigDir + "\\ProfilerManager";
			OmniaCoreManagers_SetFileJsonConfig(strProfilerMgrDir);

			// TrafficEventManager
			string strTrafficEvtMgrDir = strSourceConfigDir + "\\TrafficEventManager";
			OmniaCoreManagers_SetFileJsonConfig(strTrafficEvtMgrDir);

		}

		/// <summary>
		/// Esegue tutte le Actions di configurazione Omnia Core Managers
		/// </summary>
		public void OmniaCoreManagers_CommitActions()
        {
            // Placeholder substitution runs before service registration and before the update
            // actions. Any backup-driven update therefore works on files whose tokens have already
            // been replaced with this machine's values.
            OmniaCoreManagers_SetFileConfig();

            OmniaCoreManagers_RegisterWinServices();

			OmniaCoreManagers_UpdateActions();
		}

        /// <summary>
        /// Removes each Core manager folder, then the PasswordEncrypter and UsersDataAlign folders
        /// under TargetDir\Utils. Every DeletePathRecursively call gets true as its second
        /// argument. OmniaCoreManagers_UninstallActions calls this only after the backup and
        /// service unregistration steps.
        /// </summary>
        public void OmniaCoreManagers_DeleteWorkingDirectories()
        {
			string strSourceDir = OSP.TargetDir + "\\Microservices";

			string strSourceMsDir = OSP.TargetDir + "\\Microservices";
			string strSourceConfigDir = strSourceMsDir + "\\Core";


			// AlarmManager
			string strAlarmManagerDir = strSourceConfigDir + "\\AlarmManager";
			DeletePathRecursively(strAlarmManagerDir, true);

			// ApiGateway
			string strApiGatewayDir = strSourceConfigDir + "\\ApiGateway";
			DeletePathRecursively(strApiGatewayDir, true);

			// DiagnosticManager
			string strDiagnosticMgrDir = strSourceConfigDir + "\\DiagnosticManager";
			DeletePathRecursively(strDiagnosticMgrDir, true);

			// MeasurementManager
			string strMeasurementMgrDir = strSourceConfigDir + "\\MeasurementManager";
			DeletePathRecursively(strMeasurementMgrDir, true);

			// NotificationManager
			string strNotificationMgrDir = strSourceConfigDir + "\\NotificationManager";
			DeletePathRecursively(strNotificationMgrDir, true);

			// OperativeStatusManager
			string strOperativeStatusMgrDir = strSourceConfigDir + "\\OperativeStatusManager";
			DeletePathRecursively(strOperativeStatusMgrDir, true);

			// DynamicContentManager
			string strDynamicContentMgrDir = strSourceConfigDir + "\\DynamicContentManager";
			DeletePathRecursively(strDynamicContentMgrDir, true);

			// TrafficDataExporterManager
			string strTrafficDataExporterMgrDir = strSourceConfigDir + "\\TrafficDataExporterManager";
			DeletePathRecursively(strTrafficDataExporterMgrDir, true);

			// DiagnosticGateway
			string strDiagnosticGatewayDir = strSourceConfigDir + "\\DiagnosticGateway";
			DeletePathRecursively(strDiagnosticGatewayDir, true);

			// ExportExcelManager
			string strExportExcelMgrDir = strSourceConfigDir + "\\ExportExcelManager";
			DeletePathRecursively(strExportExcelMgrDir, true);

			// ProfilerManager
			string strProfilerMgrDir = strSourceConfigDir + "\\ProfilerManager";
			DeletePathRecursively(strProfilerMgrDir, true);

			// TrafficEventManager
			string strTrafficEvtMgrDir = strSourceConfigDir + "\\TrafficEventManager";
			DeletePathRecursively(strTrafficEvtMgrDir, true);

			string strPwdEncrypterUtilPath = OSP.TargetDir + "\\Utils\\PasswordEncrypter";
			DeletePathRecursively(strPwdEncrypterUtilPath, true);

			string strUsrDataAlignUtilPath = OSP.TargetDir + "\\Utils\\UsersDataAlign";
			DeletePathRecursively(strUsrDataAlignUtilPath, true);
		}

		public void OmniaCoreManagers_UninstallActions()
        {
			// The separator lines and the START/END lines bracket the whole uninstall in the log,
			// so its entries can be picked out.
			Log("---------------------------------------------------------------------------------------");
			Log("OMNIA Platform Installer - " + "Omnia CoreManagers Uninstall actions START");


			// The backup has to come first: the working directories are deleted two steps later,
			// and anything not copied by then is gone.
			OmniaCoreManagers_BackupBeforeUninstall();

			// Services are unregistered before their folders are deleted, so no registered service
			// is left pointing at a removed executable path.
			OmniaCoreManagers_UnregisterWinServices();

			OmniaCoreManagers_DeleteWorkingDirectories();

			Log("OMNIA Platform Installer - " + "Omnia CoreManagers Uninstall actions END");
			Log("---------------------------------------------------------------------------------------");
		}

        #endregion OmniaCoreManagers

        #region OmniaCCAMMessageGenerator

        /// <summary>
        /// Controlla che siano presenti i file zip da decomprimere e decomprime
        /// </summary>
        /// <returns></returns>
        public bool OmniaCCAMMessageGenerator_CheckUnzip(bool bShowMessageAndThrowException)
        {
            // The result stays true unless an extraction reports failure or an exception is
            // caught. If no archive exists, nothing is extracted and the result is still true.
            bool bRes = true;
            // This call sits outside the try block. An exception thrown while unregistering
            // therefore reaches the caller directly: it skips the error log and the message box
            // below.
            OmniaCCAMMessageGenerator_UnregisterWinServices();
            try
            {
                string strSourceDir = OSP.TargetDir + "\\Microservices";

                string strSourceMsDir = OSP.TargetDir + "\\Microservices";
                string strSourceConfigDir = strSourceMsDir + "\\Core";

                // CCAM PedestrianEventsDispatcher
                string strCfgDir = strSourceConfigDir + "\\PedestrianEventsDispatcher.zip";

                // The list holds a single archive path. It is kept as a list so more archives can
                // be added and checked by the same loop.
                List<string> myListFile = new List<string>();
                myListFile.Add(strCfgDir);

                foreach (string strOHFileName in myListFile)
                {
                    // An absent archive is skipped silently. This is treated as "nothing to
                    // unpack", not as an error.
                    if (File.Exists(strOHFileName))
                    {
                        // Start UNZIP
                        if (!UnZipFiles(strOHFileName, Path.GetDirectoryName(strOHFileName)))
                        {
                            bRes = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during path building or extraction is turned into a false result
                // plus a log entry holding only the exception message. No stack trace is logged.
                bRes = false;
                string strLog = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", ex.Message);
                Log(strLog);
            }

            // Only when the caller asks for it does a failure become interactive: a modal error
            // box is shown, then an InstallException is thrown to fail the installer step.
            // Otherwise the caller just receives false.
            if (bShowMessageAndThrowException && !bRes)
            {
                string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
                MessageBox.Show(strMessage,
                                "Warning", MessageBoxButtons.OK,
                                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessage);
            }
            return bRes;
        }

        public string OmniaCCAMMessageGenerator_BackupResources(InstallationType iInstallationType)
        {
            // GetBackupDir chooses the folder from the installation type. Everything below copies
            // into that folder.
            string strBackupDir = GetBackupDir(iInstallationType);

            // The start time of the operation is stored as day/month/year with a 24-hour clock.
            // Both it and the backup folder are set on OSP and the backup folder is written to the
            // registry before any copy runs. A later OmniaCCAMMessageGenerator_UpdateActions reads
            // the folder back through GetBackupDirFromRegistry.
            OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
            OSP.BackupDir = strBackupDir;
            OSP.SetBackupDirInRegistry();

            Log("---------------------------------------------------------------------------------------");

			// The backup mirrors the installed layout below TargetDir, e.g.
			// TargetDir\Microservices\Core\PedestrianEventsDispatcher goes to
			// <backup>\Microservices\Core\PedestrianEventsDispatcher.
			// OmniaCCAMMessageGenerator_UpdateActions depends on this to rebuild matching source
			// and target paths.
			string strSourceDir = OSP.TargetDir + "Microservices\\Core";
			string strDestDir = strBackupDir + "\\Microservices\\Core";

			// MicroService PedestrianEventsDispatcher
			string strPedestrianEventsDispatcherSourceDir = strSourceDir + "\\PedestrianEventsDispatcher";
			string strPedestrianEventsDispatcherDestDir = strDestDir + "\\PedestrianEventsDispatcher";
			CopyDirectory(strPedestrianEventsDispatcherSourceDir, strPedestrianEventsDispatcherDestDir);

			// The backup folder is returned so the caller can move log files into the same place.
			return strBackupDir;
        }


        /// <summary>
        /// Oltre a backuppare le risorse da sostituire
        /// sposta i file di log CommitLog.txt e RollbackLog.txt nella cartella di Backup
        /// </summary>
        public void OmniaCCAMMessageGenerator_BackupBeforeUninstall()
        {
            bool bNewInstall = false;

            // GetInstallationType gets false here. The backup is skipped only when it reports
            // NEW_INSTALLATION.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                // The returned folder is the one just written to the registry, so the log files
                // moved below end up next to the backed-up service files.
                string strBackupDir = OmniaCCAMMessageGenerator_BackupResources(iInstallationType);
				Log("************* End Backup **************");

				// Uninstall , sposta i file CommitLog e RollbackLog nella cartella di Backup
				if (!bNewInstall)
				{
					string strLogFileDir = OSP.TargetDir + "Installer\\OmniaSetupCCAMMessageGeneratorCustomActions";
					// A wildcard pattern: any file whose name ends with an underscore followed by
					// MS_CCAM_MG_SETUP_PRODUCT_LOG matches, whatever its prefix.
					string strLogFile = String.Format("*_{0}", MS_CCAM_MG_SETUP_PRODUCT_LOG);
					// Matching files are moved, not copied, from the installer's custom-action
					// folder into the backup folder. The final argument is passed as true.
					MoveFileTypeFromDirectory(strLogFileDir, strBackupDir, strLogFile, true);
				}
			}
			else
            {
                Log("New installation - no backup to be performed");
            }
        }


		/// <summary>
		/// Controlla se è una nuova installazione/upgrade
		/// </summary>
		public void OmniaCCAMMessageGenerator_SetUpdateInfo(bool bNewInstall)
        {
            // Unlike OmniaCCAMMessageGenerator_BackupResources, this writes only the update
            // timestamp to the registry. It leaves the backup folder value untouched.
            InstallationType iInstallationType = GetInstallationType(bNewInstall);
            if (iInstallationType != InstallationType.NEW_INSTALLATION)
            {
                OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
                OSP.SetLastProductUpdateInRegistry();
            }
            else
            {
                Log("New installation - no update time will be inserted in the registry");
            }
        }

        /// <summary>
        /// Removes the PedestrianEventsDispatcher service through UnregisterService, passing
        /// TargetDir\Installer as its directory. Both CheckUnzip and UninstallActions call this.
        /// </summary>
        private void OmniaCCAMMessageGenerator_UnregisterWinServices()
        {
            Log(string.Format("CCAM Message Generator Services uninstall"));

            string strInstallerDir = OSP.TargetDir + "Installer";
			UnregisterService("PedestrianEventsDispatcher", strInstallerDir);

        }

		/// <summary>
		/// Registers the service only if PedestrianEventsDispatcher.exe exists in its folder. A
		/// missing executable means no service and no log entry beyond the opening line.
		/// </summary>
		private void OmniaCCAMMessageGenerator_RegisterWinServices()
		{
			Log(string.Format("CCAMMessageGenerator Services Install"));

			string strInstallerDir = OSP.TargetDir + "Installer";
			string strOmniaNetDirEdge = OSP.TargetDir;

			string strMicroSvcPath = strOmniaNetDirEdge + "Microservices";
			string strMicroSvcCorePath = strMicroSvcPath + "\\Core";


			// PedestrianEventsDispatcher MicroService
			string strPedestrianEventsDispatcherDir = strMicroSvcCorePath + "\\PedestrianEventsDispatcher";
			string strPedestrianEventsDispatcherFullFileName = strPedestrianEventsDispatcherDir + "\\PedestrianEventsDispatcher.exe";
			if (File.Exists(strPedestrianEventsDispatcherFullFileName))
			{
                // The arguments are service name, display name, description and full executable
                // path. Default recovery options are then set on the same service name.
                RegisterService("PedestrianEventsDispatcher",
                                "Omnia CCAMMessageGenerator - PedestrianEventsDispatcher",
                                "Omnia Microservice PedestrianEventsDispatcher Service",
                                strPedestrianEventsDispatcherFullFileName);
                RegisterService_SetRecoveryOptionsDefault("PedestrianEventsDispatcher");
            }
		}

		/// <summary>
		/// Needs both folders to exist, and checks the backup folder first: if both are missing,
		/// only the backup one is logged. It compares the target folder with the backup folder
		/// using the file filter, logs the comparison summary, attaches HandleNotify_JsonLogEvent
		/// to the result's log event, and then calls CopyBackupDirDataToTargetDirData. Any
		/// exception is logged with its message and not rethrown, so the commit continues.
		/// </summary>
		public void UpdateFileConfigJsonCMG(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
		{
			FileConfigJsonDataParser _FileConfigJsonDataParser;
			FileConfigJsonDataCompareResults _FileConfigJsonDataCompareResults;

			if (Directory.Exists(strIniBackupDirectory))
			{
				if (Directory.Exists(strIniTargetDirectory))
				{
					// Aggiorno i file .json
					try
					{
						_FileConfigJsonDataParser = new FileConfigJsonDataParser();
						_FileConfigJsonDataCompareResults = _FileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
						Log(_FileConfigJsonDataCompareResults.GetStringInfo());

						// In caso di evento NotifyLogEvent si effettua il Log
						_FileConfigJsonDataCompareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

						// Aggiorna i file Sorgenti partendo dai File BACKUP
						if (_FileConfigJsonDataCompareResults != null)
							_FileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();

					}
					catch (Exception exc)
					{
						Log(String.Format("###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
					}
				}
				else
				{
					string strLog = String.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
					Log(strLog);
				}
			}
			else
			{
				string strLog = String.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
				Log(strLog);
			}
		}


		/// <summary>
		/// Ripristina i file di configurazione salvati nella cartella di backup
		/// </summary>
		public void OmniaCCAMMessageGenerator_UpdateActions()
        {
            Log("Update actions");

			// If the registry read fails, this is treated as a new installation and nothing is
			// restored. An empty or whitespace-only backup path is logged and also skipped.
			bool bResGetBackupDirFromRegistry = OSP.GetBackupDirFromRegistry();
			if (bResGetBackupDirFromRegistry)
			{
				if (OSP.BackupDir.Trim() != string.Empty)
				{
					// Both paths point at the same relative location,
					// Microservices\Core\PedestrianEventsDispatcher, under the backup root and
					// under TargetDir. This matches the copy made by
					// OmniaCCAMMessageGenerator_BackupResources.
					string strBackupPath = OSP.BackupDir + "\\Microservices\\Core";
					string strOmniaPath = OSP.TargetDir + "Microservices\\Core";


					// File Config Json CMG
					string strTargetConfigDir = strOmniaPath + "\\PedestrianEventsDispatcher";
					string strBackupConfigDir = strBackupPath + "\\PedestrianEventsDispatcher";
					// The filter "*settings.json" matches names such as "appsettings.json" or
					// "settings.json". It does not match "appsettings.Development.json", because
					// that name does not end in "settings.json".
					UpdateFileConfigJsonCMG(strTargetConfigDir, strBackupConfigDir, "*settings.json");
				}
				else
					Log("Backup directory not defined");
			}
			else
				Log("New installation - no update action will be performed");
		}


		private void OmniaCCAMMessageGenerator_SetFileJsonConfig(string strTargetDir)
        {
            // An empty path or a missing folder produces only a warning. Nothing is thrown, so
            // registration and the update actions still run.
            if ((strTargetDir != string.Empty) && Directory.Exists(strTargetDir))
            {
                // The search includes subfolders, so every *settings.json anywhere below the
                // service folder gets the same substitutions.
                string[] itemsIniFiles = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
                foreach (string strIniFileName in itemsIniFiles)
                {
                    // Each file has its own try block. A failure in one file is logged with the
                    // full exception text, and the remaining files are still processed.
                    try
                    {
                        Log(string.Format("Set {0} file", strIniFileName));

                        ReplaceInFile(strIniFileName, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

						// With no SQL Server instance name, the combined token is replaced by the
						// server IP alone, which drops the instance part. The C# literal "\\\\" is
						// two backslashes, which is how JSON text spells a single backslash, so
						// the token matched is the default IP, an escaped backslash, then the
						// default instance. With an instance name, the IP and instance tokens are
						// replaced separately and the escaped backslash between them stays.
						if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
							ReplaceInFile(strIniFileName, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
						else
						{
							ReplaceInFile(strIniFileName, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
							ReplaceInFile(strIniFileName, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
						}

						// The remaining tokens are swapped for database names, the Redis address,
						// broker type and address, and the server REST interface IP, all taken
						// from OSP.
						ReplaceInFile(strIniFileName, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
						ReplaceInFile(strIniFileName, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

						ReplaceInFile(strIniFileName, DEFAULT_REDIS_IP, OSP.RedisIP);

						ReplaceInFile(strIniFileName, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
						ReplaceInFile(strIniFileName, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
						ReplaceInFile(strIniFileName, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

                        Log(string.Format("End of the {0} file setting", strIniFileName));
                    }
                    catch (Exception ex)
                    {
                        string strLog = String.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strIniFileName, ex.ToString());
                        Log(strLog);
                    }
                }
            }
            else
            {
                Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
            }
        }

        /// <summary>
        /// Points placeholder substitution at the single PedestrianEventsDispatcher folder under
        /// TargetDir\Microservices\Core. Like the Core managers, it relies on TargetDir ending with
        /// a separator.
        /// </summary>
        private void OmniaCCAMMessageGenerator_SetFileConfig()
        {
            string strSourceMsDir = OSP.TargetDir + "Microservices";
            string strSourceConfigDir = strSourceMsDir + "\\Core";


			// PedestrianEventsDispatcher MicroService
			string strPedestrianEventsDispatcherDir = strSourceConfigDir + "\\PedestrianEventsDispatcher";
			OmniaCCAMMessageGenerator_SetFileJsonConfig(strPedestrianEventsDispatcherDir);

		}

        /// <summary>
        /// Esegue tutte le Actions di configurazione Omnia CCAM
        /// </summary>
        public void OmniaCCAMMessageGenerator_CommitActions()
        {
            // Order matters: tokens are replaced first, the service is registered next, and
            // OmniaCCAMMessageGenerator_UpdateActions runs last. Data copied from the backup is
            // therefore applied after substitution.
            OmniaCCAMMessageGenerator_SetFileConfig();

            OmniaCCAMMessageGenerator_RegisterWinServices();

            // Update actions
            OmniaCCAMMessageGenerator_UpdateActions();
        }


        /// <summary>
        /// Recursively deletes the PedestrianEventsDispatcher folder, passing true to
        /// DeletePathRecursively. UninstallActions calls this after backup and unregistration.
        /// </summary>
        public void OmniaCCAMMessageGenerator_DeleteWorkingDirectories()
        {
            string strSourceDir = OSP.TargetDir + "\\Microservices";

            string strSourceMsDir = OSP.TargetDir + "\\Microservices";
            string strSourceConfigDir = strSourceMsDir + "\\Core";


			// PedestrianEventsDispatcher MicroService
			string strPedestrianEventsDispatcherDir = strSourceConfigDir + "\\PedestrianEventsDispatcher";
			DeletePathRecursively(strPedestrianEventsDispatcherDir, true);
		}

		public void OmniaCCAMMessageGenerator_UninstallActions()
        {
            Log("---------------------------------------------------------------------------------------");
            Log("OMNIA Platform Installer - " + "Omnia CCAM Message Generator Uninstall actions START");

            // Backup, unregistration and deletion run in the same order as for the Core managers.
            // The folder is copied before it is removed, and the service is removed before its
            // files.
            OmniaCCAMMessageGenerator_BackupBeforeUninstall();

            OmniaCCAMMessageGenerator_UnregisterWinServices();

			// Uninstall Elimino le directory di lavoro
			OmniaCCAMMessageGenerator_DeleteWorkingDirectories();

			Log("OMNIA Platform Installer - " + "Omnia CCAM Message Generator Uninstall actions END");
			Log("---------------------------------------------------------------------------------------");
		}

		#endregion OmniaCCAMMessageGenerator


		#region OmniaAssetDiscoveryAdapter

		/// <summary>
		/// Controlla che siano presenti i file zip da decomprimere e decomprime
		/// </summary>
		/// <returns></returns>
		public bool OmniaAssetDiscoveryAdapter_CheckUnzip(bool bShowMessageAndThrowException)
		{
			// Same flow as the PedestrianEventsDispatcher CheckUnzip, but for
			// AssetDiscoveryAdapter.zip under Microservices\Adapters. The service is unregistered
			// outside the try block, and a missing archive counts as success.
			bool bRes = true;
			OmniaAssetDiscoveryAdapter_UnregisterWinServices();
			try
			{
				string strSourceMsDir = OSP.TargetDir + "\\Microservices";
				string strSourceConfigDir = strSourceMsDir + "\\Adapters";

				// AssetDiscoveryAdapter
                string strCfgDir = strSourceConfigDir + "\\AssetDiscoveryAdapter.zip";

				List<string> myListFile = new List<string>();
				myListFile.Add(strCfgDir);

				foreach (string strOHFileName in myListFile)
				{
					if (File.Exists(strOHFileName))
					{
						// Start UNZIP
						if (!UnZipFiles(strOHFileName, Path.GetDirectoryName(strOHFileName)))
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
				Log(strLog);
			}

			// The caller chooses between a plain false result and a modal error followed by an
			// InstallException that fails the installer step.
			if (bShowMessageAndThrowException && !bRes)
			{
				string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
				MessageBox.Show(strMessage,
								"Warning", MessageBoxButtons.OK,
								MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				throw new InstallException(strMessage);
			}
			return bRes;
		}

		public string OmniaAssetDiscoveryAdapter_BackupResources(InstallationType iInstallationType)
		{
			// The registry and OSP are updated before the copy, so even a copy failure leaves the
			// new backup folder recorded.
			string strBackupDir = GetBackupDir(iInstallationType);

			OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
			OSP.BackupDir = strBackupDir;
			OSP.SetBackupDirInRegistry();

			Log("---------------------------------------------------------------------------------------");

			// The backup keeps the Adapters\AssetDiscoveryAdapter sub-path below Microservices.
			// OmniaAssetDiscoveryAdapter_UpdateActions builds the same sub-path under the backup
			// root.
			string strSourceDir = OSP.TargetDir + "Microservices";
			string strDestDir = strBackupDir + "\\Microservices";

			// MicroService AssetDiscoveryAdapter
			string strAssetDiscoveryAdapterSourceDir = strSourceDir + "\\Adapters\\AssetDiscoveryAdapter";
			string strAssetDiscoveryAdapterDestDir = strDestDir + "\\Adapters\\AssetDiscoveryAdapter";
			CopyDirectory(strAssetDiscoveryAdapterSourceDir, strAssetDiscoveryAdapterDestDir);

			return strBackupDir;
		}


		/// <summary>
		/// Oltre a backuppare le risorse da sostituire
		/// sposta i file di log CommitLog.txt e RollbackLog.txt nella cartella di Backup
		/// </summary>
		public void OmniaAssetDiscoveryAdapter_BackupBeforeUninstall()
		{
			bool bNewInstall = false;

			// GetInstallationType gets false here. If it reports NEW_INSTALLATION, there is
			// nothing to back up and only a log line is written.
			InstallationType iInstallationType = GetInstallationType(bNewInstall);
			if (iInstallationType != InstallationType.NEW_INSTALLATION)
			{
				string strBackupDir = OmniaAssetDiscoveryAdapter_BackupResources(iInstallationType);
				Log("************* End Backup **************");

				// Uninstall , sposta i file CommitLog e RollbackLog nella cartella di Backup
				if (!bNewInstall)
				{
					string strLogFileDir = OSP.TargetDir + "Installer\\OmniaSetupAssetDiscoveryAdapterCustomActions";
					// Matches any file in the AssetDiscoveryAdapter custom-action folder whose
					// name ends in an underscore followed by MS_ADISC_ADAPTER_SETUP_PRODUCT_LOG.
					// These files are moved into the backup folder.
					string strLogFile = String.Format("*_{0}", MS_ADISC_ADAPTER_SETUP_PRODUCT_LOG);
					MoveFileTypeFromDirectory(strLogFileDir, strBackupDir, strLogFile, true);
				}
			}
			else
			{
				Log("New installation - no backup to be performed");
			}
		}


		/// <summary>
		/// Controlla se è una nuova installazione/upgrade
		/// </summary>
		public void OmniaAssetDiscoveryAdapter_SetUpdateInfo(bool bNewInstall)
		{
			// Writes only the last-update timestamp to the registry, and only for installation
			// types other than NEW_INSTALLATION.
			InstallationType iInstallationType = GetInstallationType(bNewInstall);
			if (iInstallationType != InstallationType.NEW_INSTALLATION)
			{
				OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
				OSP.SetLastProductUpdateInRegistry();
			}
			else
			{
				Log("New installation - no update time will be inserted in the registry");
			}
		}

		/// <summary>
		/// Unregisters the AssetDiscoveryAdapter service, passing TargetDir\Installer as its
		/// directory. Both CheckUnzip and UninstallActions call it.
		/// </summary>
		private void OmniaAssetDiscoveryAdapter_UnregisterWinServices()
		{
			Log(string.Format("Acyclica Adapter Microservices uninstall"));

			string strInstallerDir = OSP.TargetDir + "Installer";
			UnregisterService("AssetDiscoveryAdapter", strInstallerDir);
		}

		private void OmniaAssetDiscoveryAdapter_RegisterWinServices()
		{
			Log(string.Format("Omnia Acyclica Adapter Services Install"));

			string strInstallerDir = OSP.TargetDir + "Installer";
			string strOmniaNetDirEdge = OSP.TargetDir;

			string strMicroSvcPath = strOmniaNetDirEdge + "Microservices";
			string strMicroSvcAdaptersPath = strMicroSvcPath + "\\Adapters";


			// AssetDiscoveryAdapter Service
			string strAssetDiscoveryAdapterDir = strMicroSvcAdaptersPath + "\\AssetDiscoveryAdapter";
			string strAssetDiscoveryAdapterFullFileName = strAssetDiscoveryAdapterDir + "\\AssetDiscoveryAdapter.exe";
			// Registration depends on AssetDiscoveryAdapter.exe being present under
			// Microservices\Adapters\AssetDiscoveryAdapter. After registration, default recovery
			// options are applied to the same service name.
			if (File.Exists(strAssetDiscoveryAdapterFullFileName))
			{
                RegisterService("AssetDiscoveryAdapter",
                                "Omnia Microservice - AssetDiscoveryAdapter",
                                "Omnia Microservice AssetDiscoveryAdapter Service",
                                strAssetDiscoveryAdapterFullFileName);
                RegisterService_SetRecoveryOptionsDefault("AssetDiscoveryAdapter");
            }
		}


		/// <summary>
		/// Works the same way as UpdateFileConfigJsonCMG: both folders must exist, the comparison
		/// summary is logged, backup data is copied onto the target files, and exceptions are
		/// logged without being rethrown.
		/// </summary>
		public void UpdateFileConfigJsonAssetDiscovery(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter)
		{
			FileConfigJsonDataParser _FileConfigJsonDataParser;
			FileConfigJsonDataCompareResults _FileConfigJsonDataCompareResults;

			if (Directory.Exists(strIniBackupDirectory))
			{
				if (Directory.Exists(strIniTargetDirectory))
				{
					// Aggiorno i file .json
					try
					{
						_FileConfigJsonDataParser = new FileConfigJsonDataParser();
						_FileConfigJsonDataCompareResults = _FileConfigJsonDataParser.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);
						Log(_FileConfigJsonDataCompareResults.GetStringInfo());

						// In caso di evento NotifyLogEvent si effettua il Log
						_FileConfigJsonDataCompareResults.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

						// Aggiorna i file Sorgenti partendo dai File BACKUP
						if (_FileConfigJsonDataCompareResults != null)
							_FileConfigJsonDataCompareResults.CopyBackupDirDataToTargetDirData();
					}
					catch (Exception exc)
					{
						Log(String.Format("###ERROR: Comparing .json files - Error Details: {0}", exc.Message));
					}
				}
				else
				{
					string strLog = String.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
					Log(strLog);
				}
			}
			else
			{
				string strLog = String.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
				Log(strLog);
			}
		}


		/// <summary>
		/// Ripristina i file di configurazione salvati nella cartella di backup
		/// </summary>
		public void OmniaAssetDiscoveryAdapter_UpdateActions()
		{
			Log("Update actions");

			// A failed registry read is treated as a new installation. An empty backup path is
			// logged and nothing is restored.
			bool bResGetBackupDirFromRegistry = OSP.GetBackupDirFromRegistry();
			if (bResGetBackupDirFromRegistry)
			{
				if (OSP.BackupDir.Trim() != string.Empty)
				{
					// Source and target differ only in their root: backup folder versus TargetDir,
					// each followed by Microservices\Adapters\AssetDiscoveryAdapter. The filter
					// "*settings.json" selects the files to update.
					string strBackupPath = OSP.BackupDir + "\\Microservices\\Adapters";
					string strOmniaPath = OSP.TargetDir + "Microservices\\Adapters";


					string strTargetConfigDir = strOmniaPath + "\\AssetDiscoveryAdapter";
					string strBackupConfigDir = strBackupPath + "\\AssetDiscoveryAdapter";
					UpdateFileConfigJsonAssetDiscovery(strTargetConfigDir, strBackupConfigDir, "*settings.json");
				}
				else
					Log("Backup directory not defined");
			}
			else
				Log("New installation - no update action will be performed");
		}


		private void OmniaAssetDiscoveryAdapter_SetFileJsonConfig(string strTargetDir)
		{
			// Only a non-empty, existing folder is processed; anything else logs a warning and
			// returns.
			if ((strTargetDir != string.Empty) && Directory.Exists(strTargetDir))
			{
				// Subfolders are searched too, and every matching file goes through the same
				// replacement sequence within its own try block.
				string[] itemsIniFiles = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
				foreach (string strIniFileName in itemsIniFiles)
				{
					try
					{
						Log(string.Format("Set {0} file", strIniFileName));

						ReplaceInFile(strIniFileName, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);

						// The SQL Server instance branch is the same as for
						// PedestrianEventsDispatcher. An empty instance name collapses the escaped
						// "IP\\instance" token to just the server IP.
						if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
							ReplaceInFile(strIniFileName, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
						else
						{
							ReplaceInFile(strIniFileName, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
							ReplaceInFile(strIniFileName, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
						}

						ReplaceInFile(strIniFileName, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
						ReplaceInFile(strIniFileName, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

						// Unlike the PedestrianEventsDispatcher substitution, this one also fills
						// in the PostgreSQL server address, port and database name. It does not
						// replace the server REST interface IP token.
						ReplaceInFile(strIniFileName, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
						ReplaceInFile(strIniFileName, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
						ReplaceInFile(strIniFileName, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

						ReplaceInFile(strIniFileName, DEFAULT_REDIS_IP, OSP.RedisIP);

						ReplaceInFile(strIniFileName, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
						ReplaceInFile(strIniFileName, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);

						Log(string.Format("End of the {0} file setting", strIniFileName));
					}
					catch (Exception ex)
					{
						string strLog = String.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", strIniFileName, ex.ToString());
						Log(strLog);
					}
				}
			}
			else
			{
				Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
			}
		}

		/// <summary>
		/// Points substitution at TargetDir\Microservices\Adapters\AssetDiscoveryAdapter. TargetDir
		/// has to end with a separator for this concatenation to produce a valid path.
		/// </summary>
		private void OmniaAssetDiscoveryAdapter_SetFileConfig()
		{
			string strSourceMsDir = OSP.TargetDir + "Microservices";
			string strSourceConfigDir = strSourceMsDir + "\\Adapters";


			// AssetDiscoveryAdapter MicroService
			string strAssetDiscoveryAdapterDir = strSourceConfigDir + "\\AssetDiscoveryAdapter";
			OmniaAssetDiscoveryAdapter_SetFileJsonConfig(strAssetDiscoveryAdapterDir);
		}

		/// <summary>
		/// Esegue tutte le Actions di configurazione Omnia AssetDiscoveryAdapter
		/// </summary>
		public void OmniaAssetDiscoveryAdapter_CommitActions()
		{
			// Substitution runs first, then registration, then the backup-driven update. This way,
			// data copied from the backup lands on files that already hold this machine's values.
			OmniaAssetDiscoveryAdapter_SetFileConfig();

			OmniaAssetDiscoveryAdapter_RegisterWinServices();

			// Update actions
			OmniaAssetDiscoveryAdapter_UpdateActions();
		}

		/// <summary>
		/// Recursively deletes the AssetDiscoveryAdapter folder under Microservices\Adapters,
		/// passing true to DeletePathRecursively.
		/// </summary>
		public void OmniaAssetDiscoveryAdapter_DeleteWorkingDirectories()
		{
			string strSourceMsDir = OSP.TargetDir + "\\Microservices";
			string strSourceConfigDir = strSourceMsDir + "\\Adapters";


			// AssetDiscoveryAdapter MicroService
			string strAssetDiscoveryAdapterDir = strSourceConfigDir + "\\AssetDiscoveryAdapter";
			DeletePathRecursively(strAssetDiscoveryAdapterDir, true);
		}

		public void OmniaAssetDiscoveryAdapter_UninstallActions()
		{
			Log("---------------------------------------------------------------------------------------");
			Log("OMNIA Platform Installer - " + "Omnia AssetDiscoveryAdapter Uninstall actions START");

			// The folder is backed up before the service is unregistered and its directory
			// deleted, so settings are saved before removal.
			OmniaAssetDiscoveryAdapter_BackupBeforeUninstall();

			OmniaAssetDiscoveryAdapter_UnregisterWinServices();

			// Uninstall Elimino le directory di lavoro
			OmniaAssetDiscoveryAdapter_DeleteWorkingDirectories();

			Log("OMNIA Platform Installer - " + "Omnia AssetDiscoveryAdapter Uninstall actions END");
			Log("---------------------------------------------------------------------------------------");
		}

		#endregion OmniaAssetDiscoveryAdapter


		#region OmniaFLUXAdapter

		/// <summary>
		/// Controlla che siano presenti i file zip da decomprimere e decomprime
		/// </summary>
		/// <returns></returns>
		public bool OmniaFLUXAdapter_CheckUnzip(bool bShowMessageAndThrowException)
		{
			// Same flow as the other CheckUnzip methods, but for FluxAdapter.zip in
			// Microservices\Adapters. Its contents are extracted into that Adapters folder, and a
			// missing archive leaves the result true.
			bool bRes = true;
			OmniaFLUXAdapter_UnregisterWinServices();
			try
			{
				string strSourceDir = OSP.TargetDir + "\\Microservices";

				string strSourceMsDir = OSP.TargetDir + "\\Microservices";
				string strSourceConfigDir = strSourceMsDir + "\\Adapters";

				// FluxAdapter
				string strCfgDir = strSourceConfigDir + "\\FluxAdapter.zip";

				List<string> myListFile = new List<string>();
				myListFile.Add(strCfgDir);

				foreach (string strOHFileName in myListFile)
				{
					if (File.Exists(strOHFileName))
					{
						// Start UNZIP
						if (!UnZipFiles(strOHFileName, Path.GetDirectoryName(strOHFileName)))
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
				Log(strLog);
			}

			// When requested, a failure shows a modal error and throws an InstallException.
			// Otherwise the caller only receives false.
			if (bShowMessageAndThrowException && !bRes)
			{
				string strMessage = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
				MessageBox.Show(strMessage,
								"Warning", MessageBoxButtons.OK,
								MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				throw new InstallException(strMessage);
			}
			return bRes;
		}

		/// <summary>
		/// Calcola Step backup
		/// </summary>
		/// <param name="strOmniaNetDirRoot"></param>
		/// <param name="iStep"></param>
		public void OmniaFLUXAdapter_BackupResources_GetStep(string strOmniaNetDirRoot, ref int iStep)
		{
			// The size result is discarded: lDim starts at -1 only to satisfy the ref parameter,
			// and only the step count reaches the caller.
			long lDim = -1;
			OmniaFLUXAdapter_BackupResources_GetDimAndStep(strOmniaNetDirRoot, ref lDim, ref iStep);
		}

		/// <summary>
		/// Calcola le dimensioni dei file da salvare in backup
		/// </summary>
		/// <param name="strOmniaNetDirRoot"></param>
		/// <param name="lDim"></param>
		public void OmniaFLUXAdapter_BackupResources_GetDimAndStep(string strOmniaNetDirRoot, ref long lDim, ref int iStep)
		{
			// The step count is reset to 0 before the shared GetDimAndStep helper fills it in. The
			// measured path is the whole Microservices folder under the root, not just
			// FluxAdapter. The root is joined without a separator, so it must end with a
			// backslash.
			iStep = 0;
			string strOmniaPath = strOmniaNetDirRoot + "Microservices";
			GetDimAndStep(strOmniaPath, ref lDim, ref iStep);
		}


		public string OmniaFLUXAdapter_BackupResources(InstallationType iInstallationType)
		{
			// As in the other BackupResources methods, the timestamp and backup folder are
			// recorded on OSP and in the registry before the copy runs.
			string strBackupDir = GetBackupDir(iInstallationType);

			OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
			OSP.BackupDir = strBackupDir;
			OSP.SetBackupDirInRegistry();

			Log("---------------------------------------------------------------------------------------");

			// The backup keeps the Adapters\FluxAdapter sub-path below Microservices, mirroring
			// its installed location.
			string strSourceDir = OSP.TargetDir + "Microservices";
			string strDestDir = strBackupDir + "\\Microservices";

			// MicroService FluxAdapter
			string strFluxAdapterSourceDir = strSourceDir + "\\Adapters\\FluxAdapter";
			string strFluxAdapterDestDir = strDestDir + "\\Adapters\\FluxAdapter";
			CopyDirectory(strFluxAdapterSourceDir, strFluxAdapterDestDir);

			return strBackupDir;
		}


		/// <summary>
		/// Oltre a backuppare le risorse da sostituire
		/// sposta i file di log CommitLog.txt e RollbackLog.txt nella cartella di Backup
		/// </summary>
		public void OmniaFLUXAdapter_BackupBeforeUninstall()
		{
			bool bNewInstall = false;

			// GetInstallationType gets false here. A NEW_INSTALLATION result skips both the backup
			// and the log-file move.
			InstallationType iInstallationType = GetInstallationType(bNewInstall);
			if (iInstallationType != InstallationType.NEW_INSTALLATION)
			{
				string strBackupDir = OmniaFLUXAdapter_BackupResources(iInstallationType);
				Log("************* End Backup **************");

				// Uninstall , sposta i file CommitLog e RollbackLog nella cartella di Backup
				if (!bNewInstall)
				{
					string strLogFileDir = OSP.TargetDir + "Installer\\OmniaSetupFLUXAdapterCustomActions";
					// Matches files in the FLUX custom-action folder whose names end with an
					// underscore followed by MS_FLUX_ADAPTER_SETUP_PRODUCT_LOG. They are moved
					// into the backup folder just created.
					string strLogFile = String.Format("*_{0}", MS_FLUX_ADAPTER_SETUP_PRODUCT_LOG);
					MoveFileTypeFromDirectory(strLogFileDir, strBackupDir, strLogFile, true);
				}
			}
			else
			{
				Log("New installation - no backup to be performed");
			}
		}


		/// <summary>
		/// Controlla se è una nuova installazione/upgrade
		/// </summary>
		public void OmniaFLUXAdapter_SetUpdateInfo(bool bNewInstall)
		{
			// Writes only the update timestamp to the registry. The backup folder value is left as
			// it is.
			InstallationType iInstallationType = GetInstallationType(bNewInstall);
			if (iInstallationType != InstallationType.NEW_INSTALLATION)
			{
				OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
				OSP.SetLastProductUpdateInRegistry();
			}
			else
			{
				Log("New installation - no update time will be inserted in the registry");
			}
		}

        /// <summary>
        /// Unregisters the FluxAdapter service, passing TargetDir\Installer as its directory.
        /// CheckUnzip calls this before extracting.
        /// </summary>
        private void OmniaFLUXAdapter_UnregisterWinServices()
        {
            Log(string.Format("FluxAdapter Services uninstall"));

            string strInstallerDir = OSP.TargetDir + "Installer";
            UnregisterService("FluxAdapter", strInstallerDir);
        }

        private void OmniaFLUXAdapter_RegisterWinServices()
        {
            Log(string.Format("FluxAdapter Services Install"));

            string strInstallerDir = OSP.TargetDir + "Installer";
            string strOmniaNetDirEdge = OSP.TargetDir;

            string strMicroSvcPath = strOmniaNetDirEdge + "Microservices";
            string strMicroSvcAdaptersPath = strMicroSvcPath + "\\Adapters";


            // FluxAdapter Service
            string strFluxAdapterDir = strMicroSvcAdaptersPath + "\\FluxAdapter";
            string strFluxAdapterFullFileName = strFluxAdapterDir + "\\FluxAdapter.exe";
            // The FluxAdapter service is registered only if FluxAdapter.exe exists under
            // Microservices\Adapters\FluxAdapter. Default recovery options are then applied to
            // that service name.
            if (File.Exists(strFluxAdapterFullFileName))
            {
                RegisterService("FluxAdapter",
                                "Omnia Microservice - FluxAdapter",
                                "Omnia Microservice FluxAdapter Service",
                                strFluxAdapterFullFileName);
                RegisterService_SetRecoveryOptionsDefault("FluxAdapter");
            }
        }


        #endregion OmniaFLUXAdapter
    }
}
