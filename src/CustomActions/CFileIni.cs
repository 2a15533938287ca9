/*
 * Reads and writes values in one INI file through the Win32 private-profile functions, passing the
 * public path field to kernel32 on every call. Each write is followed by a Log call naming the
 * path, section, key and value. Reads return strings, ints, bools or floats and mostly fall back
 * to a caller default when a key is missing or unusable. Logging and error recording come from the
 * ErrorInfoSupport base, which the constructors set up with ApplicationIdCode and an optional log
 * file name.
 */
using System;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Elvovia.Setup.ClassLibraries.CustomActions
{
    public class CFileIni : ErrorInfoSupport
    {
        /// <summary>
        /// Changing this redirects every later read, write and FileExist check to the new file.
        /// </summary>
        public string path;

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
        private static extern int GetPrivateProfileInt( string section, string key, int iDefault, string filePath);

        //Property: return true if file information exist
        public bool FileExist
        {
            get
            {
                // File.Exists returns false rather than throwing for a null, empty or inaccessible
                // path.
                return System.IO.File.Exists(path);
            }
        }

        //Constructor:
        public CFileIni(string INIPath)
        {
            ApplicationIdCode = 1;
            path = INIPath;
            // With no log file name given, _strFileLog is set to empty rather than left null.
            _strFileLog = string.Empty;
        }

        //Constructor:
        public CFileIni(string INIPath, string strFileLog)
        {
            ApplicationIdCode = 1;
            path = INIPath;
            _strFileLog = strFileLog;
        }

        //Method: Write INI file
        public void IniWriteValueString(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);

            Log(string.Format("Write INI file: {0} Section: {1} Key: {2} Value: {3}", 
                path, Section, Key, Value));
        }

        //Method: Read INI file
        public string IniReadValueString(string Section, string Key)
        {
            // With a 255-character buffer, GetPrivateProfileString copies at most 254 characters,
            // so longer values come back truncated; a missing key yields "".
            StringBuilder temp = new StringBuilder(255);
            
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);

            return temp.ToString();
        }

        //Method: Read INI file - return default if section key doesn't exist
        public string IniReadValueString(string Section, string Key, string strDefault)
        {
            string strReturnValue = strDefault;
            StringBuilder temp = new StringBuilder(255);
            
            // A missing key copies strDefault into the buffer, so the initial value of
            // strReturnValue is always replaced.
            GetPrivateProfileString(Section, Key, strDefault, temp, 255, this.path);
            strReturnValue = temp.ToString();
            return strReturnValue;
        }

        //Method: Read INI file
        public int IniReadValueInt(string Section, string Key,  int iDefault)
        {
            // GetPrivateProfileInt returns iDefault when the section or key is missing.
            int intReturnValue = GetPrivateProfileInt(Section, Key, iDefault, this.path);

            return intReturnValue;
        }

        //Method: Read INI file  
        public bool IniReadValueBool(string Section, string Key, bool bDefault)
        {
            bool bReturnValue = bDefault;

            // -1 marks a missing key. Only 1 and 0 override bDefault, so a value of "5" or an
            // absent key returns bDefault.
            int iValue = GetPrivateProfileInt(Section, Key, -1, this.path);
            if (iValue == 1)
            {
                bReturnValue = true;
            }
            else if (iValue == 0)
            {
                bReturnValue = false;
            }
            return bReturnValue;
        }

        //Method: Read INI file    
        public float IniReadValueFloat(string Section, string Key, float fDefault)
        {
            float fReturnValue = fDefault;
            StringBuilder temp = new StringBuilder(255);
            
            // The empty default lets the check below treat a missing or empty value as keep
            // fDefault, with no error recorded.
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            if (temp.ToString() != string.Empty)
            {
                try
                {
                    // The comma becomes a dot, so a value written as "3,5" parses as 3.5 under the
                    // invariant culture.
                    string strReturnValue = temp.ToString().Replace(",", ".");
                    fReturnValue = (float)Convert.ToDouble(strReturnValue, CultureInfo.InvariantCulture);
                }
                catch (Exception err)
                {
                    string strInfo = string.Format("Section: {0} Key: {1} File: {2}", Section, Key, path);
                    // On a parse failure, the error is recorded with the section, key and file,
                    // and fDefault is returned unchanged.
                    SetErrorInfo(ERROR_READ_INI_FLOAT_VALUE, err, strInfo);
                }
            }
            return fReturnValue;
        }
    }
}
