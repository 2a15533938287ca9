using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IniParser.Model;
using IniParser.Model.Configuration;
using IniParser.Parser;

namespace Elvovia.Setup.ClassLibraries.FileIniParser
{
    public delegate void NotifyIniLogEventHandler(object sender, NotifyIniLogEventArgs e);

    public class NotifyIniLogEventArgs : EventArgs
    {
        public string strLog;

        public NotifyIniLogEventArgs(string strLog)
        {
            this.strLog = strLog;
        }
    }

    public class FileIniDataParserBaseConfiguration
    {
        public bool SkipInvalidLines { get; set; }
        public bool AllowDuplicateSections { get; set; }
        public bool AllowDuplicateKeys { get; set; }
    }

    public class FileIniDataParserDefaultConfiguration : FileIniDataParserBaseConfiguration
    {
        public FileIniDataParserDefaultConfiguration()
        {
            SkipInvalidLines = false;
            AllowDuplicateSections = false;
            AllowDuplicateKeys = false;
        }
    }

    public class FileIniDataParser
    {
        private FileIniDataParserBaseConfiguration _configuration;

        //Constructor:
        public FileIniDataParser(FileIniDataParserBaseConfiguration configuration)
        {
            _configuration = configuration;
        }

        //Method: compare the *.ini files of the target tree with the same files of the backup tree
        public FileIniDataCompareResults Compare(string strTargetDirectory, string strBackupDirectory)
        {
            return new FileIniDataCompareResults(strTargetDirectory, strBackupDirectory, "*.ini", _configuration);
        }
    }

    public class FileIniDataCompareResults
    {
        public event NotifyIniLogEventHandler NotifyLogEvent;

        private string _strTargetDirectory;
        private string _strBackupDirectory;
        private string _strFilter;
        private IniParserConfiguration _parserConfiguration;
        private List<IniFilePair> _filePairs = new List<IniFilePair>();
        private List<string> _targetFilesWithoutBackup = new List<string>();

        // Coppia di file: nuovo (target) e precedente (backup)
        private class IniFilePair
        {
            public string strTargetFile;
            public string strBackupFile;
            public string strError = string.Empty;
            public IniData targetData;
            public Encoding targetEncoding;
            public bool bCopied;
            public List<IniSettingDiff> differences = new List<IniSettingDiff>();
            public List<IniSettingDiff> onlyInBackup = new List<IniSettingDiff>();
            public List<IniSettingDiff> onlyInTarget = new List<IniSettingDiff>();
        }

        // Singola chiave per sezione ("" = chiavi fuori sezione)
        private class IniSettingDiff
        {
            public string strSection;
            public string strKey;
            public string strBackupValue;
            public string strTargetValue;

            public string Name
            {
                get { return string.Format("[{0}] {1}", strSection, strKey); }
            }
        }

