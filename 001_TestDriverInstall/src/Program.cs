using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

namespace TestDriverInstall {
    class Program {
        /// <summary>
        /// Hardware ID passed to devcon, with its own quotes so the &amp; survives as one argument;
        /// remove and install both match on it.
        /// </summary>
        const string DriverName = "\"hid\\vid_1b36&pid_0d11\"";

        public static void InstallDriver(bool removeOnly) {
            var drivePQath = Path.Combine(Environment.GetFolderPath(
                           Environment.SpecialFolder.ProgramFilesX86), "Fendelix TouchCast");
            var driverPath = Path.Combine(drivePQath, "Win10Driver");
            var driverInf = Path.Combine(driverPath, "DisplayProxy.inf");
            var devconPath = Path.Combine(Path.Combine(driverPath, "x64"), "devcon.exe");

            ProcessStartInfo start_step2 = new ProcessStartInfo(devconPath);

            // "-r" lets devcon reboot the machine when the change needs one; the install uses the
            // .inf from the product folder.
            start_step2.Arguments = string.Format("-r install \"{0}\" {1}", driverInf, DriverName);
            start_step2.CreateNoWindow = true;
            // Shell execute must be off for stdout and stderr to be redirected.
            start_step2.UseShellExecute = false;
            start_step2.RedirectStandardError = true;
            start_step2.RedirectStandardOutput = true;

            // first uinstall the device
            ProcessStartInfo start_step5 = new ProcessStartInfo(devconPath);
            // Removal runs first and is waited on, so the install below starts with no device node
            // left behind.
            start_step5.Arguments = "-r remove " + DriverName;
            start_step5.CreateNoWindow = true;
            start_step5.UseShellExecute = false;
            start_step5.RedirectStandardError = true;
            start_step5.RedirectStandardOutput = true;

            Process uninstallNode = new Process();
            uninstallNode.StartInfo = start_step5;
            uninstallNode.OutputDataReceived += new DataReceivedEventHandler(CaptureOutput);
            uninstallNode.ErrorDataReceived += new DataReceivedEventHandler(CaptureError);
            uninstallNode.Start();
            // Async reads start after Start and drain both pipes while WaitForExit blocks, so a
            // full pipe cannot stall devcon.
            uninstallNode.BeginOutputReadLine();
            uninstallNode.BeginErrorReadLine();
            uninstallNode.WaitForExit();

            // With "remove" the tool stops once the device is gone and starts no install process.
            if (removeOnly)
                return;

            Process step2 = new Process();
            step2.StartInfo = start_step2;
            step2.OutputDataReceived += new DataReceivedEventHandler(CaptureOutput);
            step2.ErrorDataReceived += new DataReceivedEventHandler(CaptureError);

            step2.Start();
            step2.BeginOutputReadLine();
            step2.BeginErrorReadLine();
            step2.WaitForExit();
        }

        static void CaptureOutput(object sender, DataReceivedEventArgs e) {
            ShowOutput(e.Data, ConsoleColor.Green);
        }
        static void CaptureError(object sender, DataReceivedEventArgs e) {
            ShowOutput(e.Data, ConsoleColor.Red);
        }
        static void ShowOutput(string data, ConsoleColor color) {
            // A null line marks the end of a stream and is not printed.
            if (data != null) {
                // Change color temporarily
                ConsoleColor originalColor = Console.ForegroundColor;
                Console.ForegroundColor = color;

                // Write text in a new color
                Console.WriteLine(data);

                // Restore original color
                Console.ForegroundColor = originalColor;
            }
        }

        static void Main(string[] args) {
            var argList = new List<string>(args);
            // Any argument equal to "remove" (case-sensitive) selects remove-only.
            InstallDriver(argList.Contains("remove"));
        }
    }
}
