using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>Runs a built program of the product under Mono, as a user starts it here.</summary>
    static class Run
    {
        public static readonly string Stubs = FindStubs(AppDomain.CurrentDomain.BaseDirectory);

        static string FindStubs(string folder) =>
            Directory.Exists(Path.Combine(folder, "stubs")) ? Path.Combine(folder, "stubs") : FindStubs(Path.GetDirectoryName(folder.TrimEnd('/')));

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Waits up to ten seconds for the condition.</summary>
        public static bool Until(Func<bool> condition)
        {
            for (var tries = 0; tries < 100 && !condition(); tries++)
                Thread.Sleep(100);
            return condition();
        }

        /// <summary>Starts mono with the exe beside the tests, waits for it and returns what it printed.</summary>
        public static string Mono(string exe, string arguments, string workingFolder, string variable, string value)
        {
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + " " + arguments)
            {
                WorkingDirectory = workingFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables[variable] = value;
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }
    }
}