        internal FileIniDataCompareResults(string strTargetDirectory, string strBackupDirectory, string strFilter, FileIniDataParserBaseConfiguration configuration)
        {
            _strTargetDirectory = strTargetDirectory;
            _strBackupDirectory = strBackupDirectory;
            _strFilter = strFilter;

            _parserConfiguration = new IniParserConfiguration();
            if (configuration != null)
            {
                _parserConfiguration.SkipInvalidLines = configuration.SkipInvalidLines;
                _parserConfiguration.AllowDuplicateSections = configuration.AllowDuplicateSections;
                _parserConfiguration.AllowDuplicateKeys = configuration.AllowDuplicateKeys;
            }

            if (!Directory.Exists(strTargetDirectory) || !Directory.Exists(strBackupDirectory))
            {
                return;
            }

            string strTargetRoot = Path.GetFullPath(strTargetDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string[] targetFiles = Directory.GetFiles(strTargetRoot, strFilter, SearchOption.AllDirectories);
            Array.Sort(targetFiles, StringComparer.OrdinalIgnoreCase);

            foreach (string strTargetFile in targetFiles)
            {
                string strRelative = strTargetFile.Substring(strTargetRoot.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string strBackupFile = Path.Combine(strBackupDirectory, strRelative);
                if (!File.Exists(strBackupFile))
                {
                    _targetFilesWithoutBackup.Add(strTargetFile);
                    continue;
                }

                IniFilePair pair = new IniFilePair();
                pair.strTargetFile = strTargetFile;
                pair.strBackupFile = strBackupFile;
                _filePairs.Add(pair);

                try
                {
                    ComparePair(pair);
                }
                catch (Exception exc)
                {
                    pair.strError = exc.Message;
                    pair.targetData = null;
                    pair.differences.Clear();
                    pair.onlyInBackup.Clear();
                    pair.onlyInTarget.Clear();
                }
            }
        }

        //Method: summary of the comparison
        public string GetStringInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("Compare ini files ({0})", _strFilter));
            sb.AppendLine(string.Format("Target directory: {0}", _strTargetDirectory));
            sb.AppendLine(string.Format("Backup directory: {0}", _strBackupDirectory));

            sb.AppendLine(string.Format("Files paired: {0}", _filePairs.Count));
            foreach (IniFilePair pair in _filePairs)
            {
                sb.AppendLine(string.Format("  {0} <- {1}", pair.strTargetFile, pair.strBackupFile));
            }

            sb.AppendLine(string.Format("Target files without backup: {0}", _targetFilesWithoutBackup.Count));
            foreach (string strFile in _targetFilesWithoutBackup)
            {
                sb.AppendLine(string.Format("  {0}", strFile));
            }

            foreach (IniFilePair pair in _filePairs)
            {
                sb.AppendLine(string.Format("File: {0}", pair.strTargetFile));
                if (pair.strError != string.Empty)
                {
                    sb.AppendLine(string.Format("  ###ERROR: reading files - Error Details: {0}", pair.strError));
                    continue;
                }
                if (pair.differences.Count == 0 && pair.onlyInBackup.Count == 0 && pair.onlyInTarget.Count == 0)
                {
                    sb.AppendLine("  no differences");
                }
                foreach (IniSettingDiff diff in pair.differences)
                {
                    sb.AppendLine(string.Format("  Different: {0} value BACKUP: {1} value TARGET: {2}", diff.Name, diff.strBackupValue, diff.strTargetValue));
                }
                foreach (IniSettingDiff diff in pair.onlyInBackup)
                {
                    sb.AppendLine(string.Format("  Only in backup: {0} value BACKUP: {1}", diff.Name, diff.strBackupValue));
                }
                foreach (IniSettingDiff diff in pair.onlyInTarget)
                {
                    sb.AppendLine(string.Format("  Only in target: {0} value TARGET: {1}", diff.Name, diff.strTargetValue));
                }
            }

            return sb.ToString();
        }

        //Method: carry the backup values into the target files (only keys present in both)
        public void CopyBackupDirDataToTargetDirData()
        {
            foreach (IniFilePair pair in _filePairs)
            {
                if (pair.strError != string.Empty || pair.targetData == null || pair.bCopied)
                {
                    continue;
                }

                if (pair.differences.Count == 0)
                {
                    Notify(string.Format("File unchanged: {0}", pair.strTargetFile));
                    continue;
                }

                Notify(string.Format("Update file: {0} from backup: {1}", pair.strTargetFile, pair.strBackupFile));
                foreach (IniSettingDiff diff in pair.differences)
                {
                    GetKeys(pair.targetData, diff.strSection).GetKeyData(diff.strKey).Value = diff.strBackupValue;
                    Notify(string.Format("Update file: {0} key: {1} value OLD: {2} value NEW: {3}", pair.strTargetFile, diff.Name, diff.strTargetValue, diff.strBackupValue));
                }
                pair.bCopied = true;

                File.WriteAllText(pair.strTargetFile, pair.targetData.ToString(), pair.targetEncoding);
                Notify(string.Format("Saved file: {0}", pair.strTargetFile));
            }
        }

        private void Notify(string strLog)
        {
            if (NotifyLogEvent != null)
            {
                NotifyLogEvent(this, new NotifyIniLogEventArgs(strLog));
            }
        }

