/*
 * Shows a fixed text describing each output format, read-only in a modal dialog with one OK button
 * that both accepts and cancels; the monospaced font keeps the columns of the attribute table
 * lined up.
 */
using System;
using System.Windows.Forms;

namespace ImageConverter
{
    /// <summary>
    /// Describes the output file formats, as SaveBinaryFile, SaveTapeFile and SaveAssemblerFile write them.
    /// </summary>
    public class FileFormatInformation : Form
    {
        /// <summary>
        /// The addresses follow from the cell sizes: 8x4 gives 192 / 4 = 48 rows of 32 bytes =
        /// 1536, so 24576 to 26111, with 255 filling 22528 to 24575 before it; 8x1 gives 6144
        /// bytes, 24576 to 30719. Single byte 4xN cells take the same bytes as 8xN. For 8x1 double
        /// byte the data runs from 16384 to 32767, 16384 bytes in all.
        /// </summary>
        private const String INFORMATION =
            "BINARY (.bin)\r\n" +
            "The screen data as it stands in memory from 16384: the display file at 16384 to 22527 (6144 bytes), " +
            "then the attribute file, padded with bytes of 255 up to its address:\r\n" +
            "  Attribute size   Single byte       Double byte\r\n" +
            "  8x8, 4x8         22528 to 23295    22528 to 23295 and 23552 to 24319\r\n" +
            "  8x4, 4x4         24576 to 26111    24576 to 26111 and 26624 to 28159\r\n" +
            "  8x2, 4x2         24576 to 27647    24576 to 27647 and 28672 to 31743\r\n" +
            "  8x1, 4x1         24576 to 30719    22528 to 32767 (rows 128 to 191 have 8x2 cells)\r\n" +
            "\r\n" +
            "Display Program: the file is loaded and run at 32768. It starts with DI and JP to a routine placed " +
            "after the data, without padding, that copies the data to the addresses above, selects the " +
            "SPECTRA attribute mode (OUT to port $7FDF), sets the border black, then toggles the flash bits " +
            "while a key is pressed: F for single byte, P (first attribute file) and I (second) for double byte.\r\n" +
            "Target ROM: the file runs at address 0, to be placed in a ROM cartridge. 8x1 and 4x1 double byte " +
            "take two 16K banks, using the paging of the ZXC2, ZXC3 and ZXC4 cartridges.\r\n" +
            "\r\n" +
            "TAPE (.tap, .tzx)\r\n" +
            "The binary data as a CODE block loaded at 32768, with the first ten letters of the file name. " +
            "Display Program puts a BASIC loader before it: 10 LOAD \"\" CODE, 20 RANDOMIZE USR VAL \"32768\", " +
            "which runs from line 10. A .tzx file holds the same blocks as standard speed data blocks. " +
            "Target ROM is not available.\r\n" +
            "\r\n" +
            "ASSEMBLER (.asm)\r\n" +
            "The binary data as Z80 source: DEFB lines of 16 bytes under the labels DFILE_DATA, AFILE_DATA " +
            "(AFILE_DATA1 and AFILE_DATA2 for double byte) and PADDING, and the display program as instructions. " +
            "Tab Indent indents with tabs instead of spaces, Lower Case writes the source in lower case.\r\n" +
            "\r\n" +
            "IMAGE (.png, .bmp, .gif, .tiff, .jpg)\r\n" +
            "The converted 256x192 picture as it is shown.";

        public FileFormatInformation()
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates the text box; before that call the
            // field is still null.
            this.txtInformation.Text = INFORMATION;
        }

        /// <summary>
        /// The OK button has TabIndex 0, so focus starts on it rather than in the text, and Enter
        /// or Escape closes the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtInformation = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtInformation
            // 
            this.txtInformation.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.25F);
            this.txtInformation.Location = new System.Drawing.Point(12, 12);
            this.txtInformation.Multiline = true;
            this.txtInformation.Name = "txtInformation";
            this.txtInformation.ReadOnly = true;
            this.txtInformation.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtInformation.Size = new System.Drawing.Size(560, 380);
            this.txtInformation.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(497, 402);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "&OK";
            // 
            // FileFormatInformation
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(584, 437);
            this.Controls.Add(this.txtInformation);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileFormatInformation";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Output File Format Information";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtInformation;
        private System.Windows.Forms.Button btnOK;
    }
}
