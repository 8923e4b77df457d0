/*
 * Checks the BoosterCube App by creating one App per test through reflection, calling a non-public
 * step on it and capturing what that step writes to the console. One test instead starts
 * BoosterCube.exe under mono and checks its full output and exit code. The deletion and registry
 * tests first build their own directories and current-user keys, then check both what is left and
 * the lines reported.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace BoosterCube.Tests
{
    // One class, so xunit runs these one after another: each swaps Console.Out.
    public class JobTests
    {
        /// <summary>
        /// Passing true makes a missing App type throw instead of leaving AppType null.
        /// </summary>
        private static readonly Type AppType = Type.GetType("BoosterCube.App, BoosterCube", true);
        /// <summary>
        /// xunit builds a new test class instance for each test, so no App state carries between
        /// tests.
        /// </summary>
        private readonly object app = Activator.CreateInstance(AppType);

        /// <summary>
        /// Console.Out is shared by the whole process, so it is restored in finally even if the
        /// step throws.
        /// </summary>
        private string RunStep(string name, params object[] args)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                // A wrong name makes GetMethod return null, so Invoke then throws
                // NullReferenceException.
                AppType.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(app, args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void StartPrintsVersionThenRefusesThisPlatform()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BoosterCube.exe");
            // The quotes keep a base directory with spaces as one argument; redirecting output
            // requires UseShellExecute false.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { RedirectStandardOutput = true, UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                // Reading to the end before waiting stops a full output pipe from stalling the
                // child.
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                // Dropping empty entries discards the text after the final newline.
                Assert.Equal(new[] { "Version 1.0v", "- Sorry, your operating system is not supported." },
                    output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        [Fact]
        public void DeleteFilesEmptiesEachRootAndReportsAMissingOne()
        {
            var parent = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "BoosterCube.Tests." + Guid.NewGuid().ToString("N"))).FullName;
            // The middle root is never created, so it must be reported while the third root is
            // still emptied.
            string[] roots = { Path.Combine(parent, "first"), Path.Combine(parent, "missing"), Path.Combine(parent, "second") };
            foreach (var root in new[] { roots[0], roots[2] })
            {
                var deep = Directory.CreateDirectory(Path.Combine(root, "a", "b")).FullName;
                File.WriteAllText(Path.Combine(root, "top.tmp"), "x");
                File.WriteAllText(Path.Combine(deep, "deep.tmp"), "x");
            }
            try
            {
                var output = RunStep("DeleteFiles", new object[] { roots });
                Assert.Empty(Directory.GetFileSystemEntries(roots[0]));
                Assert.Empty(Directory.GetFileSystemEntries(roots[2]));
                Assert.Contains("- " + roots[1] + ": Directory does not exist", output);
                Assert.Contains("[1/3] Completed deletion of temp folders", output);
            }
            finally
            {
                Directory.Delete(parent, true);
            }
        }

        [Fact]
        public void ClearGPUCacheRunsThroughTheDevice()
        {
            var output = RunStep("ClearGPUCache");
            Assert.Contains("-> Clearing GPU Cache", output);
            Assert.Contains("[1/3] Completed clearing GPU cache", output);
        }

        [Fact]
        public void ClearTempRegistriesDeletesPresentKeysAndReportsAbsentOnes()
        {
            const string explorer = @"Software\Microsoft\Windows\CurrentVersion\Explorer\";
            string[] present = { explorer + "RecentDocs", explorer + "SearchHistory" };
            string[] absent = { explorer + "RunMRU", explorer + "Temporary Internet Files" };
            // Passing false makes deleting a key that is already gone a no-op, so the absent keys
            // are reliably missing.
            foreach (var path in absent)
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
            foreach (var path in present)
            {
                // The value sits in a subkey, so only deleting the whole tree makes OpenSubKey
                // return null.
                using (var key = Registry.CurrentUser.CreateSubKey(path))
                using (var subkey = key.CreateSubKey("Item"))
                {
                    subkey.SetValue("Name", "test");
                }
            }

            var output = RunStep("ClearTempRegistries");

            foreach (var path in present)
            {
                Assert.Null(Registry.CurrentUser.OpenSubKey(path));
                Assert.Contains("Deleted registry key: " + path, output);
            }
            foreach (var path in absent)
            {
                Assert.Contains("Registry key not found: " + path, output);
            }
            Assert.Contains("[1/3] Completed cleaning temporary registries", output);
        }
    }
}
