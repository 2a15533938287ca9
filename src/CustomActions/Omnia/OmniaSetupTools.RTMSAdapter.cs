/*
 * Holds only the install-time check for the RTMSAdapter microservice. It unregisters the existing
 * service, then expands Microservices\Adapters\RTMSAdapter.zip in place when the zip is present.
 * The result is reported either as a boolean or, when the caller asks, as a message box followed
 * by an InstallException.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Security.Principal;
using System.Windows.Forms;
using Elvovia.Setup.ClassLibraries.FileJsonParser;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        #region OmniaRTMSAdapter Source Code

        #region OmniaRTMSAdapter_Install Methods

        /// <summary>
        /// Returns true unless the zip exists and fails to extract, or an exception is thrown. A
        /// missing zip counts as success. The service is unregistered first.
        /// </summary>
        public bool OmniaRTMSAdapter_CheckUnzip(bool bShowMessageAndThrowException)
        {
            bool bRESULT = true;

            //  Uninstall Services - Retrocompatibility
            OmniaRTMSAdapter_UnregisterWinServices();

            // UNZIP Microservices (Backup procedure moves back .zip file)
            try
            {
                //*****************************
                String sTargetDir = OSP.TargetDir + "\\Microservices";
                //*****************************
                // Microservices
                String sMicroservices = OSP.TargetDir + "\\Microservices";

                // Microservices
                // Adapters
                String sRTMSAdapterZip = sMicroservices + @"\Adapters\RTMSAdapter.zip";

                // A single archive is listed. It unpacks into its own folder,
                // Microservices\Adapters, and a failure only clears bRESULT.
                List<string> lstZipFilesPath = new List<String>();
                lstZipFilesPath.Add(sRTMSAdapterZip);

                foreach (String zipFilePath in lstZipFilesPath)
                {
                    if (File.Exists(zipFilePath))
                    {
                        // **********
                        // CALL: UNZIP
                        // **********
                        if (!UnZipFiles(zipFilePath, Path.GetDirectoryName(zipFilePath), null, false))
                        {
                            bRESULT = false;
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                bRESULT = false;
                //*****************************
                String strLog = string.Format("###ERROR: CheckUnzip FAILED - Error Details: {0}", oException.Message);
                // **********
                // CALL: LOG
                // **********
                Log(strLog);
            }

            // With the flag set, failure never returns false: a message box is shown and
            // InstallException is thrown. An exception inside the try block is logged by message
            // only and follows this same path.
            if ((bShowMessageAndThrowException) && (!bRESULT))
            {
                string strMessageXXXMS =
                        String.Format("Unzip microservices failed!", OSP.AppServerName, OSP.AppServerIP);

                MessageBox.Show(strMessageXXXMS, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                throw new InstallException(strMessageXXXMS);
            }

            return bRESULT;
        }
        #endregion //OmniaRTMSAdapter_Install Methods
        #endregion // OmniaRTMSAdapter Source Code
    }
}
