/*
 * Interactive setup window. On load it fetches the setup information through SetupViewModel and
 * closes if that fails. Browse lets the user pick the install directory. Install writes the
 * installation data, runs the Extractor in a modal progress window and then closes.
 */
using System;
using System.Net.Http;
using System.Windows;
using Installer.Model;
using Installer.ViewModel;
using WinForms = System.Windows.Forms;

namespace Installer.View;
/// <summary>
/// Interaction logic für SetupView.xaml
/// </summary>
public partial class SetupView : Window
{
    public SetupViewModel ViewModel => (SetupViewModel)DataContext;

    public SetupView()
    {
        InitializeComponent();
        Loaded += SetupView_Loaded;
    }

    private async void SetupView_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            await ViewModel.DownloadSetupInfos();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Download der Setup-Daten misslungen\n{ex.Message}", "Fehler",
                MessageBoxButton.OK, MessageBoxImage.Error);
            Close();
        }
    }

    private void ButtonInstall_Click(object sender, RoutedEventArgs e)
    {
        // PrepareInstallation needs the downloaded AppInfo; its returned array drives the
        // Extractor just as a command line would.
        IRunnable extractor = new Extractor(ViewModel.PrepareInstallation());
        new InstallerView(extractor).ShowDialog();
        Close();
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
    {
        // The dialog opens at the current directory, and a confirmed choice replaces the one from
        // the downloaded setup data.
        var dialog = new WinForms.FolderBrowserDialog
        {
            ShowNewFolderButton = true,
            SelectedPath = ViewModel.InstallDirectory
        };
        if (dialog.ShowDialog() == WinForms.DialogResult.OK)
            ViewModel.InstallDirectory = dialog.SelectedPath;
    }
}
