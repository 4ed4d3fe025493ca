/*
 * Tests the image converter's main window without ever showing it, driving it through the names of
 * its event handlers and private methods and then reading its controls and fields back. The
 * constructor points XDG_DATA_HOME at a new temporary folder before the fixture form is built, so
 * each test gets its own INI file. Tests about persistence either write that file or close the
 * fixture form, and then build a second form with Start so it reads what was stored. Dialogs are
 * closed or answered through helpers that are set up before the action that opens them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ImageConverter.Tests
{
    /// <summary>
    /// The main window, frmImageConverter, with its INI file in a folder of its own for each test.
    /// </summary>
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// Where the form is expected to keep its INI file under the per-test data folder; tests
        /// write it directly or read it back through a new form.
        /// </summary>
        private readonly string m_iniPath;
        private readonly frmImageConverter m_form;

        /// <summary>
        /// Sets the data folder before Start, because a form built first would load settings from
        /// the previous value.
        /// </summary>
        public WindowTests()
        {
            string dataHome = Ui.TempFolder();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            m_iniPath = Path.Combine(dataHome, @"ExampleMaker\SPECTRA Image Converter") + @"\SPECTRA Image Converter.ini";
            m_form = Start();
        }

        public void Dispose()
        {
            m_form.Dispose();
        }

        /// <summary>
        /// The form is never shown, so its Load handler is called by name, with the form as sender,
        /// to run the start-up work (reading settings and recent files).
        /// </summary>
        private static frmImageConverter Start()
        {
            frmImageConverter form = new frmImageConverter();
            Ui.Call(form, "frmImageConverter_Load", form, EventArgs.Empty);
            return form;
        }

        /// <summary>
        /// Looks controls up on the fixture form only; tests that build a second form with Start
        /// use Ui.Get on that form instead.
        /// </summary>
        private T Control<T>(string name)
        {
            return Ui.Get<T>(m_form, name);
        }

        private void Check(string radioButton)
        {
            Control<RadioButton>(radioButton).Checked = true;
        }

        /// <summary>
        /// Takes the form as a parameter so it also works on forms made by Start, not just the
        /// fixture form.
        /// </summary>
        private string[] RecentFiles(frmImageConverter form)
        {
            return Ui.Get<ToolStripMenuItem>(form, "recentImageFilesToolStripMenuItem").DropDownItems
                .Cast<ToolStripItem>().Select(item => item.Text).ToArray();
        }

        private string AttributesStatus()
        {
            return Control<ToolStripStatusLabel>("toolStripStatusAttributesFileUsage").Text;
        }

        [Fact]
        public void Start_ReadsSettingsPathsAndRecentFilesFromTheIniFile()
        {
            // Written before this test's own Start; the fixture form loaded earlier, when the file
            // did not exist yet, so only the new form sees these values.
            File.WriteAllText(m_iniPath, "[settings]\nattributesize = 8x2\nEncodingSize=2\nOutputType=Assembler\nTabIndent=True\n" +
                "[Paths]\nOpen=/pictures\n[Files]\nFile1=/pictures/a.png\nFile2=/pictures/b.png\n");

            frmImageConverter form = Start();

            Assert.True(Ui.Get<RadioButton>(form, "radButton8x2").Checked);
            Assert.True(Ui.Get<RadioButton>(form, "radButtonDoubleByte").Checked);
            Assert.True(Ui.Get<RadioButton>(form, "radButton8").Checked);
            Assert.True(Ui.Get<CheckBox>(form, "chkTabIndent").Checked);
            Assert.Equal("/pictures", Ui.Get<string>(form, "m_lastOpenDirectory"));
            Assert.Equal(new[] { "/pictures/a.png", "/pictures/b.png" }, RecentFiles(form));
        }

        [Fact]
        public void OpenImage_ScalesItConvertsItAndAddsItToTheRecentFiles()
        {
            // A 100x75 picture has the same 4:3 shape as 256x192, so scaling gives exactly that
            // size in both picture boxes.
            string picture = Ui.Picture(100, 75);

            Ui.Call(m_form, "OpenOriginalImage", picture);

            Assert.Equal(new System.Drawing.Size(256, 192), Control<PictureBox>("picOriginal").Image.Size);
            Assert.Equal(new System.Drawing.Size(256, 192), Control<PictureBox>("picProcessed").Image.Size);
            // The range is inclusive: 23295 - 22528 + 1 = 768.
            Assert.Equal("22528 to 23295 = 768 bytes", AttributesStatus());
            Assert.True(Control<ToolStripButton>("saveToolStripButton").Enabled);
            Assert.Equal(new[] { picture }, RecentFiles(m_form));
        }

        [Fact]
        public void OpenImage_OfAFileThatIsNoPicture_SaysSoAndKeepsTheRecentFiles()
        {
            // The name ends in .png but the content is text, so the extension alone cannot make it
            // pass as a picture.
            string notAPicture = Path.Combine(Ui.TempFolder(), "notes.png");
            File.WriteAllText(notAPicture, "not a picture");
            // Requested before the call that raises the message box, and read only after it.
            Func<string> shown = Ui.CloseNextDialog();

            Ui.Call(m_form, "OpenOriginalImage", notAPicture);

            Assert.Contains("Failed to open selected file", shown());
            Assert.Empty(RecentFiles(m_form));
            Assert.Null(Control<PictureBox>("picOriginal").Image);
        }

        [Fact]
        public void ChangingTheConversion_ConvertsAgain()
        {
            Ui.Call(m_form, "OpenOriginalImage", Ui.Picture());
            System.Drawing.Image first = Control<PictureBox>("picProcessed").Image;

            Check("radButton8x1");
            Check("radButtonDoubleByte");

            Assert.NotSame(first, Control<PictureBox>("picProcessed").Image);
            // Reading Width on a disposed System.Drawing image throws ArgumentException, so this
            // shows the replaced image was disposed.
            Assert.ThrowsAny<ArgumentException>(() => first.Width);
            // With 8x1 and double-byte encoding the range grows to 32767 - 22528 + 1 = 10240
            // bytes.
            Assert.Equal("22528 to 32767 = 10240 bytes", AttributesStatus());

            System.Drawing.Image second = Control<PictureBox>("picProcessed").Image;
            // Changing the dithering box alone must also produce a new processed image.
            Control<CheckBox>("chkDithered").Checked = true;
            Assert.NotSame(second, Control<PictureBox>("picProcessed").Image);
        }

        [Fact]
        public void Save_WritesEachOutputFormat()
        {
            Ui.Call(m_form, "OpenOriginalImage", Ui.Picture());
            string folder = Ui.TempFolder();
            SaveFileDialog dialog = Control<SaveFileDialog>("saveFileDialog");

            foreach (string format in new[] { "Binary", "Tape", "Assembler", "Image" })
            {
                Check("radButton" + format);
                // The answer has no extension, and the checks below find files with .bin, .tap,
                // .asm and .png added, so the save step picks the extension from the output
                // format.
                Ui.AnswerFileDialog(dialog, Path.Combine(folder, format));
                Ui.Click(m_form, "saveToolStripButton_Click");
            }

            Assert.Equal(6912, new FileInfo(Path.Combine(folder, "Binary.bin")).Length);
            Assert.Equal(new byte[] { 19, 0, 0, 3 }, File.ReadAllBytes(Path.Combine(folder, "Tape.tap")).Take(4));
            // Only the output format changed, so the header still names the default display mode.
            Assert.StartsWith("; SPECTRA Display Mode: 8x8 SB", File.ReadAllText(Path.Combine(folder, "Assembler.asm")));
            // The first four bytes are the standard PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(Path.Combine(folder, "Image.png")).Take(4));
        }

        [Fact]
        public void UpdateControls_EnablesTheOptionsThatTheOutputFormatHas()
        {
            CheckBox displayProgram = Control<CheckBox>("chkDisplayProgram");
            CheckBox targetROM = Control<CheckBox>("chkTargetROM");
            CheckBox tabIndent = Control<CheckBox>("chkTabIndent");
            CheckBox lowerCase = Control<CheckBox>("chkLowerCase");

            // Display program is ticked while Assembler is selected, so the Tape step can check
            // that the tick survives the switch.
            Check("radButtonAssembler");
            displayProgram.Checked = true;
            Assert.True(tabIndent.Enabled && lowerCase.Enabled && targetROM.Enabled);
            targetROM.Checked = true;
            tabIndent.Checked = true;

            Check("radButtonTape");
            // Leaving Assembler must clear Tab indent as well as disabling it, and must disable
            // Lower case and Target ROM.
            Assert.False(tabIndent.Enabled || tabIndent.Checked || lowerCase.Enabled);
            Assert.False(targetROM.Enabled);
            Assert.True(displayProgram.Enabled && displayProgram.Checked);

            Check("radButtonImage");
            // Image output disables and clears Display program, and clears Target ROM too.
            Assert.False(displayProgram.Enabled || displayProgram.Checked || targetROM.Checked);
        }

        [Fact]
        public void ContextMenus_CopyAndCountTheColours()
        {
            // Mono's X11 clipboard holds no pictures for Paste to take back (see README), so Paste is left out.
            Ui.Call(m_form, "OpenOriginalImage", Ui.Picture());

            Ui.Click(m_form, "originalContextMenuCopy_Click");
            // The Opening handler is what decides whether Paste is enabled, so it runs after Copy
            // has put an image on the clipboard.
            Ui.Call(m_form, "originalContextMenu_Opening", m_form, new System.ComponentModel.CancelEventArgs());
            Func<string> shown = Ui.CloseNextDialog();
            Ui.Click(m_form, "processedContextMenuProperties_Click");

            Assert.True(Clipboard.ContainsImage());
            Assert.True(Control<ToolStripMenuItem>("originalContextMenuPaste").Enabled);
            Assert.Contains("Number of colours used = 3", shown());
        }

        [Fact]
        public void Close_WritesSettingsAndRecentFilesThatTheNextStartReads()
        {
            string picture = Ui.Picture();
            Ui.Call(m_form, "OpenOriginalImage", picture);
            Check("radButton4x4");
            Check("radButton15");
            Check("radButtonTape");
            Control<CheckBox>("chkDisplayProgram").Checked = true;

            // The closing handler gets null event args, so it must not read them to save the
            // settings.
            Ui.Call(m_form, "ImageConverter_FormClosing", m_form, null);
            frmImageConverter next = Start();

            Assert.True(Ui.Get<RadioButton>(next, "radButton4x4").Checked);
            Assert.True(Ui.Get<RadioButton>(next, "radButton15").Checked);
            Assert.True(Ui.Get<RadioButton>(next, "radButtonTape").Checked);
            Assert.True(Ui.Get<CheckBox>(next, "chkDisplayProgram").Checked);
            Assert.Equal(new[] { picture }, RecentFiles(next));
        }

        [Fact]
        public void MostRecent_KeepsEachFileOnceNewestFirstAtMostEight()
        {
            ToolStripMenuItem menu = new ToolStripMenuItem();
            string loaded = null;
            // The callback records the file a menu entry passes back when clicked.
            MostRecent recent = new MostRecent(m_iniPath, "Files", menu, file => loaded = file);

            for (int index = 1; index <= 9; ++index)
            {
                recent.Add("/f" + index);
            }
            // Trace: after /f1 to /f9, the eight-entry limit has dropped /f1, leaving /f9 to /f2;
            // adding /f5 again moves it to the front instead of adding a duplicate.
            recent.Add("/f5");
            recent.SaveList();
            ToolStripMenuItem reloaded = new ToolStripMenuItem();
            // A second MostRecent reads the saved section into a fresh menu, which shows the order
            // survives SaveList.
            new MostRecent(m_iniPath, "Files", reloaded, file => loaded = file);

            string[] expected = { "/f5", "/f9", "/f8", "/f7", "/f6", "/f4", "/f3", "/f2" };
            Assert.Equal(expected, reloaded.DropDownItems.Cast<ToolStripItem>().Select(item => item.Text));
            // Entry 1 is /f9, so clicking it must hand /f9 to the callback.
            reloaded.DropDownItems[1].PerformClick();
            Assert.Equal("/f9", loaded);
        }

        [Fact]
        public void About_ShowsTheTitleAndVersion()
        {
            Func<string> shown = Ui.CloseNextDialog();

            Ui.Click(m_form, "aboutToolStripMenuItem_Click");

            Assert.Contains("SPECTRA Image Converter", shown());
            Assert.Contains("Version 1.0.0.0", shown());
        }

        [Fact]
        public void InformationButton_DescribesTheOutputFileFormats()
        {
            Func<string> shown = Ui.CloseNextDialog();

            Ui.Click(m_form, "helpToolStripButton_Click");

            Assert.Contains("TAPE (.tap, .tzx)", shown());
            Assert.Contains("8x1, 4x1         24576 to 30719    22528 to 32767", shown());
        }

        [Fact]
        public void WebsiteLink_HandsTheAddressToTheSystem()
        {
            // Mono looks the address up on the PATH first: a program of that name stands for the browser.
            string folder = Ui.TempFolder();
            // The script writes its own path ($0) into this file, which shows the script ran and
            // which name it was started by.
            string marker = Path.Combine(folder, "opened");
            File.WriteAllText(Path.Combine(folder, "www.examplemaker.example"), "#!/bin/sh\necho \"$0\" > '" + marker + "'\n");
            // Without the execute bit the script could not be started as a program from PATH.
            Process.Start("chmod", "+x '" + Path.Combine(folder, "www.examplemaker.example") + "'").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                Ui.Click(m_form, "toolStripWebsiteLink_Click");
            }
            finally
            {
                // Restored in finally so a failing click does not leave the temporary folder on
                // PATH for later tests.
                Environment.SetEnvironmentVariable("PATH", path);
            }

            // The click starts the script as a separate process, so the test polls for up to 50 ×
            // 100 ms, about five seconds, for the marker to appear.
            for (int wait = 0; wait < 50 && !File.Exists(marker); ++wait)
            {
                Thread.Sleep(100);
            }
            // Trim removes the newline that echo adds.
            Assert.EndsWith("www.examplemaker.example", File.ReadAllText(marker).Trim());
        }
    }
}