        private void ComparePair(IniFilePair pair)
        {
            Encoding backupEncoding;
            IniData backupData = ParseIni(ReadText(pair.strBackupFile, out backupEncoding));

            Encoding targetEncoding;
            string strTargetText = ReadText(pair.strTargetFile, out targetEncoding);
            pair.targetData = ParseIni(strTargetText);
            pair.targetEncoding = targetEncoding;
            // fine riga e spazi attorno a '=' come nel file originale
            pair.targetData.Configuration.NewLineStr = strTargetText.Contains("\r\n") ? "\r\n" : "\n";
            pair.targetData.Configuration.AssigmentSpacer = strTargetText.Contains(" = ") ? " " : string.Empty;

            List<string> targetSections = GetSectionNames(pair.targetData);
            foreach (string strSection in targetSections)
            {
                KeyDataCollection backupKeys = GetKeys(backupData, strSection);
                foreach (KeyData targetKey in GetKeys(pair.targetData, strSection))
                {
                    IniSettingDiff diff = new IniSettingDiff();
                    diff.strSection = strSection;
                    diff.strKey = targetKey.KeyName;
                    diff.strTargetValue = targetKey.Value;

                    if (backupKeys != null && backupKeys.ContainsKey(targetKey.KeyName))
                    {
                        diff.strBackupValue = backupKeys[targetKey.KeyName];
                        if (!string.Equals(diff.strBackupValue, diff.strTargetValue, StringComparison.Ordinal))
                        {
                            pair.differences.Add(diff);
                        }
                    }
                    else
                    {
                        pair.onlyInTarget.Add(diff);
                    }
                }
            }

            foreach (string strSection in GetSectionNames(backupData))
            {
                KeyDataCollection targetKeys = GetKeys(pair.targetData, strSection);
                foreach (KeyData backupKey in GetKeys(backupData, strSection))
                {
                    if (targetKeys == null || !targetKeys.ContainsKey(backupKey.KeyName))
                    {
                        IniSettingDiff diff = new IniSettingDiff();
                        diff.strSection = strSection;
                        diff.strKey = backupKey.KeyName;
                        diff.strBackupValue = backupKey.Value;
                        pair.onlyInBackup.Add(diff);
                    }
                }
            }
        }

        private IniData ParseIni(string strText)
        {
            IniDataParser parser = new IniDataParser(_parserConfiguration.Clone());
            return parser.Parse(strText);
        }

        // "" = chiavi globali, poi le sezioni
        private static List<string> GetSectionNames(IniData data)
        {
            List<string> sections = new List<string>();
            sections.Add(string.Empty);
            foreach (SectionData section in data.Sections)
            {
                sections.Add(section.SectionName);
            }
            return sections;
        }

        private static KeyDataCollection GetKeys(IniData data, string strSection)
        {
            if (strSection == string.Empty)
            {
                return data.Global;
            }
            if (!data.Sections.ContainsSection(strSection))
            {
                return null;
            }
            return data.Sections[strSection];
        }

        // Legge il testo mantenendo l'encoding (BOM UTF-8 se presente; ISO-8859-1 se il file non e' UTF-8)
        private static string ReadText(string strFile, out Encoding encoding)
        {
            byte[] bytes = File.ReadAllBytes(strFile);
            if (bytes.Length >= 3 && bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF)
            {
                encoding = new UTF8Encoding(true);
                return encoding.GetString(bytes, 3, bytes.Length - 3);
            }
            if (bytes.Length >= 2 && bytes[0] == 0xFF && bytes[1] == 0xFE)
            {
                encoding = new UnicodeEncoding(false, true);
                return encoding.GetString(bytes, 2, bytes.Length - 2);
            }
            if (bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF)
            {
                encoding = new UnicodeEncoding(true, true);
                return encoding.GetString(bytes, 2, bytes.Length - 2);
            }
            try
            {
                encoding = new UTF8Encoding(false, true);
                string strText = encoding.GetString(bytes);
                encoding = new UTF8Encoding(false);
                return strText;
            }
            catch (DecoderFallbackException)
            {
                encoding = Encoding.GetEncoding(28591);
                return encoding.GetString(bytes);
            }
        }
    }
}
