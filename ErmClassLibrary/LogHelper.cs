/*
 * Writes timestamped log messages for the whole library through static state that the host sets. A
 * message goes to the log file when one is set, otherwise to an optional print callback. When
 * writing the file throws, the error is sent to the Windows Application event log instead.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ErmClassLibrary
{
    public class LogHelper
    {
        public delegate void CallbackDelegate(string message);

        /// <summary>
        /// Null or empty means no file is set; ErmClass.Start sets it from GARMERIO_DIR.
        /// </summary>
        private static string _logFile;
        private static CallbackDelegate _printCallback;

        public static void SetLogFile(string logFile)
        {
            _logFile = logFile;
        }

        public static void SetPrintCallback(CallbackDelegate printCallback)
        {
            _printCallback = printCallback;
        }

        /// <summary>
        /// Logs the message and the stack trace as two entries, with newline characters removed
        /// from the trace.
        /// </summary>
        public static void LogErrorMessage(Exception exception)
        {
            LogInfoMessage(exception.Message);
            LogInfoMessage(exception.StackTrace.Replace("\n", ""));
        }

        public static void LogInfoMessage(string message)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(message))
                    return;

                // The callback receives messages only while no log file is set; once a file is
                // set, the file is used.
                if (string.IsNullOrWhiteSpace(_logFile) && _printCallback != null)
                {
                    LogInstallationMessage(message);
                    return;
                }

                if (string.IsNullOrWhiteSpace(_logFile))
                    return;

                // The file is opened and closed for each message, also when a write fails; concurrent
                // timer callbacks can collide here and fall into the event-log path.
                using (StreamWriter tw = File.Exists(_logFile) ? File.AppendText(_logFile) : File.CreateText(_logFile))
                {
                    tw.WriteLine(FormatMessage(message));
                    tw.WriteLine("==========================================");
                }
            }
            catch (Exception exception)
            {
                string errorMessage = string.Format("{0}{1}{2}", exception.Message, Environment.NewLine, exception.StackTrace);
                try
                {
                    LogEventLog(errorMessage);
                }
                catch (Exception)
                {
                    // With the event log out of reach too, the message is dropped rather than
                    // failing the caller.
                }
            }
        }

        /// <summary>
        /// Sends the formatted message to the print callback; without a callback, or for a blank
        /// message, nothing happens.
        /// </summary>
        public static void LogInstallationMessage(string message)
        {
            if (string.IsNullOrWhiteSpace(message) || _printCallback == null)
            {
                return;
            }

            if (_printCallback != null)
            {
                _printCallback(FormatMessage(message));
            }
        }

        /// <summary>
        /// Writes an Error entry under the GarmerioHomeService source in the Application log,
        /// creating the source if it does not exist yet.
        /// </summary>
        private static void LogEventLog(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;
            using (EventLog eventLog = new EventLog("Application"))
            {
                eventLog.Source = "GarmerioHomeService";
                if (!EventLog.SourceExists(eventLog.Source))
                {
                    // Creating an event source needs administrative rights; a failure here is caught
                    // by LogInfoMessage.
                    EventLog.CreateEventSource(eventLog.Source, "Application");
                }
                eventLog.WriteEntry(FormatMessage(message), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Prefixes DateTime.Now, formatted by the current culture, and a colon separator.
        /// </summary>
        private static string FormatMessage(string message)
        {
            return string.Format("{0} : {1}", DateTime.Now, message);
        }
    }
}
