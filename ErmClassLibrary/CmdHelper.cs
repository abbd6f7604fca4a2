/*
 * Runs an external program as a hidden child process and collects its standard error and output as
 * text. Each instance creates one Process and reuses it for every call, so a file name, arguments,
 * working directory or encoding set by one call stays in StartInfo for the next unless it is
 * overwritten. Each ExecuteCommand variant fills in StartInfo, then ProcessCommand starts the
 * process and gathers output asynchronously until it exits or times out. The text is then either
 * logged through LogHelper or returned. QuoteArgument builds single quoted arguments for callers
 * that put user values on a command line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace ErmClassLibrary
{
    public class CmdHelper
    {
        public Process CurrentProcess { get; set; }

        public string Arguments
        {
            get
            {
                return (CurrentProcess == null || CurrentProcess.StartInfo == null)
                    ? string.Empty
                    : CurrentProcess.StartInfo.Arguments;
            }
            set
            {
                if (CurrentProcess != null && CurrentProcess.StartInfo != null)
                    CurrentProcess.StartInfo.Arguments = value;
            }
        }

        /// <summary>
        /// CMD.exe starts with no arguments; callers pass them per call, such as "/C ...", and the
        /// ExecuteCommand overloads write them into StartInfo.
        /// </summary>
        public CmdHelper()
          : this("CMD.exe", string.Empty)
        {
        }
        
        public CmdHelper(string workingDirectory)
          : this("CMD.exe", string.Empty, workingDirectory)
        {
        }

        /// <summary>
        /// All three streams are redirected and shell execution is off, which .NET requires for
        /// redirection; stdin is redirected but never written, and closed once the process starts.
        /// </summary>
        public CmdHelper(string fileName, string arguments)
        {
            CurrentProcess = new Process()
            {
                StartInfo =
                {
                  UseShellExecute = false,
                  RedirectStandardOutput = true,
                  RedirectStandardError = true,
                  RedirectStandardInput = true,
                  CreateNoWindow = true,
                  FileName = fileName,
                  Arguments = arguments
                }
            };
        }

        public CmdHelper(string fileName, string arguments, string workingDirectory)
          : this(fileName, arguments)
        {
            CurrentProcess.StartInfo.WorkingDirectory = workingDirectory;
        }

        /// <summary>
        /// Wraps a value in double quotes so the standard Windows argument parsing reads it back
        /// unchanged; null or empty gives an empty quoted pair. Backslashes matter only when they
        /// come right before a quote, so they are counted and written out once the next character
        /// is known.
        /// </summary>
        internal static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "\"\"";

            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Before a quote, n pending backslashes become 2n+1 so that the quote itself is
                // escaped: the value a"b becomes "a\"b". Before any other character they are
                // written unchanged.
                quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                quoted.Append(c);
            }

            // Trailing backslashes are doubled so they don't escape the closing quote: C:\dir\
            // becomes "C:\dir\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Returns stderr then stdout, each with its lines joined by new lines.
        /// </summary>
        private string[] ProcessCommand(int timeout)
        {
            List<string> stdErrLines = new List<string>();
            List<string> stdOutLines = new List<string>();

            // Data is null once a stream ends.
            DataReceivedEventHandler errorReceived = new DataReceivedEventHandler((sender, e) => { if (e.Data != null) stdErrLines.Add(e.Data); });
            DataReceivedEventHandler outputReceived = new DataReceivedEventHandler((sender, e) => { if (e.Data != null) stdOutLines.Add(e.Data); });
            CurrentProcess.ErrorDataReceived += errorReceived;
            CurrentProcess.OutputDataReceived += outputReceived;
            CurrentProcess.Start();
            // Nothing is ever written to stdin, so it is closed at once and a program that reads it
            // sees its end instead of waiting.
            CurrentProcess.StandardInput.Close();
            CurrentProcess.BeginErrorReadLine();
            CurrentProcess.BeginOutputReadLine();            
            // The timeout is in milliseconds; when it passes, the wait just returns, the process
            // is left running, and the output so far is returned.
            CurrentProcess.WaitForExit(timeout);
            // WaitForExit with a timeout does not wait for the asynchronous readers to finish, so
            // this pause gives them time to deliver the last lines before reading is cancelled.
            System.Threading.Thread.Sleep(500);
            CurrentProcess.CancelErrorRead();
            CurrentProcess.CancelOutputRead();
            // The handlers are removed because later calls on this instance start the same Process
            // object again; left attached, they would pile up and keep filling lists from earlier
            // calls.
            CurrentProcess.ErrorDataReceived -= errorReceived;
            CurrentProcess.OutputDataReceived -= outputReceived;
            return new[] { string.Join(Environment.NewLine, stdErrLines), string.Join(Environment.NewLine, stdOutLines) };
        }

        public void ExecuteCommand()
        {
            // 86400000 ms is 24 hours; an empty file name and empty arguments keep whatever
            // StartInfo already holds.
            ExecuteCommand(string.Empty, string.Empty, 86400000);
        }

        public void ExecuteCommand(string arguments)
        {
            ExecuteCommand(string.Empty, arguments, 86400000);
        }

        public void ExecuteCommand(string arguments, int timeout)
        {
            ExecuteCommand(string.Empty, arguments, timeout);
        }

        /// <summary>
        /// Empty or whitespace fileName and arguments leave the previous values in place, so the
        /// reused process reruns the last command. With readOutput set, stderr and then stdout are
        /// each logged as one message, and LogHelper drops either one if it is blank.
        /// </summary>
        public void ExecuteCommand(string fileName, string arguments, int timeout = 86400000, bool readOutput = true)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                CurrentProcess.StartInfo.FileName = fileName;
            }

            if (!string.IsNullOrWhiteSpace(arguments))
            {
                CurrentProcess.StartInfo.Arguments = arguments;
            }

            var output = ProcessCommand(timeout);
            if (readOutput)
            {
                LogHelper.LogInfoMessage(output[0]);
                LogHelper.LogInfoMessage(output[1]);
            }
        }

        public void ExecuteCommand(string fileName, string arguments, string workingDirectory, int timeout = 86400000, bool readOutput = true)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                CurrentProcess.StartInfo.FileName = fileName;
            }

            if (!string.IsNullOrWhiteSpace(arguments))
            {
                CurrentProcess.StartInfo.Arguments = arguments;
            }

            if (!string.IsNullOrWhiteSpace(workingDirectory))
            {
                CurrentProcess.StartInfo.WorkingDirectory = workingDirectory;
            }

            // UTF-8 is set on the shared StartInfo and remains in effect for later calls on this
            // instance.
            CurrentProcess.StartInfo.StandardOutputEncoding = Encoding.UTF8;

            var output = ProcessCommand(timeout);
            if (readOutput)
            {
                // Every line-break style becomes CRLF: a\rb\n turns into a\nb\n and then
                // a\r\nb\r\n.
                string stdErr = output[0].Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
                string stdOut = output[1].Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
                LogHelper.LogInfoMessage(stdErr);
                // The leading line break puts stdout on its own line below the entry's time stamp;
                // an empty stdout stays whitespace-only and is not logged.
                LogHelper.LogInfoMessage("\r\n" + stdOut);
            }
        }
        public string ExecuteCommandWithOutput(string arguments)
        {
            return ExecuteCommandWithOutput(string.Empty, arguments, 86400000);
        }
        /// <summary>
        /// Returns stdout, or stderr when stdout is empty, or an empty string when readOutput is
        /// false; nothing is logged.
        /// </summary>
        public string ExecuteCommandWithOutput(string fileName, string arguments, int timeout = 86400000, bool readOutput = true)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                CurrentProcess.StartInfo.FileName = fileName;
            }

            if (!string.IsNullOrWhiteSpace(arguments))
            {
                CurrentProcess.StartInfo.Arguments = arguments;
            }

            var output = ProcessCommand(timeout);
            if (!readOutput)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(output[1]))
            {
                return output[0];
            }

            return output[1];
        }

        /// <summary>
        /// Returns the exit code of the last run; Process.ExitCode throws InvalidOperationException
        /// if that process has not exited, for example after a timeout.
        /// </summary>
        public int ExitCode()
        {
            return CurrentProcess.ExitCode;
        }
    }
}
