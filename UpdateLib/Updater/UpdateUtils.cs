/*
 * Shared static state and helpers for both update paths: the server address, the updater download
 * folder, the Finalize flag and the version logic. The server's version string is compared part by
 * part with the main assembly's version. A version counts as updatable only if it is newer and not
 * in the user-scoped ignore list kept in application settings.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using UpdateLib.Properties;

namespace UpdateLib.Updater
{
  public static class UpdateUtils
  {
    /// <summary>
    /// Recomputed on each access, so a changed ServerAddress takes effect for later requests.
    /// </summary>
    private static string _versionUrl => ServerAddress + "/version/touchcast";

    public static bool Finalize = false;

    /// <summary>
    /// When null, MyVersion reads the version of the assembly that contains this code instead.
    /// </summary>
    public static Assembly MainAssembly = null;
    public static string ServerAddress = "https://download.fendelix.example";
    public static readonly string VersionError = "-1.-1";
    public static string UpdateFolderPath { get; set; }

    public static bool CanUpdate(string version)
    {
      return IsNewer(version) && !IsIgnoredVersion(version);
    }

    public static string GetInstallPath()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Fendelix TouchCast");
    }

    /// <summary>
    /// Compares major, then minor, then build, and nothing beyond. For example, local 2.3.1 against
    /// server 2.4.0 returns true at the minor step, while 2.3.1 against 2.3.1 falls through to
    /// false.
    /// </summary>
    private static bool IsNewer(string version)
    {
      var myParts = MyVersion().Split('.');
      var newParts = version.Split('.');

      int[] myNumbers = PartsToInt(myParts);
      int[] newNumbers = PartsToInt(newParts);

      if (newNumbers[0] > myNumbers[0])
        return true;

      if (newNumbers[0] < myNumbers[0])
        return false;

      if (newNumbers[1] > myNumbers[1])
        return true;

      if (newNumbers[1] < myNumbers[1])
        return false;

      if (newNumbers[2] > myNumbers[2])
        return true;

      return false;
    }

    private static int[] PartsToInt(string[] parts)
    {
      // Padded to at least three entries so IsNewer can index 0 to 2 even for "2.3". Non-numeric
      // parts become 0, so "1.x" gives [1,0,0].
      int[] ints = new int[Math.Max(parts.Length, 3)];
      for (int i = 0; i < parts.Length; i++)
      {
        if (int.TryParse(parts[i], out var parsed))
          ints[i] = parsed;
        else
          ints[i] = 0;
      }

      return ints;
    }

    private static bool IsIgnoredVersion(string version)
    {
      var list = Settings.Default.IgnoreList;
      // The setting may be null before anything has been stored.
      if (list == null)
        return false;
      return list.Contains(version);
    }

    public static void ResetVersionList()
    {
      Settings.Default.IgnoreList = new StringCollection();
      Settings.Default.Save();
    }

    public static void AddVersionToIgnoreList(string version)
    {
      if (Settings.Default.IgnoreList == null)
        Settings.Default.IgnoreList = new StringCollection();
      Settings.Default.IgnoreList.Add(version);
      Settings.Default.Save();
    }

    /// <summary>
    /// Creates the Updater folder under the roaming AppData folder if needed and records it in
    /// UpdateFolderPath. It then deletes the files directly inside it, skipping any that cannot be
    /// deleted and leaving subfolders alone.
    /// </summary>
    public static void EnsureCleanDownloadFolder()
    {
      var touchCastDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TouchCast");

      if (!Directory.Exists(touchCastDataPath))
        Directory.CreateDirectory(touchCastDataPath);

      var appDataPath = Path.Combine(touchCastDataPath, "Updater");

      if (!Directory.Exists(appDataPath))
        Directory.CreateDirectory(appDataPath);

      UpdateFolderPath = appDataPath;

      foreach (var s in Directory.EnumerateFiles(appDataPath))
        try
        {
          File.Delete(s);
        }
        catch (Exception)
        {
        }
    }

    public static string MyVersion()
    {
      var v = (MainAssembly ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();

      v = v.Substring(0, v.LastIndexOf('.'));

      return v;
    }

    public static string GetCurrentVersion()
    {
      try
      {
        using (var wc = new WebClient())
        {
          var reply = wc.DownloadString(_versionUrl);

          // A reply without a version field yields "0.0", which IsNewer never reports as newer.
          // Any exception, including unparsable JSON, yields VersionError.
          return JsonConvert.DeserializeObject<AppVersion>(reply).version ?? "0.0";
        }
      }
      catch (Exception)
      {
        return VersionError;
      }
    }
  }
}
