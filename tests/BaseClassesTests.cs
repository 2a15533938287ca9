/*
 * Unit tests for the installer's base helpers: GenericTask's GUI notifications, and
 * ErrorInfoSupport's messages, log file and trace events. They also cover CFileIni's reading and
 * writing of ini files, and WinServiceManager's failure paths when no service control manager is
 * reachable. Results are checked right after each fire, so the tests rely on handlers being called
 * synchronously. The log tests look for the log beside the library's assembly, with today's date
 * prefixed to the file name, and delete it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using Elvovia.Setup.ClassLibraries.CustomActions;
using Xunit;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Tests
{
    public class BaseClassesTests
    {
        /// <summary>
        /// Exposes the protected SetErrorInfo and sets the protected log name, so a test can raise
        /// errors into a log file of its own.
        /// </summary>
        class ErrorProbe : ErrorInfoSupport
        {
            public ErrorProbe(string strFileLog) { ApplicationIdCode = 0; _strFileLog = strFileLog; }
            public void Set(int iError, Exception ex, string strInfo) { SetErrorInfo(iError, ex, strInfo); }
        }

        static string LogPath(string strFileLog)
        {
            string dir = Path.GetDirectoryName(typeof(ErrorInfoSupport).Assembly.Location);
            // Builds the name the library is expected to give its log: the yyyyMMdd_ date prefix
            // plus the given name, in the assembly's directory.
            return Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd_") + strFileLog);
        }

        [Fact]
        public void GenericTask_ListenerReceivesEachActionElement()
        {
            var task = new GenericTask();
            var received = new List<GenericTaskActionElement>();
            task.SetEventHandler((s, e) => received.Add(e.actionInfo));

            // Covers four overloads. The first takes action, variable and value, with the status
            // defaulting to Normal, and the second adds an explicit status. The third takes a step
            // counter, 3 of 7, which becomes "Step 3/7". The fourth takes a variable name, a
            // second string and a counter.
            task.FireNotifyGuiEvent("act", "var", "val");
            task.FireNotifyGuiEvent("act", "var", "val", "Error");
            task.FireNotifyGuiEvent("copy", 3, 7);
            task.FireNotifyGuiEvent("v", "backup", 2, 5);

            Assert.Equal(4, received.Count);
            Assert.Equal(new[] { "var", "val", "Normal" }, new[] { received[0].VariableName, received[0].VariableValue, received[0].VariableStatus });
            Assert.Equal("Error", received[1].VariableStatus);
            Assert.Equal("Step 3/7", received[2].StatusMessage);
            Assert.Equal(7, received[2].StatusCounterMax);
            Assert.Equal("v", received[3].VariableName);
            Assert.Equal("Step 2/5", received[3].StatusMessage);
        }

        [Fact]
        public void ErrorInfoSupport_MessagesLogAndTraceEvents()
        {
            // A fresh name per run keeps the three expected lines apart from any earlier run's
            // log.
            string strFileLog = "trunk_" + Guid.NewGuid().ToString("N") + ".log";
            var probe = new ErrorProbe(strFileLog);
            try
            {
                probe.Set(ErrorInfoSupport.ERROR_COPY_DIR, new IOException("disk full"), @"C:\Omnia");
                // Format: the error's description, " - Path: " with the info string, then " -
                // Error Details: " with the exception message; the prefixed form adds "###ERROR: "
                // in front.
                Assert.Equal(@"Copy directory failed - Path: C:\Omnia - Error Details: disk full", probe.LastErrorCodeString);
                Assert.Equal(@"###ERROR: Copy directory failed - Path: C:\Omnia - Error Details: disk full", probe.LastErrorCodePrefixString);

                var statuses = new List<string>();
                probe.SetEventHandler((s, e) => statuses.Add(e.actionInfo.VariableStatus + ":" + e.actionInfo.VariableValue));
                // Log only writes the file and raises no event, which is why statuses ends with
                // two entries while the file has three lines.
                probe.Log("plain line");
                probe.FireLogWindowTraceEvent("bad thing", "Error");
                probe.FireLogWindowTraceEvent("odd thing", "Warning");

                Assert.Equal(new[] { "Error:bad thing", "Warning:odd thing" }, statuses);
                string[] lines = File.ReadAllLines(LogPath(strFileLog));
                Assert.Equal(3, lines.Length);
                // Each line starts with a two-two-four digit date and a time to the millisecond;
                // errors and warnings get "###ERROR: " and "#WARNING: " before their text.
                Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d\.\d{3} plain line$", lines[0]);
                Assert.EndsWith(" ###ERROR: bad thing", lines[1]);
                Assert.EndsWith(" #WARNING: odd thing", lines[2]);
            }
            finally { File.Delete(LogPath(strFileLog)); }
        }

        [Fact]
        public void CFileIni_WritesAndReadsThroughTheKernel32StandIn()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            // A CRLF file with one spaced key, so the final check shows how rewrites change the
            // layout.
            File.WriteAllText(file, "[Main]\r\nName = old\r\n\r\n[Other]\r\nX=1\r\nRatio=1.5\r\n");
            try
            {
                var ini = new CFileIni(file);
                // Section and key names match regardless of case: this rewrites Main/Name, and the
                // rewritten line loses its spaces as "Name=new".
                ini.IniWriteValueString("main", "NAME", "new");
                ini.IniWriteValueString("Main", "Count", "42");
                // A missing section is appended at the end of the file; a missing key in an
                // existing section goes after that section's last key, ahead of the blank line.
                ini.IniWriteValueString("Flags", "On", "1");

                Assert.Equal("new", ini.IniReadValueString("Main", "name"));
                Assert.Equal(42, ini.IniReadValueInt("Main", "Count", -1));
                Assert.True(ini.IniReadValueBool("Flags", "On", false));
                Assert.Equal("1", ini.IniReadValueString("Other", "X"));
                // Missing keys and missing sections both fall back to the given default.
                Assert.Equal("dflt", ini.IniReadValueString("Main", "Missing", "dflt"));
                Assert.Equal(7, ini.IniReadValueInt("NoSection", "Count", 7));
                Assert.True(ini.IniReadValueBool("Main", "Missing", true));
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // Float parsing follows the current culture, so en-US is set for "1.5" and the
                // previous culture is restored even when the assert fails.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                try { Assert.Equal(1.5f, ini.IniReadValueFloat("Other", "Ratio", -1f)); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
                Assert.Equal("[Main]\r\nName=new\r\nCount=42\r\n\r\n[Other]\r\nX=1\r\nRatio=1.5\r\n[Flags]\r\nOn=1\r\n", File.ReadAllText(file));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void WinServiceManager_WithoutServiceControlManager_TakesErrorPath()
        {
            var wsm = new WinServiceManager("OmniaTestService", "Omnia Test", "descr", @"C:\Omnia\svc.exe");
            var events = new List<GenericTaskActionElement>();
            wsm.SetEventHandler((s, e) => events.Add(e.actionInfo));

            // With no reachable service control manager, each operation returns false and sets its
            // own error code. Registering also raises an "error" event carrying the ###ERROR
            // message, and stopping raises a "stop" event naming the service.
            Assert.False(wsm.RegisterService());
            Assert.Equal(ErrorInfoSupport.ERROR_REGISTER_SERVICE, wsm.LastErrorCode);
            Assert.StartsWith("Register windows service failed - Service Name: OmniaTestService", wsm.LastErrorCodeString);
            Assert.Contains(events, e => e.ActionType == "error" && e.StatusMessage.Contains("###ERROR: Register windows service failed"));

            Assert.False(wsm.StartService(1000));
            Assert.Equal(ErrorInfoSupport.ERROR_START_WIN_SERVICES, wsm.LastErrorCode);
            Assert.False(wsm.StopService(1000));
            Assert.Equal(ErrorInfoSupport.ERROR_STOP_WIN_SERVICES, wsm.LastErrorCode);
            Assert.Contains(events, e => e.ActionType == "stop" && e.VariableValue == "OmniaTestService");

            // Known statuses map to words with spaces; a value outside the enum gives "Unknown".
            Assert.Equal("Start Pending", wsm.GetServiceStatusDescription(ServiceControllerStatus.StartPending));
            Assert.Equal("Paused", wsm.GetServiceStatusDescription(ServiceControllerStatus.Paused));
            Assert.Equal("Unknown", wsm.GetServiceStatusDescription((ServiceControllerStatus)99));
        }
    }
}
