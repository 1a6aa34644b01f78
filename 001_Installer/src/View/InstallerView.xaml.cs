/*
 * Progress window that runs an IRunnable once it is loaded and copies the runnable's progress
 * events into the InstallerViewModel. When the task ends it closes itself, first showing any
 * exception in a message box.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Installer.Model;
using Installer.ViewModel;

namespace Installer.View
{
    /// <summary>
    /// Interaktionslogik für InstallerView.xaml
    /// </summary>
    public partial class InstallerView : Window
    {
        private InstallerViewModel ViewModel => (InstallerViewModel)DataContext;

        private IRunnable m_Runnable;

        public InstallerView()
        {
            InitializeComponent();
            Loaded += InstallerView_Loaded;
        }

        public InstallerView(IRunnable runnable)
            : this()
        {
            m_Runnable = runnable;
            // Dispatcher.Invoke applies each update on the window's thread, whatever thread raised
            // the event.
            m_Runnable.ProgressChanged += (o, e) =>
                Dispatcher.Invoke(() =>
                {
                    ViewModel.Description = e.UserState.ToString();
                    ViewModel.CurrentValue = e.ProgressPercentage;
                });
        }

        private async void InstallerView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await m_Runnable.RunAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            Close();
        }
    }
}
