/*
 * Compares the *.ini files of a target tree with the same files of a backup tree through the
 * shared base class. Each file is read with the IniParser library into settings named "[section]
 * key". FileIniDataParser only carries the caller's configuration into a new
 * FileIniDataCompareResults. That constructor copies the three flags into an
 * IniParserConfiguration and then runs the whole comparison. ReadSettings keeps the parsed data
 * and the text's encoding as the file's document; SetValue writes a backup value into a target
 * key, and WriteFile saves the document with the encoding it was read with.
 */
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
        /// <summary>
        /// All three flags are set false here, the same values a plain
        /// FileIniDataParserBaseConfiguration gets by default.
        /// </summary>
        public FileIniDataParserDefaultConfiguration()
        {
            SkipInvalidLines = false;
            AllowDuplicateSections = false;
            AllowDuplicateKeys = false;
        }
    }

    public class FileIniDataParser
    {
        /// <summary>
        /// May be null; the results constructor then keeps IniParserConfiguration's own defaults
        /// instead of copying flags.
        /// </summary>
        private FileIniDataParserBaseConfiguration _configuration;

        //Constructor:
        public FileIniDataParser(FileIniDataParserBaseConfiguration configuration)
        {
            _configuration = configuration;
        }

        //Method: compare the *.ini files of the target tree with the same files of the backup tree
        public FileIniDataCompareResults Compare(string strTargetDirectory, string strBackupDirectory)
        {
            // The whole comparison runs inside the results constructor, before this returns, so a
            // handler attached to NotifyLogEvent afterwards receives no message raised during it.
            return new FileIniDataCompareResults(strTargetDirectory, strBackupDirectory, "*.ini", _configuration);
        }
    }

    // Impostazioni ini: chiavi per sezione ("" = chiavi fuori sezione), nome "[sezione] chiave"
    public class FileIniDataCompareResults : FileDataCompareResultsBase
    {
        public event NotifyIniLogEventHandler NotifyLogEvent;

        private IniParserConfiguration _parserConfiguration;

        // File ini letto: dati ed encoding del testo originale
        private class IniFile
        {
            public IniData data;
            public Encoding encoding;
        }

        internal FileIniDataCompareResults(string strTargetDirectory, string strBackupDirectory, string strFilter, FileIniDataParserBaseConfiguration configuration)
            : base("ini", strTargetDirectory, strBackupDirectory, strFilter)
        {
            _parserConfiguration = new IniParserConfiguration();
            // _parserConfiguration is filled before CompareFiles because ReadSettings parses with
            // it.
            if (configuration != null)
            {
                _parserConfiguration.SkipInvalidLines = configuration.SkipInvalidLines;
                _parserConfiguration.AllowDuplicateSections = configuration.AllowDuplicateSections;
                _parserConfiguration.AllowDuplicateKeys = configuration.AllowDuplicateKeys;
            }
            CompareFiles();
        }

        protected override void Notify(string strLog)
        {
            if (NotifyLogEvent != null)
            {
                NotifyLogEvent(this, new NotifyIniLogEventArgs(strLog));
            }
        }

        protected override object ReadSettings(string strFile, List<Setting> settings)
        {
            IniFile file = new IniFile();
            string strText = ReadText(strFile, out file.encoding);
            // Each file is parsed with its own clone of the shared configuration, so the per-file
            // changes made below cannot reach _parserConfiguration or the next file.
            file.data = new IniDataParser(_parserConfiguration.Clone()).Parse(strText);
            // fine riga e spazi attorno a '=' come nel file originale
            file.data.Configuration.NewLineStr = strText.Contains("\r\n") ? "\r\n" : "\n";
            // Decided once for the whole file: if any line contains " = ", every key is written
            // with spaces, so a file holding "a = 1" and "b=2" is saved as "a = 1" and "b = 2".
            file.data.Configuration.AssigmentSpacer = strText.Contains(" = ") ? " " : string.Empty;

            // Keys before the first section use the empty section name, e.g. "[] Timeout", while
            // key Port in [Server] becomes "[Server] Port".
            AddKeys(string.Empty, file.data.Global, settings);
            foreach (SectionData section in file.data.Sections)
            {
                AddKeys(section.SectionName, section.Keys, settings);
            }
            return file;
        }

        private static void AddKeys(string strSection, KeyDataCollection keys, List<Setting> settings)
        {
            foreach (KeyData key in keys)
            {
                // The KeyData itself is kept as the setting's item, so SetValue can change it in
                // place inside file.data.
                settings.Add(new Setting(string.Format("[{0}] {1}", strSection, key.KeyName), key.Value, key));
            }
        }

        /// <summary>
        /// Only the value text changes; the key stays where it is in the target document, so
        /// WriteFile saves it with the target's layout and key order.
        /// </summary>
        protected override void SetValue(Setting target, Setting backup)
        {
            ((KeyData)target.item).Value = backup.strValue;
        }

        protected override void WriteFile(object document, string strFile)
        {
            IniFile file = (IniFile)document;
            // ToString renders the whole document with the newline and spacer chosen in
            // ReadSettings; the encoding is the one ReadText reported for the original text.
            File.WriteAllText(strFile, file.data.ToString(), file.encoding);
        }
    }
}
