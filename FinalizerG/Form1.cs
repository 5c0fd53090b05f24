/*
 * Runs a hidden one-shot update that copies a staged folder under the user's roaming AppData into
 * a fixed folder under Program Files (x86), then closes. Load triggers DoCopy, which resets the
 * log file, copies the folder tree, and logs progress and errors. Log is shared by the recursive,
 * parallel copy workers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FinalizerG
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();

            // Zero size, no taskbar entry and a minimized state keep the window from being seen
            // while the copy runs.
            this.Width = 0;
            this.Height = 0;
            ShowInTaskbar = false;

            this.WindowState = FormWindowState.Minimized;
        }

        private string _updateLog;

        private void Log(string message)
        {
            // Shouldn't be a hard stop if this fails (Multi-Threaded, etc.)
            try
            {
                // Parallel copy workers call this at the same time, so a failed append is dropped
                // rather than stopping the copy.
                File.AppendAllText(_updateLog, message + "\n");
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Called once on load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_Load(object sender, EventArgs e)
        {
            DoCopy();

            // DoCopy is synchronous, so the window closes only after every copy has finished.
            this.Close();
        }

        private string GetPathFromEnvironment()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Fendelix TouchCast");
        }

        private void DoCopy()
        {            
            var programPath = GetPathFromEnvironment();
            _updateLog = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TouchCast",
                "Updater", "update.log");
            // Deleting the old log first means it holds only this run's messages.
            if (File.Exists(_updateLog))
            {
                File.Delete(_updateLog);
            }

            {
                var updateFiles = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "TouchCast",
                    "Updater", "Fendelix TouchCast");

                Log("Updating files");
                try
                {
                    // Errors not caught per file, such as failing to create or list a folder, end
                    // up here. "Finished" is logged either way.
                    CopyDirectory(new DirectoryInfo(updateFiles), new DirectoryInfo(programPath));
                }
                catch (Exception ex)
                {
                    Log(ex.Message);
                }

                Log("Finished");
            }
        }

        public void CopyDirectory(DirectoryInfo source, DirectoryInfo target, bool overWriteFiles = true)
        {
            if (!source.Exists)
            {
                // A missing staging folder means there is nothing to update, and this is not
                // logged.
                return;
            }

            if (!target.Exists)
            {
                target.Create();
            }

            // Each subfolder recurses into its own target folder. ForEach waits for all of them
            // before any files at this level are copied.
            Parallel.ForEach(source.GetDirectories(),
                sourceChildDirectory => {
                    CopyDirectory(sourceChildDirectory, new DirectoryInfo(Path.Combine(target.FullName, sourceChildDirectory.Name)), overWriteFiles);
                });

            Parallel.ForEach(source.GetFiles(),
                sourceFile => {
                    try
                    {
                        // A locked or denied file is logged and skipped, so the other files still
                        // copy.
                        sourceFile.CopyTo(Path.Combine(target.FullName, sourceFile.Name), overWriteFiles);
                    }
                    catch (IOException ex)
                    {
                        // Probably because the program is already running
                        Log(ex.Message);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Log(ex.Message);
                    }
                });
        }
    }
}
