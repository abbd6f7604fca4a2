/*
 * Exercises the library helpers one at a time: what CmdHelper returns and its exit code, where
 * LogHelper sends a message, how MongoHelper tells a local database host from a remote one, and
 * the error it raises when no server answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ErmClassLibrary;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        [Fact]
        public void CmdHelperReturnsStdoutElseStderrAndTheExitCode()
        {
            var cmdHelper = new CmdHelper("sh", string.Empty);
            // With text on stdout, stderr is ignored, and ExitCode reports the 3 that the shell
            // exited with.
            Assert.Equal("out", cmdHelper.ExecuteCommandWithOutput("-c \"echo out; echo err >&2; exit 3\""));
            Assert.Equal(3, cmdHelper.ExitCode());
            // Multi-line output comes back joined with Environment.NewLine, with no trailing
            // newline.
            Assert.Equal("a" + Environment.NewLine + "b", cmdHelper.ExecuteCommandWithOutput("-c \"echo a; echo b\""));
            // With stdout empty, the stderr text is returned instead, and ExitCode reflects this
            // latest run rather than the earlier 3.
            Assert.Equal("err", cmdHelper.ExecuteCommandWithOutput("-c \"echo err >&2\""));
            Assert.Equal(0, cmdHelper.ExitCode());
        }

        [Fact]
        public void LogHelperWritesToTheFileElseToTheCallbackAndDropsBlanks()
        {
            var printed = new List<string>();
            // A null log file sends messages to the print callback.
            LogHelper.SetLogFile(null);
            LogHelper.SetPrintCallback(message => printed.Add(message));
            LogHelper.LogInfoMessage("to the callback");
            // A whitespace-only message is dropped, so exactly one line is printed, ending with '
            // : ' and the text.
            LogHelper.LogInfoMessage(" ");
            Assert.Single(printed);
            Assert.EndsWith(" : to the callback", printed[0]);

            string logFile = Path.Combine(TestFolder.Create(), "test.log");
            LogHelper.SetLogFile(logFile);
            // Once a file is set, the callback gets nothing more and the empty message is dropped
            // as well.
            LogHelper.LogInfoMessage("to the file");
            LogHelper.LogInfoMessage("");
            Assert.Single(printed);
            Assert.Contains(" : to the file", File.ReadAllText(logFile));
            Assert.Equal(2, File.ReadAllLines(logFile).Length);

            // A log file that can't be written, and an event log store that can't be either.
            LogHelper.SetLogFile(Path.GetDirectoryName(logFile));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(logFile, "eventlog"));
            // The test passes only if LogInfoMessage returns without throwing; the finally clears
            // the variable so that later tests are unaffected.
            try
            {
                LogHelper.LogInfoMessage("dropped");
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }

        [Fact]
        public void OnlyAnotherHostsDatabaseIsRemote()
        {
            var mongoHelper = new MongoHelper();
            // Both loopback forms and this machine's own IPv4 address count as local; only another
            // host name is remote.
            Assert.False(mongoHelper.IsDatabaseRemote("localhost:27017"));
            Assert.False(mongoHelper.IsDatabaseRemote("127.0.0.1:27017"));
            Assert.False(mongoHelper.IsDatabaseRemote(new NetworkHelper().GetLocalIPv4Address() + ":27017"));
            Assert.True(mongoHelper.IsDatabaseRemote("mongo.garmerio.test:27017"));
        }

        [Fact]
        public void CheckMongoConnectionRefusesAPortWhereNothingListens()
        {
            // Port 0 lets the OS choose a free port, and stopping the listener leaves a port where
            // nothing is expected to listen.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The 1000 ms server selection timeout keeps the failure quick, and the failure
            // surfaces as a plain Exception carrying this fixed message.
            var error = Assert.Throws<Exception>(() => new MongoHelper().CheckMongoConnection(
                "garmerio", "garmerio", "p@ss:word", "127.0.0.1:" + port, "serverSelectionTimeoutMS=1000"));
            Assert.Equal("Invalid MongoDB parameters", error.Message);
        }
    }
}
