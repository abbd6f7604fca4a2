/*
 * Runs ErmClass end to end in a throwaway install folder, with GARMERIO_DIR, PM2_HOME, PATH and
 * the working directory pointed at it and at the stubs. The test seeds aged and fresh archives and
 * MongoDB logs, starts the service, then polls the service log and the folder until start-up,
 * pruning, the weekly restart notice, size-based rotation, the nightly rotation and shutdown each
 * show. The nightly step is called through reflection rather than waited for.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using ErmClassLibrary;
using Xunit;

namespace Tests
{
    public class ErmClassTests
    {
        /// <summary>
        /// Polls up to 240 times at 500 ms, about two minutes, then asserts once more so that a
        /// timeout fails with the given description; a condition that is already true returns at
        /// once.
        /// </summary>
        private static void WaitFor(Func<bool> condition, string what)
        {
            for (int i = 0; i < 240 && !condition(); i++)
                Thread.Sleep(500);
            Assert.True(condition(), what);
        }

        /// <summary>
        /// GetProcessById throws ArgumentException when no process has that id, which counts as not
        /// running, just like an exited process.
        /// </summary>
        private static bool IsRunning(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        [Fact]
        public void ServiceRunsTheAppPrunesRotatesAndStops()
        {
            string install = TestFolder.CreateInstallFolder();
            string logs = Path.Combine(install, "logs");
            string serviceLog = Path.Combine(logs, "ERMService.log");
            // Fifteen days back: files this old are expected to be pruned, while the files written
            // today are kept.
            DateTime old = DateTime.Now.AddDays(-15);
            string[] oldFiles = { Path.Combine(logs, "Garmerio-Home_2020-01-01.zip"), Path.Combine(install, "mongodb", "log", "mongod.log.1") };
            string[] newFiles = { Path.Combine(logs, "Garmerio-Home_2020-01-02.zip"), Path.Combine(install, "mongodb", "log", "mongod.log") };
            foreach (string file in oldFiles.Concat(newFiles))
                File.WriteAllText(file, "old");
            foreach (string file in oldFiles)
                File.SetLastWriteTime(file, old);

            Environment.SetEnvironmentVariable("GARMERIO_DIR", install);
            Environment.SetEnvironmentVariable("PM2_HOME", Path.Combine(install, ".pm2"));
            // The stubs come first on PATH, joined with the Unix ':' separator, so their commands
            // are found before any installed ones.
            Environment.SetEnvironmentVariable("PATH", TestFolder.Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.CurrentDirectory = install;
            var erm = new ErmClass();
            erm.Start();

            WaitFor(() => File.Exists(serviceLog) && File.ReadAllText(serviceLog).Contains("ErmService started!"), "started");
            WaitFor(() => File.ReadAllText(Path.Combine(logs, "Garmerio-Home.log")).Contains("Garmerio Home is running"), "the app's lines reach its log");
            WaitFor(() => !oldFiles.Any(File.Exists), "old archives and MongoDB logs pruned");
            Assert.All(newFiles, file => Assert.True(File.Exists(file), file));

            // Expected restart: 00:05 on the next Monday not yet past. Run on a Wednesday, today's
            // 00:05 steps to the following Monday; run on a Monday at 00:03, today's 00:05 is
            // still ahead and is kept.
            DateTime restart = DateTime.Today.AddMinutes(5);
            while (restart.DayOfWeek != DayOfWeek.Monday || restart < DateTime.Now)
                restart = restart.AddDays(1);
            Assert.Contains("Next restart scheduled for: " + restart, File.ReadAllText(serviceLog));

            // Appends 100 chunks of 100001 zero bytes, just over ten million bytes, which the test
            // expects to trigger rotation; ReadWrite sharing lets it open the file while the
            // service may hold it open.
            using (var live = new FileStream(Path.Combine(logs, "Garmerio-Home.log"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                for (int chunk = 0; chunk < 100; chunk++)
                    live.Write(new byte[100001], 0, 100001);
            string zip = Path.Combine(logs, "Garmerio-Home_" + DateTime.Now.ToString("yyyy-MM-dd") + ".zip");
            // Rotation counts as finished once today's archive exists and no dated .log is left
            // beside it.
            WaitFor(() => File.Exists(zip) && Directory.GetFiles(logs, "Garmerio-Home_*.log").Length == 0, "rotated log zipped");
            using (ZipArchive archive = ZipFile.OpenRead(zip))
                Assert.Contains(archive.Entries, entry => entry.Name.StartsWith("Garmerio-Home_" + DateTime.Now.ToString("yyyy-MM-dd_")));

            // The nightly rotation, with no mongosh to rotate MongoDB's log and a damaged archive that
            // 7z can't add to: neither failure escapes the timer's callback, and the rotated log stays.
            File.WriteAllText(zip, "damaged");
            // An exception thrown inside MidnightRotation would reach this call as a
            // TargetInvocationException and fail the test.
            typeof(ErmClass).GetMethod("MidnightRotation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(erm, null);
            Assert.Single(Directory.GetFiles(logs, "Garmerio-Home_*.log"));

            // pm2's own pid and the app's pid are read from PM2_HOME so that both processes can be
            // checked after Stop.
            int[] pm2AndApp = new[] { "pm2.pid", "pids/Garmerio-Home-0.pid" }.Select(file => int.Parse(File.ReadAllText(Path.Combine(install, ".pm2", file)))).ToArray();
            Assert.All(pm2AndApp, pid => Assert.True(IsRunning(pid)));
            erm.Stop();
            WaitFor(() => !pm2AndApp.Any(IsRunning), "pm2 and the app stopped");
            Assert.Contains("ErmService stopped!", File.ReadAllText(serviceLog));
        }
    }
}
