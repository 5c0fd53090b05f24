/*
 * Background update path: it downloads the installer package asynchronously into the cleaned
 * updater folder. It then extracts the package through CopyUpdater and sets UpdateUtils.Finalize,
 * so UpdateCtrl.LaunchFinalize later starts the finalizer.
 */
using System.ComponentModel;
using System.IO;
using System.Net;

namespace UpdateLib.Updater
{
  public class Downloader
  {
    private readonly WebClient webClient = new WebClient();
    private string _msiPath;

    public void StartDownload()
    {
      // Cleaning the folder also sets UpdateFolderPath, so it must run before the MSI path is
      // built from it.
      UpdateUtils.EnsureCleanDownloadFolder();
      webClient.DownloadFileCompleted += WebClient_DownloadFileCompletedCopyUpdater;
      _msiPath = Path.Combine(UpdateUtils.UpdateFolderPath, "TouchCastSetup.msi");
      webClient.DownloadFileAsync(new System.Uri(UpdateUtils.ServerAddress + "/download/touchcast"), _msiPath);
    }

    private void WebClient_DownloadFileCompletedCopyUpdater(object sender, AsyncCompletedEventArgs e)
    {
      webClient.Dispose();
      // On cancellation or error nothing is extracted and Finalize keeps its value. Extraction
      // failures are swallowed the same way.
      if (e.Cancelled || e.Error != null)
        return;

      try
      {
        var installPath = UpdateUtils.GetInstallPath();
        CopyUpdater.Update(_msiPath, installPath);
        UpdateUtils.Finalize = true;
      }
      catch (System.Exception)
      { }
    }
  }
}
