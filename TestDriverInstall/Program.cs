/*
 * Removes a HID device node with devcon and then, unless asked only to remove, reinstalls it from
 * an INF in the product's Program Files (x86) folder. Main passes whether any command-line
 * argument equals "remove". InstallDriver builds both devcon commands, runs the removal to
 * completion, then optionally runs the install. Each child process streams its stdout and stderr
 * asynchronously into ShowOutput, which prints them in green or red.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

namespace TestDriverInstall {
    class Program {
        /// <summary>
        /// The hardware ID carries literal double quotes so that devcon receives it as a single
        /// argument; it is appended to both the remove and the install commands.
        /// </summary>
        const string DriverName = "\"hid\\vid_1b36&pid_0d11\"";

        public static void InstallDriver(bool removeOnly) {
            var productPath = Path.Combine(Environment.GetFolderPath(
                           Environment.SpecialFolder.ProgramFilesX86), "Fendelix TouchCast");
            var driverPath = Path.Combine(productPath, "Win10Driver");
            var driverInf = Path.Combine(driverPath, "DisplayProxy.inf");
            // devcon is always taken from the x64 subfolder, whatever the architecture of the
            // running process.
            var devconPath = Path.Combine(Path.Combine(driverPath, "x64"), "devcon.exe");

            ProcessStartInfo installStartInfo = new ProcessStartInfo(devconPath);

            // The INF path is quoted because the Program Files path contains spaces.
            installStartInfo.Arguments = string.Format("-r install \"{0}\" {1}", driverInf, DriverName);
            installStartInfo.CreateNoWindow = true;
            installStartInfo.UseShellExecute = false;
            installStartInfo.RedirectStandardError = true;
            installStartInfo.RedirectStandardOutput = true;

            // first uninstall the device
            ProcessStartInfo removeStartInfo = new ProcessStartInfo(devconPath);
            removeStartInfo.Arguments = "-r remove " + DriverName;
            removeStartInfo.CreateNoWindow = true;
            removeStartInfo.UseShellExecute = false;
            removeStartInfo.RedirectStandardError = true;
            removeStartInfo.RedirectStandardOutput = true;

            Process uninstallNode = new Process();
            uninstallNode.StartInfo = removeStartInfo;
            uninstallNode.OutputDataReceived += new DataReceivedEventHandler(CaptureOutput);
            uninstallNode.ErrorDataReceived += new DataReceivedEventHandler(CaptureError);
            uninstallNode.Start();
            uninstallNode.BeginOutputReadLine();
            uninstallNode.BeginErrorReadLine();
            // Waiting here means the removal finishes before the install starts, so the two devcon
            // runs never overlap.
            uninstallNode.WaitForExit();

            if (removeOnly)
                return;

            Process installNode = new Process();
            installNode.StartInfo = installStartInfo;
            installNode.OutputDataReceived += new DataReceivedEventHandler(CaptureOutput);
            installNode.ErrorDataReceived += new DataReceivedEventHandler(CaptureError);

            installNode.Start();
            installNode.BeginOutputReadLine();
            installNode.BeginErrorReadLine();
            // The parameterless WaitForExit also waits for the redirected output events to drain,
            // so every line is printed before Main returns.
            installNode.WaitForExit();
        }

        static void CaptureOutput(object sender, DataReceivedEventArgs e) {
            ShowOutput(e.Data, ConsoleColor.Green);
        }
        static void CaptureError(object sender, DataReceivedEventArgs e) {
            ShowOutput(e.Data, ConsoleColor.Red);
        }
        static void ShowOutput(string data, ConsoleColor color) {
            // Null data marks the end of a redirected stream and prints nothing.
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
            // The match is exact and case-sensitive, and any other arguments are ignored.
            InstallDriver(argList.Contains("remove"));
        }
    }
}
