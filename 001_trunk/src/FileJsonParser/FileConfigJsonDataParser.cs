using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elvovia.Setup.ClassLibraries.FileJsonParser
{
    public delegate void NotifyConfigJsonLogEventHandler(object sender, NotifyConfigJsonLogEventArgs e);

    public class NotifyConfigJsonLogEventArgs : EventArgs
    {
        public string strLog;

        public NotifyConfigJsonLogEventArgs(string strLog)
        {
            this.strLog = strLog;
        }
    }

    public class FileConfigJsonDataParser
    {
        //Method: compare the json files of the target tree (filter) with the same files of the backup tree
        public FileConfigJsonDataCompareResults Compare(string strTargetDirectory, string strBackupDirectory, string strFilter)
        {
            return new FileConfigJsonDataCompareResults(strTargetDirectory, strBackupDirectory, strFilter);
        }
    }

    public class FileConfigJsonDataCompareResults
    {
        public event NotifyConfigJsonLogEventHandler NotifyLogEvent;

        private string _strTargetDirectory;
        private string _strBackupDirectory;
        private string _strFilter;
        private List<JsonFilePair> _filePairs = new List<JsonFilePair>();
        private List<string> _targetFilesWithoutBackup = new List<string>();

        // Coppia di file: nuovo (target) e precedente (backup)
        private class JsonFilePair
        {
            public string strTargetFile;
            public string strBackupFile;
            public string strError = string.Empty;
            public JObject targetRoot;
            public Encoding targetEncoding;
            public string strTargetNewLine;
            public bool bTargetFinalNewLine;
            public bool bCopied;
            public List<JsonSettingDiff> differences = new List<JsonSettingDiff>();
            public List<JsonSettingDiff> onlyInBackup = new List<JsonSettingDiff>();
            public List<JsonSettingDiff> onlyInTarget = new List<JsonSettingDiff>();
        }

        // Singola impostazione (foglia) per path
        private class JsonSettingDiff
        {
            public string strPath;
            public JToken backupToken;
            public JToken targetToken;
        }

        internal FileConfigJsonDataCompareResults(string strTargetDirectory, string strBackupDirectory, string strFilter)
        {
            _strTargetDirectory = strTargetDirectory;
            _strBackupDirectory = strBackupDirectory;
            _strFilter = strFilter;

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

                JsonFilePair pair = new JsonFilePair();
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
                    pair.targetRoot = null;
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
            sb.AppendLine(string.Format("Compare json files ({0})", _strFilter));
            sb.AppendLine(string.Format("Target directory: {0}", _strTargetDirectory));
            sb.AppendLine(string.Format("Backup directory: {0}", _strBackupDirectory));

            sb.AppendLine(string.Format("Files paired: {0}", _filePairs.Count));
            foreach (JsonFilePair pair in _filePairs)
            {
                sb.AppendLine(string.Format("  {0} <- {1}", pair.strTargetFile, pair.strBackupFile));
            }

            sb.AppendLine(string.Format("Target files without backup: {0}", _targetFilesWithoutBackup.Count));
            foreach (string strFile in _targetFilesWithoutBackup)
            {
                sb.AppendLine(string.Format("  {0}", strFile));
            }

            foreach (JsonFilePair pair in _filePairs)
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
                foreach (JsonSettingDiff diff in pair.differences)
                {
                    sb.AppendLine(string.Format("  Different: {0} value BACKUP: {1} value TARGET: {2}", diff.strPath, TokenToString(diff.backupToken), TokenToString(diff.targetToken)));
                }
                foreach (JsonSettingDiff diff in pair.onlyInBackup)
                {
                    sb.AppendLine(string.Format("  Only in backup: {0} value BACKUP: {1}", diff.strPath, TokenToString(diff.backupToken)));
                }
                foreach (JsonSettingDiff diff in pair.onlyInTarget)
                {
                    sb.AppendLine(string.Format("  Only in target: {0} value TARGET: {1}", diff.strPath, TokenToString(diff.targetToken)));
                }
            }

            return sb.ToString();
        }

        //Method: carry the backup values into the target files (only settings present in both)
        public void CopyBackupDirDataToTargetDirData()
        {
            foreach (JsonFilePair pair in _filePairs)
            {
                if (pair.strError != string.Empty || pair.targetRoot == null || pair.bCopied)
                {
                    continue;
                }

                if (pair.differences.Count == 0)
                {
                    Notify(string.Format("File unchanged: {0}", pair.strTargetFile));
                    continue;
                }

                Notify(string.Format("Update file: {0} from backup: {1}", pair.strTargetFile, pair.strBackupFile));
                foreach (JsonSettingDiff diff in pair.differences)
                {
                    string strOld = TokenToString(diff.targetToken);
                    JToken newToken = diff.backupToken.DeepClone();
                    diff.targetToken.Replace(newToken);
                    Notify(string.Format("Update file: {0} key: {1} value OLD: {2} value NEW: {3}", pair.strTargetFile, diff.strPath, strOld, TokenToString(newToken)));
                }
                pair.bCopied = true;

                WriteJsonFile(pair);
                Notify(string.Format("Saved file: {0}", pair.strTargetFile));
            }
        }

        private void Notify(string strLog)
        {
            if (NotifyLogEvent != null)
            {
                NotifyLogEvent(this, new NotifyConfigJsonLogEventArgs(strLog));
            }
        }

        private void ComparePair(JsonFilePair pair)
        {
            Encoding backupEncoding;
            string strBackupText = ReadText(pair.strBackupFile, out backupEncoding);
            JObject backupRoot = ParseJson(strBackupText);

            Encoding targetEncoding;
            string strTargetText = ReadText(pair.strTargetFile, out targetEncoding);
            pair.targetRoot = ParseJson(strTargetText);
            pair.targetEncoding = targetEncoding;
            pair.strTargetNewLine = strTargetText.Contains("\r\n") ? "\r\n" : "\n";
            pair.bTargetFinalNewLine = strTargetText.EndsWith("\n");

            List<string> backupPaths = new List<string>();
            Dictionary<string, JToken> backupLeaves = new Dictionary<string, JToken>();
            CollectLeaves(backupRoot, backupPaths, backupLeaves);

            List<string> targetPaths = new List<string>();
            Dictionary<string, JToken> targetLeaves = new Dictionary<string, JToken>();
            CollectLeaves(pair.targetRoot, targetPaths, targetLeaves);

            foreach (string strPath in targetPaths)
            {
                JsonSettingDiff diff = new JsonSettingDiff();
                diff.strPath = strPath;
                diff.targetToken = targetLeaves[strPath];

                JToken backupToken;
                if (backupLeaves.TryGetValue(strPath, out backupToken))
                {
                    diff.backupToken = backupToken;
                    if (!JToken.DeepEquals(backupToken, diff.targetToken))
                    {
                        pair.differences.Add(diff);
                    }
                }
                else
                {
                    pair.onlyInTarget.Add(diff);
                }
            }

            foreach (string strPath in backupPaths)
            {
                if (!targetLeaves.ContainsKey(strPath))
                {
                    JsonSettingDiff diff = new JsonSettingDiff();
                    diff.strPath = strPath;
                    diff.backupToken = backupLeaves[strPath];
                    pair.onlyInBackup.Add(diff);
                }
            }
        }

        // Foglie: oggetti annidati per path, array e valori come valore unico
        private static void CollectLeaves(JObject obj, List<string> paths, Dictionary<string, JToken> leaves)
        {
            foreach (JProperty property in obj.Properties())
            {
                JObject child = property.Value as JObject;
                if (child != null)
                {
                    CollectLeaves(child, paths, leaves);
                }
                else if (!leaves.ContainsKey(property.Value.Path))
                {
                    paths.Add(property.Value.Path);
                    leaves.Add(property.Value.Path, property.Value);
                }
            }
        }

        private static JObject ParseJson(string strText)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(strText)))
            {
                // date e decimali restano come scritti nel file
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Decimal;
                return JObject.Load(reader);
            }
        }

        private static void WriteJsonFile(JsonFilePair pair)
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                sw.NewLine = pair.strTargetNewLine;
                using (JsonTextWriter writer = new JsonTextWriter(sw))
                {
                    writer.Formatting = Formatting.Indented;
                    pair.targetRoot.WriteTo(writer);
                }
            }
            if (pair.bTargetFinalNewLine)
            {
                sb.Append(pair.strTargetNewLine);
            }
            File.WriteAllText(pair.strTargetFile, sb.ToString(), pair.targetEncoding);
        }

        private static string TokenToString(JToken token)
        {
            if (token == null)
            {
                return string.Empty;
            }
            return token.ToString(Formatting.None);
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
