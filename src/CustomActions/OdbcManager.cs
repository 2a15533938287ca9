/*
 * Adds an ODBC data source that points at an Access .mdb file. It calls SQLConfigDataSourceW from
 * odbccp32 with ODBC_ADD_DSN and no parent window. If the call returns false or throws, it records
 * ERROR_CREATE_DSN_TO_DB with the DSN name and fires a GUI error notification carrying the
 * prefixed error string.
 */
using System;
using System.Runtime.InteropServices;

namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    /// <summary>
    /// ODBC user DSN, through the ODBC installer API (odbccp32)
    /// </summary>
    public class OdbcManager : ErrorInfoSupport
    {
        private const int ODBC_ADD_DSN = 1;
        private const string ACCESS_DRIVER = "Microsoft Access Driver (*.mdb)";

        [DllImport("odbccp32", CharSet = CharSet.Unicode, EntryPoint = "SQLConfigDataSourceW")]
        private static extern bool SQLConfigDataSource(IntPtr hwndParent, int fRequest, string lpszDriver, string lpszAttributes);

        // DSN utente verso un database Access (.mdb)
        public void AccessDSN_Add(string strDsnName, string strMdbPath)
        {
            // The attributes form a list of key=value pairs, each ending in a null character, with
            // one more null ending the list. For example, DSN=X\0DBQ=C:\d.mdb\0\0.
            string strAttributes = string.Format("DSN={0}\0DBQ={1}\0\0", strDsnName, strMdbPath);
            try
            {
                if (SQLConfigDataSource(IntPtr.Zero, ODBC_ADD_DSN, ACCESS_DRIVER, strAttributes))
                {
                    return;
                }
                SetErrorInfo(ERROR_CREATE_DSN_TO_DB, strDsnName);
            }
            catch (Exception ex)
            {
                SetErrorInfo(ERROR_CREATE_DSN_TO_DB, ex, strDsnName);
            }
            FireNotifyGuiEvent("odbcmanager", "error", LastErrorCodePrefixString, "Error");
        }
    }
}
