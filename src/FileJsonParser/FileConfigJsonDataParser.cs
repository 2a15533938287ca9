/*
 * Compares json files of a target tree, picked by a caller-given filter, with the same files of a
 * backup tree through the shared base class. Each file's leaves become settings keyed by their
 * JSON path. ReadSettings loads the text with Json.NET, keeping dates and decimals as written and
 * remembering encoding and line endings. CollectLeaves walks nested objects, SameValue and
 * SetValue work on the tokens themselves, and WriteFile re-serializes the target root with the
 * remembered newline.
 */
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

    // Impostazioni json: foglie per path (oggetti annidati per path, array e valori come valore unico)
    public class FileConfigJsonDataCompareResults : FileDataCompareResultsBase
    {
        public event NotifyConfigJsonLogEventHandler NotifyLogEvent;

        // File json letto: radice, encoding e fine riga del testo originale
        private class JsonFile
        {
            public JObject root;
            public Encoding encoding;
            public string strNewLine;
            public bool bFinalNewLine;
        }

        internal FileConfigJsonDataCompareResults(string strTargetDirectory, string strBackupDirectory, string strFilter)
            : base("json", strTargetDirectory, strBackupDirectory, strFilter)
        {
            // Runs before the constructor returns, so no handler can be attached to NotifyLogEvent
            // yet and Notify finds the event null while it runs.
            CompareFiles();
        }

        protected override void Notify(string strLog)
        {
            if (NotifyLogEvent != null)
            {
                NotifyLogEvent(this, new NotifyConfigJsonLogEventArgs(strLog));
            }
        }

        protected override object ReadSettings(string strFile, List<Setting> settings)
        {
            JsonFile file = new JsonFile();
            string strText = ReadText(strFile, out file.encoding);
            file.strNewLine = strText.Contains("\r\n") ? "\r\n" : "\n";
            // Remembered so WriteFile ends the output with a newline only when the original did.
            file.bFinalNewLine = strText.EndsWith("\n");
            using (JsonTextReader reader = new JsonTextReader(new StringReader(strText)))
            {
                // date e decimali restano come scritti nel file
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Decimal;
                // JObject.Load needs an object at the top, so a file whose root is an array or a
                // plain value fails here.
                file.root = JObject.Load(reader);
            }
            CollectLeaves(file.root, settings);
            return file;
        }

        private static void CollectLeaves(JObject obj, List<Setting> settings)
        {
            foreach (JProperty property in obj.Properties())
            {
                // Only objects are descended into; arrays, scalars and null each become one
                // setting, and an empty object yields none. E.g.
                // {"Log":{"Level":"Debug"},"Ids":[1,2]} gives "Log.Level" with value "Debug"
                // including its quotes, and "Ids" with value [1,2].
                JObject child = property.Value as JObject;
                if (child != null)
                {
                    CollectLeaves(child, settings);
                }
                else
                {
                    settings.Add(new Setting(property.Value.Path, property.Value.ToString(Formatting.None), property.Value));
                }
            }
        }

        protected override bool SameValue(Setting backup, Setting target)
        {
            // Compares the tokens structurally rather than their text, so arrays and values match
            // element by element.
            return JToken.DeepEquals((JToken)backup.item, (JToken)target.item);
        }

        /// <summary>
        /// The backup token is cloned, so the backup document's tree is left as it was while the
        /// target tree takes the new token.
        /// </summary>
        protected override void SetValue(Setting target, Setting backup)
        {
            ((JToken)target.item).Replace(((JToken)backup.item).DeepClone());
        }

        protected override void WriteFile(object document, string strFile)
        {
            JsonFile file = (JsonFile)document;
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            {
                sw.NewLine = file.strNewLine;
                using (JsonTextWriter writer = new JsonTextWriter(sw))
                {
                    // Indentation is the writer's default, not the original file's; the line
                    // breaks it inserts follow sw.NewLine.
                    writer.Formatting = Formatting.Indented;
                    file.root.WriteTo(writer);
                }
            }
            // Appended only after both writers are disposed, so the serialized JSON has already
            // been flushed into sb.
            if (file.bFinalNewLine)
            {
                sb.Append(file.strNewLine);
            }
            File.WriteAllText(strFile, sb.ToString(), file.encoding);
        }
    }
}
