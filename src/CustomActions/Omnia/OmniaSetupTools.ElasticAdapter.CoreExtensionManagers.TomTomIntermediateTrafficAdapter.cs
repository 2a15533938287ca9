/*
 * Installer custom actions for three groups of Windows-service microservices: the ElasticAdapter,
 * the five Core Extension Managers and the TomTomIntermediateTrafficAdapter. Each group follows
 * the same life cycle. On uninstall, the installed folder is backed up, the backup path is saved
 * to the registry, the services are unregistered and the folder is deleted. On install, archives
 * are extracted, placeholder values in "*settings.json" files are replaced with values from OSP,
 * executables found on disk are registered as services, and values kept in the backup's settings
 * files are merged back in. All methods share OSP, _dtStartOperation and the helper methods of the
 * SetupTools base, and they build every path by plain string concatenation onto OSP.TargetDir.
 */
using System;
using System.Configuration.Install;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Forms;
using Elvovia.Setup.ClassLibraries.CustomActions;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia {
	public partial class OmniaSetupTools : SetupTools {

		////////////////////////////////////////////////
		//ELASTIC ADAPTER

		public string OmniaElasticAdapter_BackupResources(InstallationType iInstallationType) {
			// GetBackupDir chooses the folder from the installation type; the same path is
			// returned so the caller can move log files into it.
			string sBkDir = GetBackupDir(iInstallationType);

			// The start time of the whole operation is written as day/month/year with 24-hour
			// time, so every step of one run shares a single timestamp.
			OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
			OSP.BackupDir = sBkDir;
			// The backup path is saved to the registry before any copying.
			// OmniaElasticAdapter_UpdateActions later reads it back through
			// GetBackupDirFromRegistry to find the old settings files.
			OSP.SetBackupDirInRegistry();


			Log("---------------------------------------------------------------------------------------");
			//determines target/backup dir for backup job
			string srcAdapterDir = OSP.TargetDir + @"Microservices\" + "Adapters";
			string bkAdapterDir = sBkDir + @"\Microservices" + @"\" + "Adapters";

			//backup adapter ElasticAdapter
			string sourceDir = srcAdapterDir + @"\" + "ElasticAdapter";
			string destDir = bkAdapterDir + @"\" + "ElasticAdapter";
			// Only the ElasticAdapter subfolder is copied. Other adapters under Adapters are left
			// to their own backup methods.
			CopyDirectory(sourceDir, destDir);

			return sBkDir;
		}

		public void OmniaElasticAdapter_BackupBeforeUninstall() {
			// bNewInstall is fixed to false, so the nested log-file move below runs whenever a
			// backup is taken.
			bool bNewInstall = false;


			InstallationType iInstallationType = GetInstallationType(bNewInstall);
			// When no earlier install is detected, nothing is copied, and neither the registry
			// backup path nor the date is written.
			if (iInstallationType != InstallationType.NEW_INSTALLATION) {
				string sBkDir = OmniaElasticAdapter_BackupResources(iInstallationType);
				Log("************* End Backup **************");

				//move setup log file
				if (!bNewInstall) {
					string sInstallerPath = OSP.TargetDir + @"Installer" + @"\" + @"OmniaSetupElasticAdapterCustomActions";
					string wildCardSetupLog = string.Format("*_{0}", MS_ELA_ADAPTER_SETUP_PRODUCT_LOG);
					// The pattern "*_" plus the product log name moves every prefixed setup log
					// from the custom-actions folder into the backup folder, so the logs are kept
					// after uninstall deletes the installed folders.
					MoveFileTypeFromDirectory(sInstallerPath, sBkDir, wildCardSetupLog, true);
				}
			} else {
				Log("New installation - no backup to be performed");
			}
		}

		/// <summary>
		/// Writes only the last-update date to the registry. Unlike BackupResources, it leaves the
		/// backup path alone.
		/// </summary>
		public void OmniaElasticAdapter_SetUpdateInfo(bool bNewInstall) {
			InstallationType iInstallationType = GetInstallationType(bNewInstall);

			if (iInstallationType != InstallationType.NEW_INSTALLATION) {
				OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
				OSP.SetLastProductUpdateInRegistry();
			} else {
				Log("New installation - no update time will be inserted in the registry");
			}
		}

		private void OmniaElasticAdapter_UnregisterWinServices() {
			Log(string.Format("ElasticAdapter Services uninstall"));

			// UnregisterService receives the Installer folder under TargetDir together with the
			// service name "ElasticAdapter".
			string sPathIni = OSP.TargetDir + @"Installer";
			UnregisterService("ElasticAdapter", sPathIni);
		}
		private void OmniaElasticAdapter_RegisterWinServices() {
			Log(string.Format("ElasticAdapter Services Install"));

			string sPathIni = OSP.TargetDir + @"Installer";

			string omniaServicesTargetDir = OSP.TargetDir;

			//MICROSERVICES DIR
			string microserviceDir = omniaServicesTargetDir + @"Microservices";
			string adapterDir = microserviceDir + @"\Adapters";

			//ElasticAdapter
			string elasticAdapterDir = adapterDir + @"\ElasticAdapter";
			string elasticAdapterPath = elasticAdapterDir + @"\ElasticAdapter.exe";

			// The service is registered only when the executable exists, so a missing or failed
			// extraction skips registration without any error.
			if (System.IO.File.Exists(elasticAdapterPath)) {
				RegisterService("ElasticAdapter", "Omnia Microservice - ElasticAdapter", "Omnia Microservice ElasticAdapter Service", elasticAdapterPath);
				// Recovery defaults are applied right after registration, using the same service
				// name.
				RegisterService_SetRecoveryOptionsDefault("ElasticAdapter");
			}
		}

		/// <summary>
		/// Merges settings from an earlier install into newly installed JSON files. Both
		/// directories must exist; if either is missing, only a log line is written and nothing
		/// changes. The nested checks test the backup folder first, so when both are missing only
		/// the backup message is logged.
		/// </summary>
		public void UpdateFileConfigJsonElastic(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter) {
			if (System.IO.Directory.Exists(strIniBackupDirectory)) {
				if (System.IO.Directory.Exists(strIniTargetDirectory)) {

					try {
						FileConfigJsonDataParser iniParserAutomatic = new FileConfigJsonDataParser();
						// Compare reads the files matching strFilter in both folders. Its result
						// is logged and then used to copy backup data into the target files.
						FileConfigJsonDataCompareResults iniCompareResultsAutomatic = iniParserAutomatic.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

						Log(iniCompareResultsAutomatic.GetStringInfo());

						// The handler is attached after Compare and GetStringInfo have run, so
						// only events raised during the copy step reach HandleNotify_JsonLogEvent.
						iniCompareResultsAutomatic.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

						if (iniCompareResultsAutomatic != null) {
							iniCompareResultsAutomatic.CopyBackupDirDataToTargetDirData();
						}
					}
					catch (Exception errEx) {
						// Any exception from the compare or the copy is logged with its message
						// only. The install goes on with whatever state the target files are left
						// in.
						Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", errEx.Message));
					}
				}
				else {
					string logMsg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
					Log(logMsg);
				}
			}
			else {
				string logMsg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
				Log(logMsg);
			}
		}

		public void OmniaElasticAdapter_UpdateActions() {
			// The backup path comes from the registry value written by a backup step. If it cannot
			// be read, the run is taken as a new installation and no settings are merged.
			Log("Update actions");

			//get backup dir
			if (OSP.GetBackupDirFromRegistry()) {
				// A registry value that is present but blank or only whitespace counts as "not
				// defined".
				if (OSP.BackupDir.Trim() != string.Empty) {

					string elasticBkDir = OSP.BackupDir + @"\Microservices" + @"\Adapters";
					string elasticTargetDir = OSP.TargetDir + @"Microservices" + @"\Adapters";

					string elasticAdapterDir = elasticTargetDir + @"\ElasticAdapter";
					// The target and backup folders mirror each other under
					// Microservices\Adapters\ElasticAdapter, as laid out by
					// OmniaElasticAdapter_BackupResources.
					string elasticAdapterBkDir = elasticBkDir + @"\ElasticAdapter";

					//PARAMETER UPDATE IN FILE .JSON ELASTIC ADAPTER 
					UpdateFileConfigJsonElastic(elasticAdapterDir, elasticAdapterBkDir, "*settings.json");
				}
				else {
					Log("Backup directory not defined");
				}
			}
			else {
				Log("New installation - no update action will be performed");
			}
		}

		/// <summary>
		/// Fills every "*settings.json" file at any depth under strTargetDir by text replacement of
		/// placeholder constants with values held in OSP. A failure in one file is logged, and the
		/// loop moves on to the next file.
		/// </summary>
		private void OmniaElasticAdapter_SetFileJsonConfig(string strTargetDir) {

			// An empty path or a missing folder only produces a warning, so uninstalled components
			// do not stop the commit.
			if ((strTargetDir != string.Empty) && Directory.Exists(strTargetDir)) {
				string[] filePaths = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
				foreach (string filePath in filePaths) {

					try {
						Log(string.Format("Set {0} file", filePath));

						// The server name is replaced before the IP and instance tokens. Each
						// ReplaceInFile call works on the file as the earlier calls left it.
						ReplaceInFile(filePath, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
						// With no named SQL instance, the text "IP\\instance" is swapped for the
						// bare IP as one token. "\\\\" in C# is two backslashes, which is how JSON
						// escapes a single backslash. With a named instance, the IP and instance
						// tokens are replaced separately instead.
						if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
							ReplaceInFile(filePath, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
						else {
							ReplaceInFile(filePath, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
							ReplaceInFile(filePath, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
						}
						// Database names and the PostgreSQL address, port and database are also
						// replaced. Placeholders missing from a file stay untouched.
						ReplaceInFile(filePath, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
						ReplaceInFile(filePath, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

						ReplaceInFile(filePath, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
						ReplaceInFile(filePath, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
						ReplaceInFile(filePath, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

						Log(string.Format("End of the {0} file setting", filePath));
					}
					catch (Exception Ex) {
						// The full exception text, including the stack trace, is logged along with
						// the file path. Later files are still processed.
						string logMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", filePath, Ex.ToString());
						Log(logMsg);
					}
				}
			}
			else {
				Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
			}
		}

		/// <summary>
		/// Maps the ElasticAdapter install folder to the JSON placeholder step. It performs no file
		/// work itself.
		/// </summary>
		private void OmniaElasticAdapter_SetFileConfig() {
			//MICROSERVICES DIR
			string microserviceDir = OSP.TargetDir + @"Microservices";
			string adaptersDir = microserviceDir + @"\Adapters";

			//ElasticAdapter
			string elasticAdapterDir = adaptersDir + @"\ElasticAdapter";
			OmniaElasticAdapter_SetFileJsonConfig(elasticAdapterDir);
		}

		/// <summary>
		/// Placeholders are filled first, then the service is registered, and only then are values
		/// from the backup merged over the filled files. A fresh install without a backup path in
		/// the registry ends after registration.
		/// </summary>
		public void OmniaElasticAdapter_CommitActions() {
			OmniaElasticAdapter_SetFileConfig();
			OmniaElasticAdapter_RegisterWinServices();
			OmniaElasticAdapter_UpdateActions();
		}

		/// <summary>
		/// Deletes only the ElasticAdapter folder. Here "\Microservices" is appended with a leading
		/// backslash, unlike the install paths.
		/// </summary>
		public void OmniaElasticAdapter_DeleteWorkingDirectories() {
			//omnia services resources directory
			string microservicesWorkingDir = OSP.TargetDir + @"\Microservices";
			string microservicesAdaptersWorkingDir = microservicesWorkingDir + @"\Adapters";

			string microserviceElasticAdapterWorkingDir = microservicesAdaptersWorkingDir + @"\ElasticAdapter";

			//delete elastic adapter folders
			DeletePathRecursively(microserviceElasticAdapterWorkingDir, true);
		}

		/// <summary>
		/// The order matters. The backup must copy the folder before DeleteWorkingDirectories
		/// removes it, and the service is unregistered before its files are deleted.
		/// </summary>
		public void OmniaElasticAdapter_UninstallActions() {
			Log("---------------------------------------------------------------------------------------");
			Log("OMNIA Platform Installer - Omnia ElasticAdapter Uninstall actions START");

			OmniaElasticAdapter_BackupBeforeUninstall();
			OmniaElasticAdapter_UnregisterWinServices();
			OmniaElasticAdapter_DeleteWorkingDirectories();

			Log("OMNIA Platform Installer - Omnia ElasticAdapter Uninstall actions END");
			Log("---------------------------------------------------------------------------------------");
		}

		////////////////////////////////////////////////
		//CORE Extension Managers

		public bool OmniaCoreExtensionManagers_CheckUnzip(bool bShowMessageAndThrowException) {
			// Starts as true and turns false if any archive fails or an exception occurs. Archives
			// that are not present do not affect the result.
			bool bResult = true;

			// Services are unregistered before extraction begins, even if none of the archives
			// exist.
			OmniaCoreExtensionManagers_UnregisterWinServices();

			//Diversion Manager
			//EventPathSolver
			//California AIDService
			//User Manager Service
			//Polling Manager Service

			try {
				string omniaServicesTargetDir = OSP.TargetDir;

				//MICROSERVICES DIR
				string microserviceDir = omniaServicesTargetDir + @"\Microservices";
				// This method joins "\Microservices" with a leading backslash, while register and
				// config paths append "Microservices" directly.
				string coreDir = microserviceDir + @"\Core";

				//find compressed file in microsercvice dir
				string unzipDiversionManagerPath = coreDir + @"\DiversionManager.zip";
				string unzipEventPathSolverPath = coreDir + @"\EventPathSolver.zip";
				string unzipCaliforniaAIDService = coreDir + @"\CaliforniaAIDService.zip";
				string unzipUserManagerService = coreDir + @"\UserManagerService.zip";
				string unzipPollingManager = coreDir + @"\PollingManager.zip";

				// The five names here must match those in BackupResources, UnregisterWinServices,
				// RegisterWinServices, UpdateActions, SetFileConfig and DeleteWorkingDirectories.
				// Adding a manager means editing all of them.
				List<string> unzipList = new List<string>();
				unzipList.Add(unzipDiversionManagerPath);
				unzipList.Add(unzipEventPathSolverPath);
				unzipList.Add(unzipCaliforniaAIDService);
				unzipList.Add(unzipUserManagerService);
				unzipList.Add(unzipPollingManager);

				foreach (var sToUnzip in unzipList) {
					if (System.IO.File.Exists(sToUnzip)) {
						string sDir = System.IO.Path.GetDirectoryName(sToUnzip);

						// Each archive is extracted into its own folder (Core), next to the zip. A
						// failure is recorded and the loop continues, so later archives are still
						// tried.
						if (!UnZipFiles(sToUnzip, sDir, null, false)) {
							bResult = false;
						}
					}
				}
			}
			catch (Exception errEx) {
				// An exception stops the remaining archives and is reported the same way as an
				// extraction failure.
				bResult = false;
				string logMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", errEx.Message);
				Log(logMsg);
			}

			// When the flag is set and extraction failed, a message box is shown. InstallException
			// is then thrown, which makes the installer treat the custom action as failed.
			// Otherwise the result is only returned.
			if (bShowMessageAndThrowException && !bResult) {
				string title = "Warning";
				string message = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
				MessageBoxButtons buttons = MessageBoxButtons.OK;
				MessageBox.Show(message, title, buttons, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

				throw new InstallException(message);
			}

			return bResult;
		}

		/// <summary>
		/// Same steps as the ElasticAdapter backup: save the date and backup path to OSP and the
		/// registry, then copy each manager folder under Microservices\Core.
		/// </summary>
		public string OmniaCoreExtensionManagers_BackupResources(InstallationType iInstallationType) {
			string sBkDir = GetBackupDir(iInstallationType);

			OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
			OSP.BackupDir = sBkDir;
			OSP.SetBackupDirInRegistry();


			Log("---------------------------------------------------------------------------------------");
			//determines target/backup dir for backup job
			string coreTargetDir = OSP.TargetDir + @"Microservices\" + "Core";
			string coreBkDir = sBkDir + @"\Microservices" + @"\" + "Core";
			string srcSubDir;
			string destSubDir;

			// Only these five subfolders are copied. Other content under Core is not backed up.
			string[] directories = { "DiversionManager", "EventPathSolver", "CaliforniaAIDService", "UserManagerService", "PollingManager"};

			//back up Core Extension Managers
			foreach (string sDirEntry in directories) {
				srcSubDir = coreTargetDir + @"\" + sDirEntry;
				destSubDir = coreBkDir + @"\" + sDirEntry;

				// Each manager folder is copied to the matching path under the backup, giving the
				// mirrored layout that OmniaCoreExtensionManagers_UpdateActions expects.
				CopyDirectory(srcSubDir, destSubDir);
			}

			return sBkDir;
		}

		public void OmniaCoreExtensionManagers_BackupBeforeUninstall() {
			bool bNewInstall = false;

			// bNewInstall is false, so the log-file move below runs whenever a backup is taken.
			InstallationType iInstallationType = GetInstallationType(bNewInstall);
			if (iInstallationType != InstallationType.NEW_INSTALLATION) {
				string sBkDir = OmniaCoreExtensionManagers_BackupResources(iInstallationType);
				Log("************* End Backup **************");

				//move setup log file
				if (!bNewInstall) {
					string sInstallerPath = OSP.TargetDir + @"Installer" + @"\" + @"OmniaSetupCoreExtensionManagersCustomActions";
					string wildCardSetupLog = string.Format("*_{0}", MS_CORE_EXT_MANAGERS_SETUP_PRODUCT_LOG);
					// Moves the Core Extension Managers setup logs, matched by the "*_" prefix
					// pattern, into the backup folder.
					MoveFileTypeFromDirectory(sInstallerPath, sBkDir, wildCardSetupLog, true);
				}
			} else {
				Log("New installation - no backup to be performed");
			}
		}

		/// <summary>
		/// Writes the last-update date to the registry for any installation type other than new.
		/// </summary>
		public void OmniaCoreExtensionManagers_SetUpdateInfo(bool bNewInstall) {
			InstallationType iInstallationType = GetInstallationType(bNewInstall);

			if (iInstallationType != InstallationType.NEW_INSTALLATION) {
				OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
				OSP.SetLastProductUpdateInRegistry();
			} else {
				Log("New installation - no update time will be inserted in the registry");
			}
		}

		private void OmniaCoreExtensionManagers_UnregisterWinServices() {
			Log(string.Format("Core Managers Microservices uninstall"));

			// All five services are unregistered by name, using the Installer folder. No check is
			// made whether the executables exist.
			string sPathIni = OSP.TargetDir + @"Installer";
			UnregisterService("DiversionManager", sPathIni);
			UnregisterService("EventPathSolver", sPathIni);
			UnregisterService("CaliforniaAIDService", sPathIni);
			UnregisterService("UserManagerService", sPathIni);
			UnregisterService("PollingManager", sPathIni);
		}

		private void OmniaCoreExtensionManagers_RegisterWinServices() {
			Log(string.Format("Omnia Core Managers Services Install"));

			string sPathIni = OSP.TargetDir + @"Installer";

			string omniaServicesTargetDir = OSP.TargetDir;

			//MICROSERVICES DIR
			string microserviceDir = omniaServicesTargetDir + @"Microservices";
			string coreDir = microserviceDir + @"\Core";

			//Diversion Manager
			string diversionManagerDir = coreDir + @"\DiversionManager";
			string diversionManagerPath = diversionManagerDir + @"\DiversionManager.exe";

			// Each of the five services is registered only if its executable was extracted. The
			// name, display name, description and path are passed together, and recovery defaults
			// follow.
			if (System.IO.File.Exists(diversionManagerPath)) {
				RegisterService("DiversionManager", "Omnia Core Extension Managers - Diversion Manager", "Omnia Microservice for dievrsion management", diversionManagerPath);
				RegisterService_SetRecoveryOptionsDefault("DiversionManager");
			}

			//EventPathSolver
			string eventPathSolverDir = coreDir + @"\EventPathSolver";
			string eventPathSolverPath = eventPathSolverDir + @"\EventPathSolver.exe";

			if (System.IO.File.Exists(eventPathSolverPath)) {
				RegisterService("EventPathSolver", "Omnia Core Extension Managers - EventPathSolver", "Omnia Microservice for Event Path Solver", eventPathSolverPath);
				RegisterService_SetRecoveryOptionsDefault("EventPathSolver");
			}

			//California AIDService
			string californiaAIDServiceDir = coreDir + @"\CaliforniaAIDService";
			string californiaAIDServicePath = californiaAIDServiceDir + @"\CaliforniaAIDService.exe";

			if (System.IO.File.Exists(californiaAIDServicePath)) {
				RegisterService("CaliforniaAIDService", "Omnia Core Extension Managers - California AIDService", "Omnia Microservice for CaliforniaAIDService management", californiaAIDServicePath);
				RegisterService_SetRecoveryOptionsDefault("CaliforniaAIDService");
			}

			//User Manager Service
			string userManagerServiceDir = coreDir + @"\UserManagerService";
			string userManagerServicePath = userManagerServiceDir + @"\UserManagerService.exe";

			if (System.IO.File.Exists(userManagerServicePath)) {
				RegisterService("UserManagerService", "Omnia Core Extension Managers - UserManager Service ", "Omnia Microservice UserManager Service", userManagerServicePath);
				RegisterService_SetRecoveryOptionsDefault("UserManagerService");
			}

			//Polling Manager Service
			string pollingManagerDir = coreDir + @"\PollingManager";
			string pollingManagerPath = pollingManagerDir + @"\PollingManager.exe";

			if (System.IO.File.Exists(pollingManagerPath)) {
				RegisterService("PollingManager", "Omnia Core Extension Managers - Polling Manager", "Omnia Microservice Polling Manager", pollingManagerPath);
				RegisterService_SetRecoveryOptionsDefault("PollingManager");
			}
		}

		/// <summary>
		/// Works the same way as UpdateFileConfigJsonElastic: both folders must exist, the compare
		/// result is logged, and the log handler is attached before the backup-to-target copy.
		/// </summary>
		public void UpdateFileConfigJsonCEM(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter) {
			if (System.IO.Directory.Exists(strIniBackupDirectory)) {
				if (System.IO.Directory.Exists(strIniTargetDirectory)) {

					try {
						FileConfigJsonDataParser iniParserAutomatic = new FileConfigJsonDataParser();
						FileConfigJsonDataCompareResults iniCompareResultsAutomatic = iniParserAutomatic.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

						Log(iniCompareResultsAutomatic.GetStringInfo());

						// The handler is attached after the summary is logged, so only copy-step
						// events are forwarded.
						iniCompareResultsAutomatic.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

						if (iniCompareResultsAutomatic != null) {
							iniCompareResultsAutomatic.CopyBackupDirDataToTargetDirData();
						}
					}
					catch (Exception errEx) {
						// Errors are logged and not rethrown, so one failing manager does not stop
						// the merge for the others.
						Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", errEx.Message));
					}
				}
				else {
					string logMsg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
					Log(logMsg);
				}
			}
			else {
				string logMsg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
				Log(logMsg);
			}
		}

		public void OmniaCoreExtensionManagers_UpdateActions() {
			Log("Update actions");

			//get backup dir
			if (OSP.GetBackupDirFromRegistry()) {
				// A blank registry value skips all five merges and logs that the backup directory
				// is not defined.
				if (OSP.BackupDir.Trim() != string.Empty) {

					string coreBkDir = OSP.BackupDir + @"\Microservices" + @"\Core";
					string coreTargetDir = OSP.TargetDir + @"Microservices" + @"\Core";

					// Target and backup folders are built in pairs with the same subfolder names,
					// matching the layout written by OmniaCoreExtensionManagers_BackupResources.
					string diversionManagerDir = coreTargetDir + @"\DiversionManager";
					string eventPathSolverDir = coreTargetDir + @"\EventPathSolver";
					string californiaAIDServiceDir = coreTargetDir + @"\CaliforniaAIDService";
					string userManagerServiceDir = coreTargetDir + @"\UserManagerService";
					string pollingManagerDir = coreTargetDir + @"\PollingManager";

					string diversionManagerBkDir = coreBkDir + @"\DiversionManager";
					string eventPathSolverBkDir = coreBkDir + @"\EventPathSolver";
					string californiaAIDServiceBkDir = coreBkDir + @"\CaliforniaAIDService";
					string userManagerServiceBkDir = coreBkDir + @"\UserManagerService";
					string pollingManagerBkDir = coreBkDir + @"\PollingManager";

					//PARAMETER UPDATE IN FILE .JSON CAM
					UpdateFileConfigJsonCM(diversionManagerDir, diversionManagerBkDir, "*settings.json");
					// Each manager is merged separately with the "*settings.json" filter, so a
					// missing folder for one manager only logs that path.
					UpdateFileConfigJsonCM(eventPathSolverDir, eventPathSolverBkDir, "*settings.json");
					UpdateFileConfigJsonCM(californiaAIDServiceDir, californiaAIDServiceBkDir, "*settings.json");
					UpdateFileConfigJsonCM(userManagerServiceDir, userManagerServiceBkDir, "*settings.json");
					UpdateFileConfigJsonCM(pollingManagerDir, pollingManagerBkDir, "*settings.json");

				}
				else {
					Log("Backup directory not defined");
				}
			}
			else {
				Log("New installation - no update action will be performed");
			}
		}

		/// <summary>
		/// Replaces the same database placeholders as the ElasticAdapter version and adds Redis,
		/// broker and Omnia server REST interface values. A failure is logged per file, and the
		/// loop continues.
		/// </summary>
		private void OmniaCoreExtensionManagers_SetFileJsonConfig(string strTargetDir) {

			if ((strTargetDir != string.Empty) && Directory.Exists(strTargetDir)) {
				// AllDirectories picks up settings files in nested subfolders as well as at the
				// top level.
				string[] filePaths = Directory.GetFiles(strTargetDir, "*settings.json", SearchOption.AllDirectories);
				foreach (string filePath in filePaths) {

					try {
						Log(string.Format("Set {0} file", filePath));

						ReplaceInFile(filePath, DEFAULT_DB_SERVER_NAME, OSP.DBServerName);
						// With no named SQL instance, the escaped "IP\\instance" text collapses to
						// the bare IP. Otherwise the IP and instance are written as two separate
						// tokens.
						if (string.IsNullOrEmpty(OSP.SqlServerInstanceName))
							ReplaceInFile(filePath, DEFAULT_DB_SERVER_IP + "\\\\" + DEFAULT_DB_INSTANCE, OSP.DBServerIP);
						else {
							ReplaceInFile(filePath, DEFAULT_DB_SERVER_IP, OSP.DBServerIP);
							ReplaceInFile(filePath, DEFAULT_DB_INSTANCE, OSP.SqlServerInstanceName);
						}
						ReplaceInFile(filePath, DEFAULT_OMN_SERVER_NAME, OSP.OmniaDBName);
						ReplaceInFile(filePath, DEFAULT_MST_SERVER_NAME, OSP.MisticDBName);

						ReplaceInFile(filePath, DEFAULT_NEO_SERVER_IP, OSP.PostGreSQLServerIP);
						ReplaceInFile(filePath, DEFAULT_NEO_SERVER_PORT, OSP.PostGreSQLServerPort);
						ReplaceInFile(filePath, DEFAULT_NEO_SERVER_NAME, OSP.PostGreSQLDBName);

						// The broker server type, broker IP, Redis IP and REST interface IP are
						// replaced only in Core Extension Managers files.
						ReplaceInFile(filePath, DEFAULT_REDIS_IP, OSP.RedisIP);
						ReplaceInFile(filePath, DEFAULT_BRK_SERVER_TYPE, OSP.BrokerServerType);
						ReplaceInFile(filePath, DEFAULT_BRK_SERVER_IP, OSP.BrokerServerIP);
						ReplaceInFile(filePath, DEFAULT_OMNIASERVER_RESTIF_IP, OSP.OmniaServerRestInterfaceIP);

						Log(string.Format("End of the {0} file setting", filePath));
					}
					catch (Exception Ex) {
						string logMsg = string.Format("###ERROR: setting .json files - Path: {0} Error Details: {1}", filePath, Ex.ToString());
						Log(logMsg);
					}

				}
			}
			else {
				Log(string.Format("###WARNING: {0} folders not present", strTargetDir));
			}
		}

		/// <summary>
		/// Runs the placeholder step on each of the five manager folders in turn. A missing folder
		/// logs a warning and the rest still run.
		/// </summary>
		private void OmniaCoreExtensionManagers_SetFileConfig() {
			//MICROSERVICES DIR
			string microserviceDir = OSP.TargetDir + @"Microservices";
			string coreDir = microserviceDir + @"\Core";

			//Diversion Manager
			string diversionManagerDir = coreDir + @"\DiversionManager";
			string eventPathSolverDir = coreDir + @"\EventPathSolver";
			string californiaAIDServiceDir = coreDir + @"\CaliforniaAIDService";
			string userManagerServiceDir = coreDir + @"\UserManagerService";
			string pollingManagerDir = coreDir + @"\PollingManager";

			OmniaCoreExtensionManagers_SetFileJsonConfig(diversionManagerDir);
			OmniaCoreExtensionManagers_SetFileJsonConfig(eventPathSolverDir);
			OmniaCoreExtensionManagers_SetFileJsonConfig(californiaAIDServiceDir);
			OmniaCoreExtensionManagers_SetFileJsonConfig(userManagerServiceDir);
			OmniaCoreExtensionManagers_SetFileJsonConfig(pollingManagerDir);
		}

		/// <summary>
		/// Placeholders are filled, services are registered, and backed-up values are merged last,
		/// so merged values override freshly filled ones wherever the merge writes.
		/// </summary>
		public void OmniaCoreExtensionManagers_CommitActions() {
			OmniaCoreExtensionManagers_SetFileConfig();
			OmniaCoreExtensionManagers_RegisterWinServices();
			OmniaCoreExtensionManagers_UpdateActions();
		}

		public void OmniaCoreExtensionManagers_DeleteWorkingDirectories() {

			//omnia services resources directory
			string microservicesWorkingDir = OSP.TargetDir + @"\Microservices";
			// Both variables hold the same path; only the second is used to build the folders to
			// delete.
			string omniaServicesWorkingDir = OSP.TargetDir + @"\Microservices";
			// Only the five manager folders are deleted. The Core folder and any zip files in it
			// are left alone.
			string diversionManagerWorkingDir = omniaServicesWorkingDir + @"\Core\DiversionManager";
			string eventPathSolverWorkingDir = omniaServicesWorkingDir + @"\Core\EventPathSolver";
			string californiaAIDServiceWorkingDir = omniaServicesWorkingDir + @"\Core\CaliforniaAIDService";
			string userManagerServiceWorkingDir = omniaServicesWorkingDir + @"\Core\UserManagerService";
			string pollingManagerWorkingDir = omniaServicesWorkingDir + @"\Core\PollingManager";

			//delete diversion Manager folders
			DeletePathRecursively(diversionManagerWorkingDir, true);
			DeletePathRecursively(eventPathSolverWorkingDir, true);
			DeletePathRecursively(californiaAIDServiceWorkingDir, true);
			DeletePathRecursively(userManagerServiceWorkingDir, true);
			DeletePathRecursively(pollingManagerWorkingDir, true);
		}

		/// <summary>
		/// Backup comes before unregistration and deletion, so the folders still exist when they
		/// are copied.
		/// </summary>
		public void OmniaCoreExtensionManagers_UninstallActions() {
			Log("---------------------------------------------------------------------------------------");
			Log("OMNIA Platform Installer - Omnia CoreExtensionManagers Uninstall actions START");

			OmniaCoreExtensionManagers_BackupBeforeUninstall();
			OmniaCoreExtensionManagers_UnregisterWinServices();
			OmniaCoreExtensionManagers_DeleteWorkingDirectories();

			Log("OMNIA Platform Installer - Omnia CoreExtensionManagers Uninstall actions END");
			Log("---------------------------------------------------------------------------------------");
		}

		////////////////////////////////////////////////
		//TomTomIntermediateTrafficAdapter

		public bool OmniaTomTomIntermediateTrafficAdapter_CheckUnzip(bool bShowMessageAndThrowException) {
			// Follows the same extraction rules as the Core version, but with a single archive
			// under Adapters.
			bool bResult = true;

			// The service is unregistered before the archive is extracted, whether or not the zip
			// exists.
			OmniaTomTomIntermediateTrafficAdapter_UnregisterWinServices();

			//TomTomIntermediateTrafficAdapter

			try {
				string omniaServicesTargetDir = OSP.TargetDir;

				//MICROSERVICES DIR
				string microserviceDir = omniaServicesTargetDir + @"\Microservices";
				// The variable is named coreDir but holds the Adapters folder, where the archive
				// is placed.
				string coreDir = microserviceDir + @"\Adapters";

				//find compressed file in microsercvice dir
				string unzipTomtomIntTrafficAdapterPath = coreDir + @"\TomTomIntermediateTrafficAdapter.zip";


				// A single-item list keeps the same loop as the multi-archive version, so more
				// archives can be added here.
				List<string> unzipList = new List<string>();
				unzipList.Add(unzipTomtomIntTrafficAdapterPath);

				foreach (var sToUnzip in unzipList) {
					if (System.IO.File.Exists(sToUnzip)) {
						string sDir = System.IO.Path.GetDirectoryName(sToUnzip);

						// The archive is extracted into Adapters. A false return marks the method
						// as failed.
						if (!UnZipFiles(sToUnzip, sDir, null, false)) {
							bResult = false;
						}
					}
				}
			}
			catch (Exception errEx) {
				bResult = false;
				string logMsg = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", errEx.Message);
				Log(logMsg);
			}

			// If extraction failed and the flag is set, a message box is shown and
			// InstallException aborts the custom action.
			if (bShowMessageAndThrowException && !bResult) {
				string title = "Warning";
				string message = string.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);
				MessageBoxButtons buttons = MessageBoxButtons.OK;
				MessageBox.Show(message, title, buttons, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

				throw new InstallException(message);
			}

			return bResult;
		}

		/// <summary>
		/// Saves the date and backup path, then copies only the TomTomIntermediateTrafficAdapter
		/// folder under Microservices\Adapters.
		/// </summary>
		public string OmniaTomTomIntermediateTrafficAdapter_BackupResources(InstallationType iInstallationType) {
			string sBkDir = GetBackupDir(iInstallationType);

			OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
			OSP.BackupDir = sBkDir;
			// The registry value written here is what
			// OmniaTomTomIntermediateTrafficAdapter_UpdateActions reads to find the old settings.
			OSP.SetBackupDirInRegistry();


			Log("---------------------------------------------------------------------------------------");
			//determines target/backup dir for backup job
			string srcAdapterDir = OSP.TargetDir + @"Microservices\" + "Adapters";
			string bkAdapterDir = sBkDir + @"\Microservices" + @"\" + "Adapters";

			//backup adapter TomTomIntermediateTrafficAdapter
			string sourceDir = srcAdapterDir + @"\" + "TomTomIntermediateTrafficAdapter";
			string destDir = bkAdapterDir + @"\" + "TomTomIntermediateTrafficAdapter";
			CopyDirectory(sourceDir, destDir);

			return sBkDir;
		}

		public void OmniaTomTomIntermediateTrafficAdapter_BackupBeforeUninstall() {
			bool bNewInstall = false;

			// bNewInstall is false, so setup logs are moved whenever a backup is taken.
			InstallationType iInstallationType = GetInstallationType(bNewInstall);
			if (iInstallationType != InstallationType.NEW_INSTALLATION) {
				string sBkDir = OmniaTomTomIntermediateTrafficAdapter_BackupResources(iInstallationType);
				Log("************* End Backup **************");

				//move setup log file
				if (!bNewInstall) {
					string sInstallerPath = OSP.TargetDir + @"Installer" + @"\" + @"OmniaSetupTomTomIntTrafficAdapterCustomActions";
					string wildCardSetupLog = string.Format("*_{0}", MS_TTIT_ADAPTER_SETUP_PRODUCT_LOG);
					// Moves this adapter's setup logs, matched by the "*_" prefix pattern, from
					// its custom-actions folder into the backup folder.
					MoveFileTypeFromDirectory(sInstallerPath, sBkDir, wildCardSetupLog, true);
				}
			} else {
				Log("New installation - no backup to be performed");
			}
		}

		/// <summary>
		/// Writes the last-update date to the registry for any installation type other than new.
		/// </summary>
		public void OmniaTomTomIntermediateTrafficAdapter_SetUpdateInfo(bool bNewInstall) {
			InstallationType iInstallationType = GetInstallationType(bNewInstall);

			if (iInstallationType != InstallationType.NEW_INSTALLATION) {
				OSP.LastProductUpdateDate = _dtStartOperation.ToString("dd/MM/yyyy HH:mm:ss");
				OSP.SetLastProductUpdateInRegistry();
			} else {
				Log("New installation - no update time will be inserted in the registry");
			}
		}

		private void OmniaTomTomIntermediateTrafficAdapter_UnregisterWinServices() {
			Log(string.Format("Acyclica Adapter Microservices uninstall"));

			// Unregisters by the service name "TomTomIntermediateTrafficAdapter", which is also
			// the name used for registration.
			string sPathIni = OSP.TargetDir + @"Installer";
			UnregisterService("TomTomIntermediateTrafficAdapter", sPathIni);
		}
		private void OmniaTomTomIntermediateTrafficAdapter_RegisterWinServices() {
			Log(string.Format("Omnia Acyclica Adapter Services Install"));

			string sPathIni = OSP.TargetDir + @"Installer";

			string omniaServicesTargetDir = OSP.TargetDir;

			//MICROSERVICES DIR
			string microserviceDir = omniaServicesTargetDir + @"Microservices";
			string adapterDir = microserviceDir + @"\Adapters";

			//TomTomIntermediateTrafficAdapter
			string elasticAdapterDir = adapterDir + @"\TomTomIntermediateTrafficAdapter";
			string elasticAdapterPath = elasticAdapterDir + @"\TomTomIntermediateTrafficAdapter.exe";

			// The variables are named elasticAdapter but point to
			// TomTomIntermediateTrafficAdapter.exe. Registration happens only if that file exists.
			if (System.IO.File.Exists(elasticAdapterPath)) {
				RegisterService("TomTomIntermediateTrafficAdapter", "Omnia Microservice - TomTomIntermediateTrafficAdapter", "Omnia Microservice TomTomIntermediateTrafficAdapter Service", elasticAdapterPath);
				RegisterService_SetRecoveryOptionsDefault("TomTomIntermediateTrafficAdapter");
			}
		}

		/// <summary>
		/// Follows the same merge rules as the other UpdateFileConfigJson methods: both folders
		/// must exist, and errors are logged, not thrown.
		/// </summary>
		public void UpdateFileConfigJsonTomTomIntermediateTraffic(string strIniTargetDirectory, string strIniBackupDirectory, string strFilter) {
			if (System.IO.Directory.Exists(strIniBackupDirectory)) {
				if (System.IO.Directory.Exists(strIniTargetDirectory)) {

					try {
						FileConfigJsonDataParser iniParserAutomatic = new FileConfigJsonDataParser();
						FileConfigJsonDataCompareResults iniCompareResultsAutomatic = iniParserAutomatic.Compare(strIniTargetDirectory, strIniBackupDirectory, strFilter);

						Log(iniCompareResultsAutomatic.GetStringInfo());

						// Attached after the summary log, so only copy-step events reach
						// HandleNotify_JsonLogEvent.
						iniCompareResultsAutomatic.NotifyLogEvent += new NotifyConfigJsonLogEventHandler(HandleNotify_JsonLogEvent);

						if (iniCompareResultsAutomatic != null) {
							iniCompareResultsAutomatic.CopyBackupDirDataToTargetDirData();
						}
					}
					catch (Exception errEx) {
						Log(string.Format("###ERROR: Comparing .json files - Error Details: {0}", errEx.Message));
					}
				}
				else {
					string logMsg = string.Format("Target directory NOT FOUND - Path: {0}", strIniTargetDirectory);
					Log(logMsg);
				}
			}
			else {
				string logMsg = string.Format("Backup directory NOT FOUND - Path: {0}", strIniBackupDirectory);
				Log(logMsg);
			}
		}

		/// <summary>
		/// Reads the backup path from the registry. If it is missing, the run is a new install and
		/// nothing is merged. If it is blank, the method logs that and stops.
		/// </summary>
		public void OmniaTomTomIntermediateTrafficAdapter_UpdateActions() {
			Log("Update actions");

			//get backup dir
			if (OSP.GetBackupDirFromRegistry()) {
				if (OSP.BackupDir.Trim() != string.Empty) {

					// Backup and target paths mirror each other under
					// Microservices\Adapters\TomTomIntermediateTrafficAdapter, so each backed-up
					// settings file is compared with its newly installed counterpart.
					string adapterBkDir = OSP.BackupDir + @"\Microservices" + @"\Adapters";
					string adapterTargetDir = OSP.TargetDir + @"Microservices" + @"\Adapters";

					string ttitAdapterDir = adapterTargetDir + @"\TomTomIntermediateTrafficAdapter";
					string ttitAdapterBkDir = adapterBkDir + @"\TomTomIntermediateTrafficAdapter";
					
					//PARAMETER UPDATE IN FILE .JSON TomTomIntermediateTrafficAdapter
					UpdateFileConfigJsonTomTomIntermediateTraffic(ttitAdapterDir, ttitAdapterBkDir, "*settings.json");
				}
				else {
					Log("Backup directory not defined");
				}
			}
			else {
				Log("New installation - no update action will be performed");
			}
		}
	}
}
