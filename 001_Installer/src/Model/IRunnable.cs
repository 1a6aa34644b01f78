/*
 * Contract for a long-running task that reports progress while a window awaits it.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace Installer.Model;

public interface IRunnable
{
    event ProgressChangedEventHandler ProgressChanged;
    Task RunAsync();
}
