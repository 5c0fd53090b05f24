/*
 * Entry points for the host application. They can check the server for a newer, non-ignored
 * version, download and extract it in the background, show the interactive update window, or start
 * the finalizer executable once a background download has extracted its files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using UpdateLib.Updater;

namespace UpdateLib
{
  public static class UpdateCtrl
  {
    public static void LaunchFinalize()
    {
      // UpdateUtils.Finalize is set by Downloader only after a successful extraction. A failed
      // process start is swallowed.
      if (!UpdateUtils.Finalize)
        return;

      string launchFile = Path.Combine(UpdateUtils.GetInstallPath(), "FinalizerG.exe");
      try
      {
        Process.Start(new ProcessStartInfo { FileName = launchFile });
      }
      catch (Exception) { }
    }

    public static void SilentUpdate()
    {
      if (!IsNewVersionAvailable())
        return;

      var downloader = new Downloader();
      downloader.StartDownload();
    }

    public static bool IsNewVersionAvailable()
    {
      var version = UpdateUtils.GetCurrentVersion();
      // A server failure returns VersionError, which IsNewer never reports as newer, so this
      // returns false when offline.
      return UpdateUtils.CanUpdate(version);
    }

    public static void ShowDialogWithOwner(Window owner, bool showProgress = true)
    {
      var progress = new UpdateProgress(showProgress) { Owner = owner };
      progress.ShowDialog();
    }

    public static void ShowDialog()
    {
      var progress = new UpdateProgress{WindowStartupLocation = WindowStartupLocation.CenterScreen};
      progress.ShowDialog();
    }
  }
}
