/*
 * Runs a component's custom actions from the command line the way an installer would. It looks up
 * the product's registry subkey, backup value name and log file name from public static string
 * fields of OmniaSetupTools. It writes the key=value lines of a parameters file into
 * HKLM\SOFTWARE\<subkey>, then builds and initialises an OmniaSetupTools and invokes the prefixed
 * action methods for the verb by reflection. Finally it prints the .json, .config and .ini files
 * under the target directory written since the run began, and the part of the day's log appended
 * during the run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Elvovia.Setup.ClassLibraries.CustomActions;
using Elvovia.Setup.ClassLibraries.CustomActions.Omnia;

namespace OmniaSetupExample
{
    /// <summary>
    /// Does the installer's part: stores the setup parameters, then runs a component's custom actions for a verb.
    /// Usage: OmniaSetupExample.exe PRODUCT PREFIX install|upgrade|uninstall PARAMETERS_FILE
    ///   PRODUCT  the product constants' prefix, e.g. MS_NTCIP1203_ADAPTER (MS_NTCIP1203_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO …)
    ///   PREFIX   the component's method prefix, e.g. OmniaNTCIP1203Adapter_, DbMachine, UtopiaAppServer, OmniaWeb
    /// </summary>
    class Program
    {
        /// <summary>
        /// Returns 2 when the argument count is wrong and 0 once every step has finished.
        /// Exceptions from the registry, file access or an invoked action are not caught here, so
        /// they end the process.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("usage: OmniaSetupExample.exe PRODUCT PREFIX install|upgrade|uninstall PARAMETERS_FILE");
                return 2;
            }
            string strProduct = args[0], strPrefix = args[1], strVerb = args[2];
            // An unknown PRODUCT throws ArgumentException at this first lookup, before the
            // registry or any file is touched.
            string strSubkey = ProductConstant(strProduct, "_REGISTRY_SUBKEY_PRODUCT_INFO");
            string strFileLog = ProductConstant(strProduct, "_SETUP_PRODUCT_LOG");
            DateTime dtStart = DateTime.Now;
            // The log path is taken as the folder of the assembly that holds SetupTools, plus the
            // start day formatted as yyyyMMdd_, plus the product's log name. If the log is written
            // under another name or folder, step 4 prints nothing from it.
            string strLogPath = Path.Combine(Path.GetDirectoryName(typeof(SetupTools).Assembly.Location), dtStart.ToString("yyyyMMdd_") + strFileLog);
            // The file's current length marks where this run's entries will begin, so step 4 can
            // print only the appended part. A log that does not exist yet starts at 0.
            long lLogStart = File.Exists(strLogPath) ? new FileInfo(strLogPath).Length : 0;

            // 1. the setup program stores what its user typed in the product's registry key
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\" + strSubkey))
            {
                // Only lines that contain '=' and do not start with '#' after leading blanks are
                // stored. Each line is split at its first '=', so 'A = b=c' stores 'b=c' under the
                // name 'A'. Both parts are trimmed, a repeated name keeps its last value, and
                // every value is written as a string.
                foreach (string line in File.ReadAllLines(args[3]).Where(l => l.Contains("=") && !l.TrimStart().StartsWith("#")))
                {
                    int i = line.IndexOf('=');
                    key.SetValue(line.Substring(0, i).Trim(), line.Substring(i + 1).Trim());
                }
            }

            // 2. the custom actions of the product
            OmniaSetupTools tools = new OmniaSetupTools(strSubkey, ProductConstant(strProduct, "_REGISTRY_BACKUPDIR_PRODUCT_INFO"), strFileLog);
            // Each GUI notification raised by the actions is echoed to the console as its status
            // followed by its value.
            tools.SetEventHandler((s, e) => Console.WriteLine("[gui] {0} {1}", e.actionInfo.VariableStatus, e.actionInfo.VariableValue));
            // The registry was filled in step 1, so anything the tools read from the product key
            // while initialising or running an action sees this run's values.
            tools.Init();

            // 3. the component's actions in the installer's order
            if (strVerb == "upgrade")
            {
                // Only upgrade backs up, and it does so before the install steps, so the backup is
                // taken from the files those steps are about to change.
                Run(tools, strPrefix + "BackupResources", tools.GetInstallationType(true));
            }
            if (strVerb == "install" || strVerb == "upgrade")
            {
                // The arguments passed must match each action's parameters exactly, or Invoke
                // throws. A method the component lacks is only reported. A verb other than
                // install, upgrade or uninstall runs no action.
                Run(tools, strPrefix + "CheckUnzip", false);
                Run(tools, strPrefix + "CommitActions");
                Run(tools, strPrefix + "SetUpdateInfo", true);
            }
            else if (strVerb == "uninstall")
            {
                Run(tools, strPrefix + "UninstallActions");
            }

            // 4. the settings files this run wrote, and the log
            if (Directory.Exists(tools.OSP.TargetDir))
            {
                // A file is shown only if it ends in one of the three extensions, compared
                // case-sensitively, and its last write time is at or after the start of the run.
                // That selects files this run created or changed, with nothing older from the same
                // folders.
                foreach (string file in Directory.GetFiles(tools.OSP.TargetDir, "*", SearchOption.AllDirectories)
                         .Where(f => (f.EndsWith(".json") || f.EndsWith(".config") || f.EndsWith(".ini")) && File.GetLastWriteTime(f) >= dtStart))
                {
                    Console.WriteLine("===== {0}", file);
                    Console.WriteLine(File.ReadAllText(file));
                }
            }
            Console.WriteLine("===== log {0} (this run)", strLogPath);
            if (File.Exists(strLogPath))
            {
                using (FileStream fs = File.OpenRead(strLogPath))
                using (StreamReader reader = new StreamReader(fs))
                {
                    // Seeking to the length recorded at the start skips the entries that earlier
                    // runs wrote to the same day's file.
                    fs.Seek(lLogStart, SeekOrigin.Begin);
                    Console.WriteLine(reader.ReadToEnd());
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads a public static field of OmniaSetupTools by its full name, product plus suffix,
        /// and casts its value to string. A field that exists but is not a string throws
        /// InvalidCastException.
        /// </summary>
        static string ProductConstant(string strProduct, string strSuffix)
        {
            FieldInfo field = typeof(OmniaSetupTools).GetField(strProduct + strSuffix, BindingFlags.Public | BindingFlags.Static);
            if (field == null)
            {
                throw new ArgumentException("unknown product: " + strProduct);
            }
            return (string)field.GetValue(null);
        }

        // runs the action if the component has it
        static void Run(OmniaSetupTools tools, string strMethod, params object[] args)
        {
            // Only public instance methods are found, by exact name. If the name is overloaded,
            // GetMethod throws AmbiguousMatchException. An action returning void gives null, so
            // only its header line is printed.
            MethodInfo method = typeof(OmniaSetupTools).GetMethod(strMethod, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
            {
                Console.WriteLine("----- {0}: not present", strMethod);
                return;
            }
            Console.WriteLine("----- {0}", strMethod);
            object result = method.Invoke(tools, args);
            if (result != null)
            {
                Console.WriteLine("      returned: {0}", result);
            }
        }
    }
}
