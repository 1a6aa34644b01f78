/*
 * Checks for and starts application updates by comparing XML AppInfo descriptions.
 * CheckForUpdateAsync loads the copy stored in the install directory and the one at the setup's
 * resource location, then compares component versions. UpdateAsync writes the remote description
 * to update.xml before starting the installer in update mode. Any exception in either method
 * yields false. DownloadAppInfo reads a local file or fetches over HTTP, depending on the URI.
 */
using System.Xml;
using Nordaria.Core.Data;

namespace Nordaria.Core.Apps;

    public class UpdateChecker
    {
        /// <summary>
        /// One client shared by all downloads.
        /// </summary>
        private static readonly HttpClient m_Http = new HttpClient();

        /// <summary>
        /// Check if there is an update available for the specified service
        /// </summary>
        public static async Task<bool> CheckForUpdateAsync(string installDir, ISetup setup)
        {
            try
            {
                var oldApp = await DownloadAppInfo(Path.Combine(installDir, setup.SetupInfo));
                var newApp = await DownloadAppInfo(setup.SetupInfoPath());
                foreach (AppComponent newComponent in newApp.Components)
                {
                    var oldComponent = oldApp.Components.FirstOrDefault(c => c.Id == newComponent.Id);
                    // Example: a shared Id at version 1.0 locally and 1.1 remotely gives true, as
                    // does a remote Id missing locally; local-only components are ignored.
                    if(oldComponent == null || oldComponent.Version != newComponent.Version)
                        return true;
                }

                return false;
            }
            catch 
            {
                return false;
            }
        }
        
        /// <summary>
        /// Triggers an update for the specified service
        /// </summary>
        /// <param name="installDir">The original install dir</param>
        /// <returns>true if the update was successful, false otherwise</returns>
        public static async Task<bool> UpdateAsync(string installDir, ISetup setup, bool updateAsAdministrator = false)
        {
            try
            {
                string updateInfo = Path.Combine(installDir, "update.xml");

                var serviceInfo = await DownloadAppInfo(setup.SetupInfoPath());
                // The written update.xml carries the local install directory instead of the remote
                // value.
                serviceInfo.InstallDir = installDir;
                serviceInfo.SerializeXml().CreateOrOverwrite(updateInfo);

                return await AppHelper.RunAsync(setup.InstallerPath(), updateAsAdministrator, Path.GetTempPath(),
                    ((int)StartupMode.Update).ToString(), updateInfo);
            }
            catch
            {
                return false;
            }
        }

        private static async Task<AppInfo?> DownloadAppInfo(string path)
        {
            Uri uri = new Uri(path);
            if (uri.IsFile)
                return new XmlDocument().LoadFromFile(uri.LocalPath).DeserializeXml<AppInfo>();
            return new XmlDocument().LoadFromBytes(await m_Http.GetByteArrayAsync(uri)).DeserializeXml<AppInfo>();
        }
    }
