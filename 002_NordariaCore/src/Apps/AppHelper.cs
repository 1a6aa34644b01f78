/*
 * Gets an executable and starts it through the shell. RunAsync uses a local file as it is, copies
 * it to a target folder, or downloads a remote URI into the target or temp folder, then launches
 * it, optionally with the runas verb and arguments built by EncodeCommandLineArgs. A single
 * HttpClient is created on first download and kept in a static field. Any exception along the way
 * is caught and reported as false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Nordaria.Core.Extensions;

namespace Nordaria.Core.Apps {
    public class AppHelper {
        /// <summary>
        /// Created on the first download and reused by every later one.
        /// </summary>
        private static HttpClient m_AppDownloader;

        /// <summary>
        /// Returns true once Process.Start returns without throwing, not when the program ends; a
        /// malformed sourceLocation makes the Uri constructor throw, which yields false.
        /// </summary>
        public static async Task<bool> RunAsync(string sourceLocation, bool runAsAdministrator = false, string targetLocation = null, params string[] args) {
            try {
                Uri source = new Uri(sourceLocation);
                string executableFile;
                if (source.IsFile) {
                    //local copy
                    if (targetLocation == null) {
                        executableFile = source.LocalPath;
                    } else {
                        // The copy is skipped when CaseInsensitiveMatch reports the source and
                        // target paths as equal, so a file is never copied onto itself.
                        executableFile = Path.Combine(targetLocation, Path.GetFileName(source.LocalPath));
                        if (!executableFile.CaseInsensitiveMatch(source.LocalPath)) {
                            File.Copy(source.LocalPath, executableFile, true);
                        }
                    }
                } else {
                    //download
                    if (m_AppDownloader == null) {
                        m_AppDownloader = new HttpClient();
                    }
                    // The file name is taken from the URI path, so a path ending in /dl/setup.exe
                    // is saved as setup.exe; FileMode.Create overwrites any existing file.
                    executableFile = Path.Combine(targetLocation ?? Path.GetTempPath(), Path.GetFileName(source.LocalPath));

                    using (Stream download = await m_AppDownloader.GetStreamAsync(source)) {
                        using (FileStream file = File.Open(executableFile, FileMode.Create, FileAccess.Write)) {
                            await download.CopyToAsync(file);

                            download.Close();
                            file.Close();
                        }
                    }
                }

                //  Launch it
                ProcessStartInfo startInfo = new ProcessStartInfo {
                    FileName = executableFile,
                    UseShellExecute = true
                };

                // The runas verb takes effect only because UseShellExecute is true; if the user
                // declines elevation, Process.Start throws, and the method returns false.
                if (runAsAdministrator) {
                    startInfo.Verb = "runas";
                }

                if (args?.Length > 0) {
                    startInfo.Arguments = EncodeCommandLineArgs(args);
                }

                Process.Start(startInfo);
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Null and empty entries are dropped, and entries containing a space are wrapped in
        /// quotes; for example, -a, an empty string and my file become -a "my file".
        /// </summary>
        public static string EncodeCommandLineArgs(string[] args) {
            return string.Join(" ", args.Where(s => !string.IsNullOrEmpty(s)).Select((string s) => { return s.Contains(' ') ? "\"" + s + "\"" : s; }));
        }
    }
}
