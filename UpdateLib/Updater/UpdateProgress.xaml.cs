/*
 * Code-behind for the interactive update window. After the content is rendered it fetches the
 * server version, then waits on a timer (3 seconds while the search spinner shows, almost none
 * otherwise). It then offers update choices or just an OK button. Choosing update downloads the
 * installer with a progress bar, opens it through the shell and shuts the application down. Ignore
 * stores the version so CanUpdate rejects it on later checks, and a connection failure at either
 * stage shows an error text with an OK button.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;

namespace UpdateLib.Updater
{
  public partial class UpdateProgress
  {
    /// <summary>
    /// Fires once to move from the checking state to the result view.
    /// </summary>
    private readonly DispatcherTimer nextStepDTimer = new DispatcherTimer();
    private string _currentVersion;
    private readonly WebClient webClient = new WebClient();
    private bool _showSearch;

    public UpdateProgress(bool showSearch = true)
    {
      _showSearch = showSearch;
      InitializeComponent();
    }

    /// <summary>
    /// Triggered by the Update button. It depends on OnLoaded having run EnsureCleanDownloadFolder,
    /// which sets UpdateFolderPath.
    /// </summary>
    public void StartDownload()
    {
      webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
      webClient.DownloadFileCompleted += WebClient_DownloadFileCompleted;
      webClient.DownloadFileAsync(new System.Uri(UpdateUtils.ServerAddress + "/download/touchcast"), Path.Combine(UpdateUtils.UpdateFolderPath,"TouchCastSetup.msi"));
    }

    private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
      // The download grid is swapped back to the version-check grid so that the error text and OK
      // button are visible.
      if (e.Cancelled || e.Error != null)
      {
        GridDownload.Visibility = Visibility.Hidden;
        StackPanelUpdateButtons.Visibility = Visibility.Hidden;
        GridVersionCheck.Visibility = Visibility.Visible;
        ShowConnectError();
        return;
      }

      // UseShellExecute lets Windows open the .msi with its registered handler, since it is not an
      // executable.
      var processInfo = new ProcessStartInfo
      {
        FileName = System.IO.Path.Combine(UpdateUtils.UpdateFolderPath,"TouchCastSetup.msi"),
        UseShellExecute = true,
      };

      var process = new Process {StartInfo = processInfo};
      process.Start();
      try
      {
        // The null-conditional skips the call when there is no current WPF Application.
        Application.Current?.Shutdown(0);
      }
      catch (NullReferenceException)
      {}
    }

    private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
      ProgressBarDownload.Value = e.ProgressPercentage;
      RunPercentage.Text = $"{e.ProgressPercentage}%";
    }

    /// <summary>
    /// Resets the UI to the checking state. The spinner is hidden when the window was created with
    /// showSearch false.
    /// </summary>
    private void UpdateProgress_OnLoaded(object sender, RoutedEventArgs e)
    {
      UpdateUtils.EnsureCleanDownloadFolder();

      if (!_showSearch)
        Spinner.Visibility = Visibility.Hidden;

      ProgressBarDownload.Value = 0;
      TextBlockChecking.Visibility = Visibility.Visible;
      CurrentVersion.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Called from ContentRendered, so the window is already drawn when the synchronous version
    /// request blocks the UI thread.
    /// </summary>
    private void CheckVersion()
    {
      try
      {
        nextStepDTimer.Interval = _showSearch ? 
          TimeSpan.FromSeconds(3) : TimeSpan.FromSeconds(0.001);
        nextStepDTimer.Tick += NextStepDTimer_Tick;
        _currentVersion = GetCurrentVersion();
        // GetCurrentVersion reports failure by returning VersionError rather than throwing, so
        // both this branch and the catch lead to the error view.
        if (_currentVersion == UpdateUtils.VersionError)
          ShowConnectError();
        else
          nextStepDTimer.Start();
      }
      catch (System.Exception)
      {
        ShowConnectError();
      }
    }

    private void ShowConnectError()
    {
      CurrentVersion.Text = "Cannot connect to the update server.";
      CurrentVersion.Visibility = Visibility.Visible;
      TextBlockChecking.Visibility = Visibility.Hidden;
      StackPanelOk.Visibility = Visibility.Visible;
    }

    private void NextStepDTimer_Tick(object sender, EventArgs e)
    {
      TextBlockChecking.Visibility = Visibility.Hidden;
      // Stopped on the first tick so the result is shown only once.
      nextStepDTimer.Stop();
      // False for an older, equal or ignored version, in which case only the OK button is offered.
      if (UpdateUtils.CanUpdate(_currentVersion))
      {
        CurrentVersion.Text = "A new version " + _currentVersion + " is available. Do you want to update TouchCast?  ";
        StackPanelUpdateButtons.Visibility = Visibility.Visible;
      }
      else
      {
        StackPanelOk.Visibility = Visibility.Visible;
      }
      CurrentVersion.Visibility = Visibility.Visible;
    }

    private string GetCurrentVersion()
    {
      return UpdateUtils.GetCurrentVersion();
    }

    private void ButtonUpdate_OnClick(object sender, RoutedEventArgs e)
    {
      GridVersionCheck.Visibility = Visibility.Hidden;
      GridDownload.Visibility = Visibility.Visible;
      StartDownload();
    }

    private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void ButtonIgnore_OnClick(object sender, RoutedEventArgs e)
    {
      // Saved to user settings, so this exact version string is rejected by CanUpdate from then
      // on.
      UpdateUtils.AddVersionToIgnoreList(_currentVersion);
      Close();
    }

    private void ButtonNotNow_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void UpdateProgress_OnContentRendered(object sender, EventArgs e)
    {
      CheckVersion();
    }
  }
}
