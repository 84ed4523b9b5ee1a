/*
 * Installs a Windows Installer package named by the first argument, then starts the program at the
 * path given by the second. Main finds the folder holding this executable, which InstallUpdate
 * uses as msiexec's working directory and as the base for the files it deletes afterwards. A
 * marker file turns off all deletions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Velocity.Updater {
    class Program {
        private const string MessageBoxTitle = "Velocity Updater";
        private static string _updateFolder;
        /// <summary>
        /// True when UpdaterTestMode.txt exists relative to the current directory, not the update
        /// folder; TryDeleteFile then deletes nothing.
        /// </summary>
        private static bool _testMode;

        static void Main(string[] args) {
            // Don't attempt to update if incorrect parameters were passed (only happens if the user runs it directly)
            if (args.Length != 2) {
                return;
            }

            // CodeBase is a URI, so Uri.LocalPath turns it into a plain file path.
            _updateFolder = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            _testMode = File.Exists("UpdaterTestMode.txt");

            InstallUpdate(args[0]);
            StartVelocity(args[1]);
        }

        private static void InstallUpdate(string installerFileName) {
            // msiexec gets the bare name, resolved against WorkingDirectory; this full path is
            // used only for the deletion below.
            string fullInstallerFileName = Path.Combine(_updateFolder, installerFileName);

            // msiexec is the command line util used to install Windows Installer packages
            Process process = Process.Start(new ProcessStartInfo("msiexec") {
                                                                                Arguments = $"/package \"{installerFileName.Replace("\"", "")}\" /passive",
                                                                                WorkingDirectory = _updateFolder
                                                                            });
            // Waiting keeps the installer file in place until msiexec finishes, and holds back the
            // relaunch until then.
            process.WaitForExit();

            // The MSI installers return 1602 if the user cancelled
            if (process.ExitCode != 0 && process.ExitCode != 1602)
                MessageBox.Show($"Sorry, error #{process.ExitCode} occured when attempting to update.", MessageBoxTitle);

            TryDeleteFile(fullInstallerFileName);

            // Don't unnecessarily re-download the same update in the future
            TryDeleteFile(Path.Combine(_updateFolder, "downloaded.txt"));
        }

        /// <summary>
        /// Errors are swallowed so that a locked file cannot stop the relaunch.
        /// </summary>
        private static void TryDeleteFile(string path) {
            try {
                if (!_testMode && File.Exists(path)) {
                    File.Delete(path);
                }
            } catch {}
        }
        
        private static void StartVelocity(string velocityPath) {
            try {
                // If the start fails, the error message is shown to the user instead of ending the
                // updater with an exception.
                Process.Start(new ProcessStartInfo(velocityPath));
            }
            catch (Exception e) {
                MessageBox.Show("Sorry, not able to restart Velocity.\nError: " + e.Message, MessageBoxTitle);
            }
        }
    }
}
