/*
 * Entry point that chooses a mode by argument count. No arguments opens the conversion window,
 * exactly three run a conversion without a window, and any other count prints usage text. The exit
 * code is 0 on success and -1 on failure or wrong usage.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ImageConverter
{
    static class Program
    {
        /// <summary>
        /// Win32 AttachConsole. With ATTACH_PARENT_PROCESS (-1) it attaches to the parent process's
        /// console, so Console output from this windowed app reaches the prompt that started it.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
        static extern bool AttachConsole(int dwProcessId);
        const int ATTACH_PARENT_PROCESS = -1;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args) {
            // SetCompatibleTextRenderingDefault throws if called after any window has been
            // created, so both calls run before the argument check opens the form.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if(args.Length == 0) {         // no arguments, use GUI

                Application.Run(new frmImageConverter());
                return 0;                  // success

            } else if (args.Length == 3) { // command line arguments

                string sourcePath = args[0];
                string outputPath = args[1];
                string settingsPath = args[2];

                ImageConverterHeadless imageConverterHeadless = new ImageConverterHeadless();

                // The bool result of ProcessCmdLine becomes the exit code: true gives 0, false
                // gives -1.
                if(imageConverterHeadless.ProcessCmdLine(sourcePath, outputPath, settingsPath)) {
                    return 0; // success
                }
		return -1;  // failure

	    } else { // None of the above, user forgot to use the correct arguments

                // Because it is Windows Form app there is no console - we fix it by attaching it.
                AttachConsole(ATTACH_PARENT_PROCESS);
                // The usage text gives the same argument order that the three-argument branch
                // reads: source, output, settings.
                Console.WriteLine(@"""SPECTRA Image Converter.exe"" {source file path} {output file path} {settings file path}");
                Console.WriteLine();
                Console.WriteLine(@"source file path      The path of the image file to convert.");
                Console.WriteLine(@"output file path      The path to the file to write the converted image to.");
                Console.WriteLine(@"settings file path    Path to a .ini file specifying the conversion settings to use.");
                Console.WriteLine();
                Console.WriteLine(@"Example settings .ini file:");
                Console.WriteLine(@"  [Settings]");
                Console.WriteLine(@"  AttributeSize=8x8");
                Console.WriteLine(@"  NumberOfColours=15");
                Console.WriteLine(@"  EncodingSize=1");
                Console.WriteLine(@"  Dithered=True");
                Console.WriteLine(@"  DisplayProgram=False");
                Console.WriteLine(@"  TargetROM=False");                           
                Console.WriteLine(@"  TabIndent=True");                
                Console.WriteLine(@"  LowerCase=False");
                Console.WriteLine();
                // These lines only print the accepted values; nothing in this method checks them.
                Console.WriteLine(@"Attribute size options:   8x8, 8x4, 8x2, 8x1, 4x8, 4x4, 4x2,x 4x1");
                Console.WriteLine(@"Number of colour options: 8, 15, 64");
                Console.WriteLine(@"Encoding size options:    1, 2");
                Console.WriteLine(@"Output file extensions:   Image (.bmp|.gif|.tiff|.jpg|.png), Tape (.tap|.tzx), Assembler (.asm), Binary (.bin)");
                return -1; // failure
	    }

        }
    }
}
