/*
 * Sets the assembly whose version UpdateLib compares, then starts a silent update on a worker
 * thread so startup does not wait for it.
 */
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using UpdateLib;
using UpdateLib.Updater;

namespace TouchCast
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UpdateUtils.MainAssembly = Assembly.GetExecutingAssembly();
            Task.Run(() => UpdateCtrl.SilentUpdate());
        }
    }
}
