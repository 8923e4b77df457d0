using System;
using System.IO;
using System.Timers;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Microsoft.Win32;
using System.Threading;
using System.Security.Principal;
using Timer = System.Timers.Timer;

namespace BoosterCube
{
    internal class App
    {
        public static string Version = "1.0v";
        private static Timer aTimer;
        private int DoneTasks = 0;

        /// <summary>
        /// Deletes one folder and everything under it, logging the result. Errors are caught and
        /// reported, so one failure never stops the caller's loop.
        /// </summary>
        private void DeleteTempFolders(string folder) {
            try {
                if (Directory.Exists(folder)) {
                    Console.WriteLine("Attempting to delete folder: " + folder);
                    Directory.Delete(folder, true); // Force delete without recycle bin
                    Console.WriteLine("[+] Deleted folder: " + folder);
                }
                else {
                    Console.WriteLine("[-] Folder does not exist: " + folder);
                }
            }
            catch (UnauthorizedAccessException ex) {
                Console.WriteLine($"[-] {folder}: Access Denied ({ex.Message})");
            }
            catch (IOException ex) {
                Console.WriteLine($"[-] {folder}: Locked or in use ({ex.Message})");
            }
            catch (Exception ex) {
                Console.WriteLine($"[-] {folder}: General Error ({ex.Message})");
            }
        }

        /// <summary>
        /// Files are deleted first and folders second, so a locked file can keep its folder alive
        /// without blocking the other files.
        /// </summary>
        private void DeleteFiles(string[] tempFolders) {
            foreach (string folder in tempFolders) {
                if (Directory.Exists(folder)) {
                    Console.WriteLine("> Scanning: " + folder);
                    try {
                        // If listing throws, for example on an unreadable subfolder, the catch
                        // below skips both passes for this whole root.
                        string[] allFiles = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
                        foreach (string file in allFiles) {
                            try {
                                File.Delete(file);
                                Console.WriteLine("✓ Deleted file: " + file);
                            }
                            catch (UnauthorizedAccessException) {
                                Console.WriteLine($"- {file}: Access Denied");
                            }
                            catch (IOException ex) {
                                Console.WriteLine($"- {file}: Locked or in use ({ex.Message})");
                            }
                        }
                        Console.WriteLine("Deleting Temp Folders...");
                        var dirs = Directory.GetDirectories(folder, "*", SearchOption.AllDirectories);
                        // Directory.GetDirectories lists each parent before its children, so
                        // deleting a parent recursively removes its subfolders, and later entries
                        // for them only print "Folder does not exist".
                        foreach (string dir in dirs) {
                            DeleteTempFolders(dir);
                        }
                    }
                    catch (Exception ex) {
                        Console.WriteLine($"- Error processing {folder}: {ex.Message}");
                    }
                }
                else {
                    Console.WriteLine($"- {folder}: Directory does not exist");
                }
            }
            // This step is always counted, even when every root was missing or failed.
            Console.WriteLine($"[{(DoneTasks += 1)}/3] Completed deletion of temp folders");
        }


private void ClearGPUCache() {
    Console.WriteLine("-> Clearing GPU Cache");
    
    var device = new Device(DriverType.Hardware);
    var context = device.ImmediateContext;
    
    context.ClearState();
    
    // The shared counter only numbers progress lines; nothing checks that it reaches 3.
    Console.WriteLine($"[{(DoneTasks += 1)}/3] Completed clearing GPU cache");
}

        /// <summary>
        /// DeleteRegistryKey catches its own errors, so one missing or protected key does not stop
        /// the others or the progress line.
        /// </summary>
        private void ClearTempRegistries()
        {
            try
            {
                string recentdocs = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\RecentDocs";
                DeleteRegistryKey(recentdocs);

                string runmru = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\RunMRU";
                DeleteRegistryKey(runmru);

                string inetcache = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Temporary Internet Files";
                DeleteRegistryKey(inetcache);

                string searchKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\SearchHistory";
                DeleteRegistryKey(searchKey);

                Console.WriteLine($"[{(DoneTasks += 1)}/3] Completed cleaning temporary registries");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error clearing registry: " + ex.Message);
            }
        }

        private void DeleteRegistryKey(string keyPath)
        {
            try
            {
                // Opened writable so the tree can be deleted. A null result means the key does not
                // exist under the current user.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true);
                if (key != null)
                {
                    key.DeleteSubKeyTree("");
                    Console.WriteLine("Deleted registry key: " + keyPath);
                }
                else
                {
                    Console.WriteLine("Registry key not found: " + keyPath);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error deleting registry key: " + keyPath + " - " + e.Message);
            }
        }


        public void Run() {
            string computerUser = Environment.UserName;

            // The user temp path is built from the account name, so a profile folder with a
            // different name is reported as missing.
            string[] tempFolders = {
                @"C:\Windows\Prefetch",
                @"C:\Users\" + computerUser + @"\AppData\Local\Temp",
                @"C:\Windows\Temp"
            };

            // Each step handles its own output, and End then terminates the process.
            DeleteFiles(tempFolders);
            ClearGPUCache();
            ClearTempRegistries();
            End();
        }
        public void End() {
                Console.WriteLine("We are Done Here :D\nClosing in 3 Seconds");
                // AutoReset is false, so the timer fires once. Environment.Exit runs on a pool
                // thread and ends the process while the loop below is still sleeping.
                aTimer = new Timer(3000);
                aTimer.Elapsed += (sender, e) => Environment.Exit(0);
                aTimer.AutoReset = false;
                aTimer.Enabled = true;
                // Keeps the main thread alive until the timer fires. Without it, Main would return
                // before the three seconds pass.
                while(aTimer.Enabled){
                    Thread.Sleep(100);
                }
        }
    }
}
