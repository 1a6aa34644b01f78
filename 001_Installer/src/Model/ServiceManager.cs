/*
 * Wraps a Windows service. Find and Create return instances bound to a ServiceController, and
 * Start, Stop, Reset and Uninstall return the same instance so calls can chain. Registration and
 * deletion run sc elevated, wait for it to finish and throw on a nonzero exit code. Starting and
 * stopping go through the controller and block until the target state is reached.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;

namespace Installer.Model;

public class ServiceManager
{
    private ServiceController m_Controller;

    private ServiceManager(ServiceController controller)
    {
        m_Controller = controller;
    }

    /// <summary>
    /// Returns null when no installed service has exactly this name; callers handle that with the
    /// null-conditional operator.
    /// </summary>
    public static ServiceManager? Find(string name)
    {
        var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == name);
        if (service != null)
            return new ServiceManager(service);
        return null;
    }

    public static ServiceManager Create(string name, string binPath, string? description = null)
    {
        Find(name)?.Uninstall();
        // sc expects each option name with the equals sign attached and its value after a space,
        // as in binPath= "C:\App\svc.exe".
        RunServiceControlManager("create", Enquote(name), $"binPath= {Enquote(binPath)}", "start= auto");
        if (!string.IsNullOrEmpty(description))
            RunServiceControlManager("description", Enquote(name), Enquote(description));
        return new ServiceManager(new ServiceController(name));
    }

    public ServiceManager Start()
    {
        if (m_Controller.Status == ServiceControllerStatus.Stopped)
        {
            m_Controller.Start();
            m_Controller.WaitForStatus(ServiceControllerStatus.Running);
        }
        return this;
    }

    public ServiceManager Stop()
    {
        // A service that cannot be stopped, including one that is already stopped, is left as it
        // is.
        if (m_Controller.CanStop)
        {
            m_Controller.Stop();
            m_Controller.WaitForStatus(ServiceControllerStatus.Stopped);
        }
        return this;
    }

    public ServiceManager Reset()
    {
        Stop();
        Start();
        return this;
    }

    public ServiceManager Uninstall()
    {
        Stop();
        RunServiceControlManager("delete", Enquote(m_Controller.ServiceName));
        return this;
    }

    private static void RunServiceControlManager(params string[] args)
    {
        var psi = new ProcessStartInfo("sc", string.Join(" ", args))
        {
            Verb = "runas",
            UseShellExecute = true,
            CreateNoWindow = true
        };
        var process = Process.Start(psi);
        process!.WaitForExit();
        if(process.ExitCode != 0)
            throw new Exception($"Error code {process.ExitCode}");
    }

    private static string Enquote(string value)
    {
        // Doubles any backslashes before a quote and escapes the quote, then doubles trailing
        // backslashes, so C:\Dir\ becomes "C:\Dir\\" and parses back as one argument.
        var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
        escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
        return "\"" + escaped + "\"";
    }
}
