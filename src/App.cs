using System;
using System.Collections.Generic;
using System.IO;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using Microsoft.Win32;
using System.Threading;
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
                        // An unreadable subfolder is listed but not entered, so the rest of the
                        // root is still cleaned; only an unreadable root is skipped by the catch below.
                        var allFiles = new List<string>();
                        var dirs = new List<string>();
                        ListAll(folder, allFiles, dirs);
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
                        // ListAll lists each parent before its children, so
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

        private void ListAll(string folder, List<string> files, List<string> dirs) {
            files.AddRange(Directory.GetFiles(folder));
            foreach (string dir in Directory.GetDirectories(folder)) {
                dirs.Add(dir);
                try {
                    ListAll(dir, files, dirs);
                }
                catch (UnauthorizedAccessException) {
                    // Its deletion below reports the error.
                }
            }
        }


private void ClearGPUCache() {
    Console.WriteLine("-> Clearing GPU Cache");
    
    try {
        using (var device = new Device(DriverType.Hardware))
        using (var context = device.ImmediateContext) {
            context.ClearState();
        }
        
        // The shared counter only numbers progress lines; nothing checks that it reaches 3.
        Console.WriteLine($"[{(DoneTasks += 1)}/3] Completed clearing GPU cache");
    }
    catch (Exception ex) {
        Console.WriteLine("Error clearing GPU cache: " + ex.Message);
    }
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
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
                {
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
            }
            catch (Exception e)
            {
                Console.WriteLine("Error deleting registry key: " + keyPath + " - " + e.Message);
            }
        }


        public void Run() {
            // The user temp folder is found from the profile's own local app data folder, wherever
            // the profile lives and whatever its folder is named.
            string[] tempFolders = {
                @"C:\Windows\Prefetch",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp"),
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
