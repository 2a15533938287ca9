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

    // Impostazioni config: appSettings (value per key) e connectionStrings (connectionString per name)
    public class FileConfigDataCompareResults : FileDataCompareResultsBase
    {
        public event NotifyConfigLogEventHandler NotifyLogEvent;

        internal FileConfigDataCompareResults(string strTargetDirectory, string strBackupDirectory, string strFilter)
            : base("config", strTargetDirectory, strBackupDirectory, strFilter)
        {
            CompareFiles();
        }

        protected override void Notify(string strLog)
        {
            if (NotifyLogEvent != null)
            {
                NotifyLogEvent(this, new NotifyConfigLogEventArgs(strLog));
            }
        }

        protected override object ReadSettings(string strFile, List<Setting> settings)
        {
            XmlDocument document = ConfigXmlFile.Load(strFile);
            AddSettings(document, "/configuration/appSettings/add", "key", "value", "appSettings:", settings);
            AddSettings(document, "/configuration/connectionStrings/add", "name", "connectionString", "connectionStrings:", settings);
            return document;
        }

        private static void AddSettings(XmlDocument document, string strXPath, string strKeyAttribute, string strValueAttribute, string strPrefix, List<Setting> settings)
        {
            foreach (XmlNode node in document.SelectNodes(strXPath))
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.HasAttribute(strKeyAttribute) && element.HasAttribute(strValueAttribute))
                {
                    XmlAttribute attribute = element.GetAttributeNode(strValueAttribute);
                    settings.Add(new Setting(strPrefix + element.GetAttribute(strKeyAttribute), attribute.Value, attribute));
                }
            }
        }

        protected override void SetValue(Setting target, Setting backup)
        {
            ((XmlAttribute)target.item).Value = backup.strValue;
        }

        protected override void WriteFile(object document, string strFile)
        {
            ConfigXmlFile.Save((XmlDocument)document, strFile);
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
            Encoding encoding = FileDataCompareResultsBase.GetBomEncoding(head, iRead);
            if (encoding != null)
            {
                return encoding;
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
