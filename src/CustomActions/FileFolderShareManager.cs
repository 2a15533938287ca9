/*
 * Creates and deletes Windows shares by running the net share command. Failures are reported
 * through the inherited error info and logged to the owner's log file. Both public methods build
 * the command arguments and hand them to RunNetShare. RunNetShare logs the command, runs it
 * through SetupTools.RunWindowsTool, and on failure records the given error code together with the
 * tool's output.
 */
using System;
using System.Text;

namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    /// <summary>
    /// Windows shared folders, through net share; errors go to the owner's log file
    /// </summary>
    public class FileFolderShareManager : ErrorInfoSupport
    {
        /// <summary>
        /// Only the owner's log file name is copied. Errors are recorded on this instance.
        /// </summary>
        public FileFolderShareManager(ErrorInfoSupport owner) : base()
        {
            _strFileLog = owner.FileLog;
        }

        private bool RunNetShare(string strArguments, int iError, string strInfo)
        {
            string strOutput;
            Log(string.Format("net share {0}", strArguments));
            if (SetupTools.RunWindowsTool("net", "share " + strArguments, out strOutput))
            {
                return true;
            }
            // The error text joins the caller's description with whatever the tool printed, so the
            // net message ends up in the log line written next.
            SetErrorInfo(iError, string.Format("{0} - {1}", strInfo, strOutput));
            Log(LastErrorCodePrefixString);
            return false;
        }

        public bool ShareFolder(string strPath, string strShareName, string strShareDescr, string strPathSharing,
                                string strAccountFullControl, string strAccountReadOnly)
        {
            StringBuilder sbArgs = new StringBuilder();
            // For share name DATA on D:\ with remark R and full-control account EVERYONE, the
            // arguments become "DATA"="D:\" /REMARK:"R" /GRANT:"EVERYONE",FULL. An empty account
            // name adds no /GRANT option.
            sbArgs.AppendFormat("\"{0}\"=\"{1}\" /REMARK:\"{2}\"", strShareName, strPath, strShareDescr);
            if (strAccountFullControl != string.Empty) sbArgs.AppendFormat(" /GRANT:\"{0}\",FULL", strAccountFullControl);
            if (strAccountReadOnly != string.Empty) sbArgs.AppendFormat(" /GRANT:\"{0}\",READ", strAccountReadOnly);
            return RunNetShare(sbArgs.ToString(), ERROR_CREATE_SHARE_FOLDER, string.Format("{0} Path: {1}", strShareName, strPath));
        }

        public void DeleteSharedFolder(string strPath, string strShareName)
        {
            // The result is discarded, so a failure shows only in the error info and the log. /y
            // answers net's confirmation prompt so the command does not wait for input.
            RunNetShare(string.Format("\"{0}\" /delete /y", strShareName), ERROR_DELETE_SHARE_FOLDER, string.Format("{0} Path: {1}", strShareName, strPath));
        }
    }
}
