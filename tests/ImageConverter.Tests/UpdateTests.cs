/*
 * Runs an HttpListener on a free loopback port serving an in-memory map of files under /apps/, and
 * points UpdateChecker at it: Publish stores a zipped package and a latestversions.txt giving its
 * version, relative URL and SHA-256. The tests cover each result of CheckForUpdate, hash checking,
 * extracting the .msi, the dialog path up to starting UpdateLauncher.exe, the TLS tunnel, and
 * cleanup when the window loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using Utilities;
using Xunit;

namespace ImageConverter.Tests
{
    /// <summary>
    /// The update check against an update server that the test starts on 127.0.0.1.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        private readonly HttpListener m_server = new HttpListener();
        /// <summary>
        /// Keyed by the path after /apps/, such as latestversions.txt; a name not in it gets a 404.
        /// </summary>
        private readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
        private readonly string m_root;
        /// <summary>
        /// Milliseconds each request waits before its answer; 0 unless a test sets it.
        /// </summary>
        private int m_delay;

        public UpdateTests()
        {
            m_root = "http://127.0.0.1:" + FreePort() + "/apps/";
            m_server.Prefixes.Add(m_root);
            m_server.Start();
            // A background thread, so a blocked GetContext cannot keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_server.Close();
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused port, which is read back and released for the
            // listener.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Serve()
        {
            while (m_server.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_server.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Requests are answered one at a time on this thread, each after the delay, even a
                // 404.
                Thread.Sleep(m_delay);
                byte[] body;
                if (m_files.TryGetValue(context.Request.Url.AbsolutePath.Substring("/apps/".Length), out body))
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        private static byte[] Zip(string entryName)
        {
            MemoryStream stream = new MemoryStream();
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry(entryName, new byte[] { 1, 2, 3 });
                zip.Save(stream);
            }
            return stream.ToArray();
        }

        private static string Sha256(byte[] data)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return BitConverter.ToString(sha256.ComputeHash(data)).Replace("-", "");
            }
        }

        private void Publish(string title, string version, string packageName, byte[] package)
        {
            m_files[packageName] = package;
            // A comment line and another program's section come first, so the check must find its
            // own section by title; Url is relative and resolved against m_root, as a.zip becomes
            // m_root + a.zip.
            m_files["latestversions.txt"] = System.Text.Encoding.ASCII.GetBytes("// ExampleMaker programs\n#Another Program\nVersion=9.0\n" +
                "#" + title + "\nVersion=" + version + "\nUrl=" + packageName + "\nSha256=" + Sha256(package) + "\n");
        }

        private UpdateChecker.UpdateResult Check(out string message)
        {
            UpdateChecker.AppUpdateInfo info;
            return UpdateChecker.CheckForUpdate(m_root, out message, out info);
        }

        [Fact]
        public void CheckForUpdates_DownloadsAndVerifiesTheNewVersionAndStartsTheLauncher()
        {
            // A unique name, so the LastUpdatePackage checked at the end can only come from this
            // run.
            string package = "SPECTRA_" + Guid.NewGuid().ToString("N") + ".zip";
            Publish("SPECTRA Image Converter", "1.1.0", package, Zip("installer/SPECTRA Image Converter.msi"));
            // The launcher goes beside the running program, which here is the test host.
            string programFolder = Path.GetDirectoryName(Application.ExecutablePath);
            string launcher = Path.Combine(programFolder, "UpdateLauncher.exe");
            string launcherLog = Path.Combine(programFolder, "UpdateLauncher.log");
            // Overwrites any earlier copy; the launcher appends its arguments to
            // UpdateLauncher.log beside itself, which is how the test learns what it was given.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateLauncher.exe"), launcher, true);
            UpdaterDetails details = new UpdaterDetails();
            // A check that takes two seconds or more leaves the dialog no time to wait before it shows the result.
            m_delay = 2100;
            string[] launched;
            try
            {
                using (frmImageConverter parent = new frmImageConverter())
                using (frmUpdateChecker check = new frmUpdateChecker(m_root, parent))
                {
                    // Answers Yes to the next modal dialog that is not the checker itself.
                    Ui.OnNextDialog(question => question.DialogResult = DialogResult.Yes, dialog => dialog != check);
                    // A dialog that never shows its result is closed, so that the test fails and does not hang.
                    using (System.Windows.Forms.Timer deadline = new System.Windows.Forms.Timer { Interval = 15000 })
                    {
                        deadline.Tick += delegate { check.Close(); };
                        deadline.Start();
                        // Yes comes only from the checker closing itself; the deadline's Close
                        // gives Cancel and fails this line.
                        Assert.Equal(DialogResult.Yes, check.ShowDialog());
                    }
                    UpdateChecker.LaunchInstaller(check.DownloadedInstallerPath, details);
                }
                // Polls up to 100 x 100 ms = 10 s for the launcher to write its log, then waits
                // 200 ms more so the write can finish.
                for (int wait = 0; wait < 100 && !File.Exists(launcherLog); ++wait)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(200);
                launched = File.ReadAllLines(launcherLog);
            }
            finally
            {
                // In finally, so no launcher or log is left beside the test host even when a step
                // fails.
                File.Delete(launcher);
                File.Delete(launcherLog);
            }

            string msi = launched[0].Substring("msi: ".Length);
            Assert.Equal("program: " + Application.ExecutablePath, launched[1]);
            Assert.Equal("SPECTRA Image Converter.msi", Path.GetFileName(msi));
            // The .msi is extracted under its own file name, without the zip's folder, into an
            // UpdaterTemp_ folder of the temp folder.
            Assert.StartsWith(Path.Combine(Path.GetTempPath(), "UpdaterTemp_"), msi);
            Assert.True(File.Exists(msi));
            Assert.Equal(package, details.LastUpdatePackage);
        }

        [Fact]
        public void CheckForUpdates_AsksTheUpdateServerOverTls()
        {
            // A proxy on 127.0.0.1 is told what the check asks for: a tunnel for https, the request itself for http.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            string request = null;
            Thread proxyThread = new Thread(delegate ()
            {
                try
                {
                    using (TcpClient client = proxy.AcceptTcpClient())
                    {
                        // Only the first line is read before the connection closes, so the check
                        // then fails as if the server were down.
                        request = new StreamReader(client.GetStream()).ReadLine();
                    }
                }
                catch (SocketException)
                {
                    // Stopped before the check came: request stays null.
                }
            }) { IsBackground = true };
            proxyThread.Start();
            IWebProxy systemProxy = WebRequest.DefaultWebProxy;
            // DefaultWebProxy is process-wide, so it is put back in finally.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port + "/");
            try
            {
                using (frmImageConverter parent = new frmImageConverter())
                {
                    // Set up before the check, which shows its result in a modal dialog;
                    // frmUpdateChecker forms are skipped.
                    Func<string> shown = Ui.CloseNextDialog(dialog => !(dialog is frmUpdateChecker));
                    UpdateChecker.PerformUpdateCheck(parent, new UpdaterDetails());
                    Assert.Contains("Cannot contact the server", shown());
                }
            }
            finally
            {
                WebRequest.DefaultWebProxy = systemProxy;
                // Stopping makes a waiting AcceptTcpClient throw, so the Join below returns even
                // if no request came.
                proxy.Stop();
            }
            proxyThread.Join();
            // A CONNECT to port 443 shows an https request; an http one would send its own request
            // line to the proxy.
            Assert.Equal("CONNECT updates.example:443 HTTP/1.1", request);
        }

        [Fact]
        public void CheckForUpdate_TellsEachOutcome()
        {
            string message;
            byte[] package = Zip("a.msi");

            Publish("SPECTRA Image Converter", "1.0.0.0", "a.zip", package);
            Assert.Equal(UpdateChecker.UpdateResult.UpToDate, Check(out message));

            Publish("SPECTRA Image Converter", "1.0.1", "a.zip", package);
            UpdateChecker.AppUpdateInfo info;
            Assert.Equal(UpdateChecker.UpdateResult.UpdateAvailable, UpdateChecker.CheckForUpdate(m_root, out message, out info));
            Assert.Equal(m_root + "a.zip", info.InstallerUrl);
            Assert.Contains("A new version is available: 1.0.1", message);

            Publish("Some Other Converter", "2.0", "a.zip", package);
            // The listing then has no section with this program's title.
            Assert.Equal(UpdateChecker.UpdateResult.UnknownApplication, Check(out message));

            m_server.Stop();
            Assert.Equal(UpdateChecker.UpdateResult.ServerUncontactable, Check(out message));
        }

        [Fact]
        public void VerifySha256_RefusesAFileThatDiffers()
        {
            string file = Path.Combine(Ui.TempFolder(), "package.zip");
            byte[] package = Zip("a.msi");
            File.WriteAllBytes(file, package);

            Assert.True(UpdateChecker.VerifySha256(file, Sha256(package)));
            Assert.False(UpdateChecker.VerifySha256(file, Sha256(new byte[] { 0 })));
            Assert.False(UpdateChecker.VerifySha256(file + ".missing", Sha256(package)));
        }

        [Fact]
        public void LaunchInstaller_OfAZipWithoutAnMsi_FailsAndLeavesNoFolder()
        {
            string file = Path.Combine(Ui.TempFolder(), "package.zip");
            File.WriteAllBytes(file, Zip("readme.txt"));
            // Counted first, as the temp folder may already hold such folders; tests run one at a
            // time, so the count is stable.
            int folders = Directory.GetDirectories(Path.GetTempPath(), "UpdaterTemp_*").Length;

            Exception error = Assert.ThrowsAny<Exception>(() => UpdateChecker.LaunchInstaller(file, new UpdaterDetails()));

            Assert.Equal("No MSI found in the ZIP file.", error.Message);
            Assert.Equal(folders, Directory.GetDirectories(Path.GetTempPath(), "UpdaterTemp_*").Length);
        }

        [Fact]
        public void WindowStart_DeletesWhatTheLastUpdateLeft()
        {
            // Points XDG_DATA_HOME, the per-user data folder of the XDG standard, at a new empty
            // folder before anything is stored.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Ui.TempFolder());
            string package = "SPECTRA_" + Guid.NewGuid().ToString("N") + ".zip";
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), package), new byte[] { 1 });
            string extracted = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "UpdaterTemp_" + Guid.NewGuid())).FullName;
            File.WriteAllBytes(Path.Combine(extracted, "setup.msi"), new byte[] { 1 });
            // The setting names a file directly in the temp folder.
            new UpdaterDetails().LastUpdatePackage = package;

            using (frmImageConverter form = new frmImageConverter())
            {
                // Load is called by hand because the form is never shown.
                Ui.Call(form, "frmImageConverter_Load", form, EventArgs.Empty);
            }

            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), package)));
            // The UpdaterTemp_ folder goes too, with the .msi inside it.
            Assert.False(Directory.Exists(extracted));
        }
    }
}
