/*
 * Holds the setup window's choices. It downloads the AppInfo XML and exposes the install directory
 * and two install options for binding. PrepareInstallation writes the AppInfo into the install
 * directory and returns the argument array that Extractor expects. DownloadSetupInfos must
 * complete first, because both the InstallDirectory setter and PrepareInstallation use the
 * AppInfo.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using Nordaria.Core.Apps;
using Nordaria.Core.Common;
using Nordaria.Core.Data;
using Nordaria.Core.ViewModel;

namespace Installer.ViewModel;

public class SetupViewModel : ObservableObject
{
    private AppInfo? m_AppInfo;
    /// <summary>
    /// Uses the command-line layout Extractor parses: 0 is the Install mode number, 1 the AppInfo
    /// file path, and 2 and 3 the desktop-shortcut and launch flags as "1" or "0".
    /// </summary>
    private readonly string[] m_InstallArgs;
    public string Title { get; private set; }
    public string InstallDirectory
    {
        get => m_AppInfo?.InstallDir;
        set
        {
            m_AppInfo.InstallDir = value;
            OnPropertyChanged(nameof(InstallDirectory));
        }
    }

    public bool CreateDesktopShortcut
    {
        get => m_InstallArgs[2] != "0";
        set
        {
            m_InstallArgs[2] = value ? "1" : "0";
            OnPropertyChanged(nameof(CreateDesktopShortcut));
        }
    }

    public bool LaunchOnCompleted
    {
        get => m_InstallArgs[3] != "0";
        set
        {
            m_InstallArgs[3] = value ? "1" : "0";
            OnPropertyChanged(nameof(LaunchOnCompleted));
        }
    }

    public SetupViewModel()
    {
        m_InstallArgs = new string[5];
        m_InstallArgs[0] = ((int)StartupMode.Install).ToString();
        m_InstallArgs[2] = "1";
        m_InstallArgs[3] = "1";
    }

    public async Task DownloadSetupInfos()
    {
        using var client = new HttpClient();
        var doc = new XmlDocument();
        doc.LoadXml(await client.GetStringAsync(ServiceLocator.Resolve<ISetup>(true).SetupInfoPath()));
        m_AppInfo = doc.DeserializeXml<AppInfo>();
        Title = $"{m_AppInfo.Name} installieren";
        OnPropertyChanged(() => Title);
        OnPropertyChanged(() => InstallDirectory);
    }

    /// <summary>
    /// PrepareInstallation
    /// </summary>
    /// <returns>installArgs</returns>
    public string[] PrepareInstallation()
    {
        if(!Directory.Exists(m_AppInfo.InstallDir))
            Directory.CreateDirectory(m_AppInfo.InstallDir);

        // Extractor reloads the file written here, and this path also becomes the argument of the
        // uninstall shortcut.
        var installFile = Path.Combine(m_AppInfo.InstallDir, ServiceLocator.Resolve<ISetup>(true).SetupInfo);
        m_InstallArgs[1] = installFile;
        m_AppInfo.SerializeXml().CreateOrOverwrite(installFile);
        return m_InstallArgs;
    }
}
