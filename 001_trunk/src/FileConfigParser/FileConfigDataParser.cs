using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Elvovia.Setup.ClassLibraries.FileConfigParser
{
    public delegate void NotifyConfigLogEventHandler(object sender, NotifyConfigLogEventArgs e);

    public class NotifyConfigLogEventArgs : EventArgs
    {
        public string strLog;

        public NotifyConfigLogEventArgs(string strLog)
        {
            this.strLog = strLog;
        }
    }

    public class FileConfigDataParser
    {
        //Method: compare the *.config files of the target tree with the same files of the backup tree
        public FileConfigDataCompareResults Compare(string strTargetDirectory, string strBackupDirectory)
        {
            return new FileConfigDataCompareResults(strTargetDirectory, strBackupDirectory, "*.config");
        }
    }

    public class FileConfigDataCompareResults
    {
        public event NotifyConfigLogEventHandler NotifyLogEvent;

        private string _strTargetDirectory;
        private string _strBackupDirectory;
        private string _strFilter;
        private List<ConfigFilePair> _filePairs = new List<ConfigFilePair>();
        private List<string> _targetFilesWithoutBackup = new List<string>();

        // Coppia di file: nuovo (target) e precedente (backup)
        private class ConfigFilePair
        {
            public string strTargetFile;
            public string strBackupFile;
            public string strError = string.Empty;
            public XmlDocument targetDocument;
            public bool bCopied;
            public List<ConfigSettingDiff> differences = new List<ConfigSettingDiff>();
            public List<ConfigSettingDiff> onlyInBackup = new List<ConfigSettingDiff>();
            public List<ConfigSettingDiff> onlyInTarget = new List<ConfigSettingDiff>();
        }

        // appSettings: value per key; connectionStrings: connectionString per name
        private class ConfigSettingDiff
        {
            public string strName;
            public string strAttribute;
            public string strBackupValue;
            public string strTargetValue;
            public XmlElement targetElement;
        }

        // Impostazione letta da un file
        private class ConfigSetting
        {
            public string strName;
            public string strAttribute;
            public XmlElement element;
        }

        internal FileConfigDataCompareResults(string strTargetDirectory, string strBackupDirectory, string strFilter)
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

                ConfigFilePair pair = new ConfigFilePair();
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
                    pair.targetDocument = null;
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
            sb.AppendLine(string.Format("Compare config files ({0})", _strFilter));
            sb.AppendLine(string.Format("Target directory: {0}", _strTargetDirectory));
            sb.AppendLine(string.Format("Backup directory: {0}", _strBackupDirectory));

            sb.AppendLine(string.Format("Files paired: {0}", _filePairs.Count));
            foreach (ConfigFilePair pair in _filePairs)
            {
                sb.AppendLine(string.Format("  {0} <- {1}", pair.strTargetFile, pair.strBackupFile));
            }

            sb.AppendLine(string.Format("Target files without backup: {0}", _targetFilesWithoutBackup.Count));
            foreach (string strFile in _targetFilesWithoutBackup)
            {
                sb.AppendLine(string.Format("  {0}", strFile));
            }

            foreach (ConfigFilePair pair in _filePairs)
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
                foreach (ConfigSettingDiff diff in pair.differences)
                {
                    sb.AppendLine(string.Format("  Different: {0} value BACKUP: {1} value TARGET: {2}", diff.strName, diff.strBackupValue, diff.strTargetValue));
                }
                foreach (ConfigSettingDiff diff in pair.onlyInBackup)
                {
                    sb.AppendLine(string.Format("  Only in backup: {0} value BACKUP: {1}", diff.strName, diff.strBackupValue));
                }
                foreach (ConfigSettingDiff diff in pair.onlyInTarget)
                {
                    sb.AppendLine(string.Format("  Only in target: {0} value TARGET: {1}", diff.strName, diff.strTargetValue));
                }
            }

            return sb.ToString();
        }

        //Method: carry the backup values into the target files (only settings present in both)
        public void CopyBackupDirDataToTargetDirData()
        {
            foreach (ConfigFilePair pair in _filePairs)
            {
                if (pair.strError != string.Empty || pair.targetDocument == null || pair.bCopied)
                {
                    continue;
                }

                if (pair.differences.Count == 0)
                {
                    Notify(string.Format("File unchanged: {0}", pair.strTargetFile));
                    continue;
                }

                Notify(string.Format("Update file: {0} from backup: {1}", pair.strTargetFile, pair.strBackupFile));
                foreach (ConfigSettingDiff diff in pair.differences)
                {
                    diff.targetElement.SetAttribute(diff.strAttribute, diff.strBackupValue);
                    Notify(string.Format("Update file: {0} key: {1} value OLD: {2} value NEW: {3}", pair.strTargetFile, diff.strName, diff.strTargetValue, diff.strBackupValue));
                }
                pair.bCopied = true;

                ConfigXmlFile.Save(pair.targetDocument, pair.strTargetFile);
                Notify(string.Format("Saved file: {0}", pair.strTargetFile));
            }
        }

        private void Notify(string strLog)
        {
            if (NotifyLogEvent != null)
            {
                NotifyLogEvent(this, new NotifyConfigLogEventArgs(strLog));
            }
        }

        private void ComparePair(ConfigFilePair pair)
        {
            XmlDocument backupDocument = ConfigXmlFile.Load(pair.strBackupFile);
            pair.targetDocument = ConfigXmlFile.Load(pair.strTargetFile);

            List<ConfigSetting> backupSettings = ReadSettings(backupDocument);
            Dictionary<string, ConfigSetting> backupByName = new Dictionary<string, ConfigSetting>();
            foreach (ConfigSetting setting in backupSettings)
            {
                backupByName[setting.strName] = setting;
            }

            List<ConfigSetting> targetSettings = ReadSettings(pair.targetDocument);
            Dictionary<string, ConfigSetting> targetByName = new Dictionary<string, ConfigSetting>();
            foreach (ConfigSetting setting in targetSettings)
            {
                targetByName[setting.strName] = setting;

                ConfigSettingDiff diff = new ConfigSettingDiff();
                diff.strName = setting.strName;
                diff.strAttribute = setting.strAttribute;
                diff.targetElement = setting.element;
                diff.strTargetValue = setting.element.GetAttribute(setting.strAttribute);

                ConfigSetting backupSetting;
                if (backupByName.TryGetValue(setting.strName, out backupSetting))
                {
                    diff.strBackupValue = backupSetting.element.GetAttribute(backupSetting.strAttribute);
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

            foreach (ConfigSetting setting in backupSettings)
            {
                if (!targetByName.ContainsKey(setting.strName))
                {
                    ConfigSettingDiff diff = new ConfigSettingDiff();
                    diff.strName = setting.strName;
                    diff.strAttribute = setting.strAttribute;
                    diff.strBackupValue = setting.element.GetAttribute(setting.strAttribute);
                    pair.onlyInBackup.Add(diff);
                }
            }
        }

        // Impostazioni del file, in ordine; per nome ripetuto vale la prima
        private static List<ConfigSetting> ReadSettings(XmlDocument document)
        {
            List<ConfigSetting> settings = new List<ConfigSetting>();
            Dictionary<string, bool> names = new Dictionary<string, bool>();
            AddSettings(document, "/configuration/appSettings/add", "key", "value", "appSettings:", settings, names);
            AddSettings(document, "/configuration/connectionStrings/add", "name", "connectionString", "connectionStrings:", settings, names);
            return settings;
        }

        private static void AddSettings(XmlDocument document, string strXPath, string strKeyAttribute, string strValueAttribute, string strPrefix, List<ConfigSetting> settings, Dictionary<string, bool> names)
        {
            XmlNodeList nodes = document.SelectNodes(strXPath);
            foreach (XmlNode node in nodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null || !element.HasAttribute(strKeyAttribute) || !element.HasAttribute(strValueAttribute))
                {
                    continue;
                }
                string strName = strPrefix + element.GetAttribute(strKeyAttribute);
                if (names.ContainsKey(strName))
                {
                    continue;
                }
                names.Add(strName, true);

                ConfigSetting setting = new ConfigSetting();
                setting.strName = strName;
                setting.strAttribute = strValueAttribute;
                setting.element = element;
                settings.Add(setting);
            }
        }
    }

    public class ConfigKeyData
    {
        private string _strParam;
        private string _strValue;

        //Constructor:
        public ConfigKeyData(string strParam, string strValue = null)
        {
            _strParam = strParam;
            _strValue = strValue;
        }

        //Method: read the attribute strParam of the XPath node, or its inner text if the node hasn't that attribute
        public bool ConfigReadValueTextOrParam(string strFile, string absoluteXPathNode, string strParam, ref string strValue)
        {
            try
            {
                XmlDocument document = ConfigXmlFile.Load(strFile);
                XmlNode node = document.SelectSingleNode(absoluteXPathNode);
                if (node == null)
                {
                    return false;
                }

                XmlElement element = node as XmlElement;
                if (element != null && !string.IsNullOrEmpty(strParam) && element.HasAttribute(strParam))
                {
                    strValue = element.GetAttribute(strParam);
                }
                else
                {
                    strValue = node.InnerText;
                }
                _strParam = strParam;
                _strValue = strValue;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //Method: write the attribute strParam of the XPath node, or its inner text if the node hasn't that attribute
        public void ConfigWriteValueTextOrParam(string strFile, string absoluteXPathNode, string strParam, string strValue)
        {
            XmlDocument document = ConfigXmlFile.Load(strFile);
            XmlNode node = document.SelectSingleNode(absoluteXPathNode);
            if (node == null)
            {
                return;
            }

            XmlElement element = node as XmlElement;
            if (element != null && !string.IsNullOrEmpty(strParam) && element.HasAttribute(strParam))
            {
                element.SetAttribute(strParam, strValue);
            }
            else
            {
                node.InnerText = strValue;
            }
            ConfigXmlFile.Save(document, strFile);

            _strParam = strParam;
            _strValue = strValue;
        }
    }

    // Lettura e scrittura dei file xml mantenendo spazi ed encoding (BOM compreso)
    internal static class ConfigXmlFile
    {
        public static XmlDocument Load(string strFile)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.Load(strFile);
            return document;
        }

        public static void Save(XmlDocument document, string strFile)
        {
            Encoding encoding = GetEncoding(document, strFile);
            using (StreamWriter writer = new StreamWriter(strFile, false, encoding))
            {
                // WriteTo: nessuna dichiarazione xml aggiunta se il file non l'aveva
                XmlTextWriter xmlWriter = new XmlTextWriter(writer);
                document.WriteTo(xmlWriter);
                xmlWriter.Flush();
            }
        }

        private static Encoding GetEncoding(XmlDocument document, string strFile)
        {
            byte[] head = new byte[3];
            int iRead = 0;
            using (FileStream stream = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                iRead = stream.Read(head, 0, 3);
            }
            if (iRead >= 3 && head[0] == 0xEF && head[1] == 0xBB && head[2] == 0xBF)
            {
                return new UTF8Encoding(true);
            }
            if (iRead >= 2 && head[0] == 0xFF && head[1] == 0xFE)
            {
                return new UnicodeEncoding(false, true);
            }
            if (iRead >= 2 && head[0] == 0xFE && head[1] == 0xFF)
            {
                return new UnicodeEncoding(true, true);
            }

            XmlDeclaration declaration = document.FirstChild as XmlDeclaration;
            if (declaration != null && !string.IsNullOrEmpty(declaration.Encoding)
                && !string.Equals(declaration.Encoding, "utf-8", StringComparison.OrdinalIgnoreCase))
            {
                return Encoding.GetEncoding(declaration.Encoding);
            }
            return new UTF8Encoding(false);
        }
    }
}
