/*
 * Checks a plain-text manifest on an update server for a newer build of the running application
 * and, if the user accepts, downloads the installer, checks its hash and passes it to a separate
 * launcher process. PerformUpdateCheck shows frmUpdateChecker, which calls CheckForUpdate on a
 * worker thread, downloads the zip named in the manifest and verifies it with VerifySha256. On
 * success control returns to LaunchInstaller, which extracts the first MSI from the zip into a new
 * UpdaterTemp_ folder and starts UpdateLauncher.exe. The package file name saved through
 * IUpdaterDetails lets DeleteOldUpdaterFiles remove the downloaded zip and those folders on a
 * later run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Ionic.Zip;
using System.Security.Cryptography;

namespace Utilities
{
    /// <summary>
    /// Lets the host keep the file name of the last downloaded package between runs, so
    /// DeleteOldUpdaterFiles can find that file in the temp folder.
    /// </summary>
    public interface IUpdaterDetails
    {
        string LastUpdatePackage { get; set; }
    }

    public static class UpdateChecker
    {
        #region Enums
        public enum UpdateResult
        {
            UpToDate,
            UpdateAvailable,
            UnknownApplication,
            ServerUncontactable,
            Error
        }
        #endregion

        /// <summary>
        /// Relative installer URLs in the manifest are resolved against this root, so the trailing
        /// slash matters: with it, "x.zip" resolves under "/apps/"; without it, the "apps" segment
        /// would be replaced.
        /// </summary>
        private const string websiteRoot = "https://updates.example/apps/";

        /// <summary>
        /// Runs the modal check dialog and acts on how it closed. DialogResult.Yes means a verified
        /// installer is on disk, so it is launched and this process exits with code 0. Other
        /// outcomes show the dialog's message, except a rejected update, which shows nothing.
        /// </summary>
        public static bool PerformUpdateCheck(Form parent, IUpdaterDetails updaterDetails)
        {
            using (frmUpdateChecker check = new frmUpdateChecker(websiteRoot, parent))
            {
                DialogResult dr = check.ShowDialog();
                if (dr == DialogResult.Yes)
                {
                    try
                    {
                        LaunchInstaller(check.DownloadedInstallerPath, updaterDetails);
                        Environment.Exit(0);
                    }
                    catch (Exception ex)
                    {
                        // Reached if extraction or launching throws before Environment.Exit runs,
                        // so the application keeps running.
                        MessageBox.Show(parent, "Failed to launch installer:\n" + ex.Message,
                            "Update Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    if (check.ReturnReason == frmUpdateChecker.CancelReason.UpToDate)
                    {
                        MessageBox.Show(parent, check.ReturnMessage, "Update Check",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (check.ReturnReason == frmUpdateChecker.CancelReason.Error)
                    {
                        MessageBox.Show(parent, check.ReturnMessage, "Update Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            // Every path that gets this far returns false, since a successful launch has already
            // exited the process.
            return false;
        }

        #region App Update Info class

        /// <summary>
        /// One available update as read from the manifest; CheckForUpdate makes InstallerUrl
        /// absolute before storing it here.
        /// </summary>
        public class AppUpdateInfo
        {
            public string LatestVersion { get; set; }
            public string InstallerUrl { get; set; }
            public string Sha256 { get; set; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks for an available update.
        /// </summary>
        public static UpdateResult CheckForUpdate(string websiteRoot, out string message, out AppUpdateInfo info)
        {
            // The out values are set first, so every return path, including the catch blocks,
            // leaves info null unless an update is found.
            info = null;
            message = "";

            // This is the same path that DownloadToTemp writes to, because it names the file after
            // the URL's last segment; the finally block deletes it.
            string tempFile = Path.Combine(Path.GetTempPath(), "latestversions.txt");
            try
            {
                // Timeouts and HTTP failures surface as WebException, which is mapped to
                // ServerUncontactable below.
                DownloadToTemp(websiteRoot + "latestversions.txt", 8000); // 8 sec timeout

                string[] lines = File.ReadAllLines(tempFile);
                string currentApp = null;
                string latestVersionStr = null;
                string installerUrl = null;
                string sha256 = null;
                // The section name is compared with this title exactly and case-sensitively, using
                // the text after '#'.
                string appToFind = GetAssemblyTitle();

                // Manifest format: blank lines and lines starting with "//" are skipped, and a
                // "#Name" line opens an app section. Inside the matching section, Version=, Url=
                // and Sha256= lines set the values; keys are case-insensitive and a later
                // duplicate key overwrites an earlier one.
                foreach (string line in lines)
                {
                    string trimmedLine = line.Trim();
                    if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.StartsWith("//"))
                        continue;

                    // A new header resets all three values, so keys never carry over between
                    // sections; if the app's header appears again before all three were found,
                    // only values after the last header count.
                    if (trimmedLine.StartsWith("#"))
                    {
                        currentApp = trimmedLine.Substring(1).Trim();
                        latestVersionStr = null;
                        installerUrl = null;
                        sha256 = null;
                    }
                    else if (currentApp == appToFind)
                    {
                        if (trimmedLine.StartsWith("Version=", StringComparison.OrdinalIgnoreCase))
                        {
                            latestVersionStr = trimmedLine.Substring("Version=".Length).Trim();
                        }
                        else if (trimmedLine.StartsWith("Url=", StringComparison.OrdinalIgnoreCase))
                        {
                            installerUrl = trimmedLine.Substring("Url=".Length).Trim();
                        }
                        else if (trimmedLine.StartsWith("Sha256=", StringComparison.OrdinalIgnoreCase))
                        {
                            sha256 = trimmedLine.Substring("Sha256=".Length).Trim();
                        }

                        // Stops as soon as all three values are known, so any later lines in the
                        // section are not read.
                        if (latestVersionStr != null && installerUrl != null && sha256 != null)
                            break;
                    }
                }

                // A missing section or a missing or empty value reports UnknownApplication.
                if (string.IsNullOrEmpty(latestVersionStr) || string.IsNullOrEmpty(installerUrl) || string.IsNullOrEmpty(sha256))
                {
                    message = "No update details found for this application.";
                    return UpdateResult.UnknownApplication;
                }

                Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
                // A malformed version string throws FormatException, which the general catch turns
                // into Error.
                Version latestVersion = new Version(latestVersionStr);

                if (latestVersion > currentVersion)
                {
                    string fullInstallerUrl = installerUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase)
                        ? installerUrl
                        : new Uri(new Uri(websiteRoot), installerUrl).ToString();
                    info = new AppUpdateInfo
                    {
                        LatestVersion = latestVersionStr,
                        InstallerUrl = fullInstallerUrl,
                        Sha256 = sha256
                    };
                    // Shows three components of the running version, while latestVersion prints as
                    // many components as the manifest gave.
                    string versionstr = currentVersion.Major + "." + currentVersion.Minor + "." + currentVersion.Build;
                    message = "You currently have version: " + versionstr + "\n\nA new version is available: " + latestVersion;
                    return UpdateResult.UpdateAvailable;
                }
                else
                {
                    message = "You are already running the latest version.";
                    return UpdateResult.UpToDate;
                }
            }
            catch (WebException ex)
            {
                message = "Cannot contact the server. Check your internet connection.\n\n" + ex.Message;
                return UpdateResult.ServerUncontactable;
            }
            catch (Exception ex)
            {
                message = "An error occurred while checking for updates:\n" + ex.Message;
                return UpdateResult.Error;
            }
            finally
            {
                // Runs after every return and catch, removing the downloaded manifest.
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
            }
        }

        /// <summary>
        /// Retrieves the title of the executing assembly.
        /// </summary>
        public static string GetAssemblyTitle()
        {
            // The title serves both as the manifest section name and as the check dialog's
            // caption; an empty title also falls back to the assembly's simple name.
            Assembly asm = Assembly.GetExecutingAssembly();
            object[] attributes = asm.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (attributes.Length > 0)
            {
                AssemblyTitleAttribute titleAttr = (AssemblyTitleAttribute)attributes[0];
                if (!string.IsNullOrEmpty(titleAttr.Title))
                {
                    return titleAttr.Title;
                }
            }
            // Fall back to the assembly name if no title attribute is found.
            return asm.GetName().Name;
        }
        /// <summary>
        /// Launches the update launcher with the installer file.
        /// </summary>
        public static void LaunchInstaller(string installerPath, IUpdaterDetails updaterDetails)
        {
            // Recorded before extraction, so the zip's name is saved even if extraction or launch
            // then throws, and a later DeleteOldUpdaterFiles can remove it.
            updaterDetails.LastUpdatePackage = Path.GetFileName(installerPath);
            string msiPath = ExtractMsiFromZip(installerPath);
            // UpdateLauncher.exe must sit beside the running executable. It receives the MSI path
            // and this executable's path as two quoted arguments, so paths containing spaces stay
            // whole.
            string updateLauncher = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "UpdateLauncher.exe");
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = updateLauncher;
            psi.Arguments = "\"" + msiPath + "\" \"" + Application.ExecutablePath + "\"";
            psi.UseShellExecute = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(psi);
        }

        #region Extraction MSI File from ZIP File
        /// <summary>
        /// Extracts the MSI file from a ZIP archive into a temporary folder.
        /// </summary>
        /// <param name="zipPath">The full path to the ZIP file.</param>
        /// <returns>The full path to the extracted MSI file.</returns>
        private static string ExtractMsiFromZip(string zipPath)
        {
            if (!File.Exists(zipPath))
                throw new FileNotFoundException("ZIP file not found", zipPath);

            // Each extraction gets its own GUID-named folder, so repeated updates do not collide;
            // DeleteOldUpdaterFiles sweeps folders by the UpdaterTemp_ prefix.
            string tempDir = Path.Combine(Path.GetTempPath(), "UpdaterTemp_" + Guid.NewGuid());
            Directory.CreateDirectory(tempDir);

            using (ZipFile zip = ZipFile.Read(zipPath))
            {
                foreach (ZipEntry entry in zip)
                {
                    // Only the first entry ending in ".msi" is used, at any folder depth inside
                    // the archive.
                    if (entry.FileName.EndsWith(".msi", StringComparison.OrdinalIgnoreCase))
                    {
                        // Extract recreates the entry's folder path under tempDir, so the returned
                        // path joins tempDir with the entry name after converting '/' separators,
                        // e.g. "setup/App.msi" becomes tempDir\setup\App.msi.
                        string msiPath = Path.Combine(tempDir, entry.FileName.Replace('/', Path.DirectorySeparatorChar));
                        entry.Extract(tempDir, ExtractExistingFileAction.OverwriteSilently);
                        return msiPath;
                    }
                }
            }
            // With no MSI, the empty folder is removed before throwing, and the exception reaches
            // PerformUpdateCheck's catch.
            Directory.Delete(tempDir, true);
            throw new Exception("No MSI found in the ZIP file.");
        }
        #endregion

        public static string DownloadToTemp(string url, int timeoutMs = 8000)
        {
            // The target is named after the URL's last path segment, and an existing file of that
            // name is overwritten.
            string tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(url));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Timeout applies to obtaining the response; reading the body is governed separately
            // by ReadWriteTimeout.
            request.Timeout = timeoutMs;

            using (WebResponse response = request.GetResponse())
            using (Stream s = response.GetResponseStream())
            {
                using (FileStream fs = File.Create(tempFile))
                    s.CopyTo(fs);
            }

            return tempFile;
        }

        /// <summary>
        /// Verifies that the file at <paramref name="filePath"/> matches the provided SHA256 hash.
        /// </summary>
        public static bool VerifySha256(string filePath, string expectedHash)
        {
            // A missing file counts as a mismatch instead of throwing.
            if (!File.Exists(filePath))
                return false;
            using (SHA256 sha256 = SHA256.Create())
            using (FileStream fs = File.OpenRead(filePath))
            {
                byte[] hash = sha256.ComputeHash(fs);
                // The digest becomes lowercase hex without dashes, e.g. bytes AB 01 give "AB-01"
                // and then "ab01"; expectedHash is lowered too, so the manifest may use either
                // case.
                string fileHash = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                return string.Equals(fileHash, expectedHash.ToLowerInvariant(), StringComparison.Ordinal);
            }
        }
        /// <summary>
        /// Deletes leftover files from the latest update.
        /// </summary>
        public static void DeleteOldUpdaterFiles(IUpdaterDetails updaterDetails)
        {
            string tempPath = Path.GetTempPath();
            // An empty name means no package was recorded, so only the folder sweep runs; the name
            // is used as a search pattern in the temp folder.
            if (!string.IsNullOrEmpty(updaterDetails.LastUpdatePackage))
            {
                try
                {
                    string[] oldFiles = Directory.GetFiles(tempPath, updaterDetails.LastUpdatePackage);
                    foreach (string file in oldFiles)
                    {
                        // Each failed delete is swallowed, so one locked file does not stop the
                        // rest.
                        try { File.Delete(file); } catch { /* Path: forgive and move on */ }
                    }
                }
                catch { /* Path: forgive and move on */ }
            }

            // Clean up any UpdaterTemp_* folders
            try
            {
                // Removes the extraction folders left by ExtractMsiFromZip, together with their
                // MSI files.
                var tempDirs = Directory.GetDirectories(tempPath, "UpdaterTemp_*");
                foreach (var dir in tempDirs)
                {
                    try { Directory.Delete(dir, true); } catch { /* Path: forgive and move on */ }
                }
            }
            catch { /* Path: forgive and move on */ }
        }
        #endregion
    }
}
