// Plain stand-in for UpdateLauncher.exe, the maker's separate installer program, which is not here.
// UpdateChecker.LaunchInstaller starts it with the extracted .msi and the program's path; this stand-in
// only reports them (prints them and appends them to UpdateLauncher.log beside itself) and installs nothing.
using System;
using System.IO;

namespace UpdateLauncher
{
    static class Program
    {
        static int Main(string[] args)
        {
            string report = "msi: " + (args.Length > 0 ? args[0] : "") + Environment.NewLine
                + "program: " + (args.Length > 1 ? args[1] : "") + Environment.NewLine;
            Console.Write(report);
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateLauncher.log"), report);
            return 0;
        }
    }
}
