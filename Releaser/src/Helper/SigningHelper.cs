/*
 * Collects the files to sign for one signing stage and runs the configured sign tool on each, one
 * process at a time, logging its output and stopping at the first failure. Active folder entries
 * supply files first; their folders are searched recursively and the results are filtered by type,
 * by excludes and optionally by an existing signature. Active static file entries are then added.
 * During the first sign tool run SendPassword is also called while the run is waited on. A
 * non-zero exit code is retried up to five times before the stage fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using EasDataTransfer.DTO.Common;
using EAS.DevExpressGenericDialogs.Helper;
using MoreLinq;
using Releaser.Model.Settings;
using Settings = Releaser.Model.Settings.Settings;

namespace Releaser.Helper
{
    public static partial class SigningHelper
    {
        /// <summary>
        /// Returns true with an empty result when there is nothing to do or every file was signed.
        /// Returns false with a message for missing settings, no files, a missing file or a sign
        /// tool failure.
        /// </summary>
        public static bool Sign(Settings settings, SigningTime signingTime, LogHelper logHelper,
            out OperationResult result)
        {
            // Missing SigningSettings pass on to the null check below.
            if(settings?.SigningSettings != null && settings.SigningSettings.StaticSignFiles?.Any(x=> x.Active&& x.SigningTime==signingTime)!=true && settings.SigningSettings.FoldesToSign?.Any(x=>x.Active&& x.SigningTime==signingTime)!=true)
            {
                // Example: when every active entry belongs to another SigningTime, the call
                // succeeds without showing a loading bar or starting any process.
                result = new OperationResult();
                return true;
            }
            ThreadingHelper.ShowLoadingbar("Starting Sign Process",null, logHelper);
            if (settings?.SigningSettings == null)
            {
                result = new OperationResult(false, "No signing settings found. Cannot continue");
                return false;
            }
            var filesToSign = new List<string>();

            // Folder entries add their files before static entries, so the signing order is folder
            // files first, then static files in list order.
            settings.SigningSettings.FoldesToSign?.Where(x=>x.Active&& x.SigningTime==signingTime).ForEach(x =>
            {
                //find all files that will be signed
                var files = Directory.GetFiles(x.Path.ReplaceWildcards(settings), "*.*", SearchOption.AllDirectories).ToList().AsQueryable();
                // A null or empty type list falls back to dll and exe files.
                var fileTypes = x.FileTypesList;
                if (fileTypes == null || !fileTypes.Any())
                {
                    fileTypes = new List<string>();
                    fileTypes.Add("*.dll");
                    fileTypes.Add("*.exe");
                }
                // Excludes are a comma-separated string; empty entries are dropped. A null value
                // passes a null array to FilterExcludes.
                var selectedFiles =files.FilterForType(fileTypes).FilterExcludes( x.Excludes?.Split(',', StringSplitOptions.RemoveEmptyEntries)).ToList();
                // Reading a signature from every file can take a while, so the loading bar says
                // so. Files that already carry a signature are left out.
                if (x.OnlyUnsigned)
                {
                    ThreadingHelper.ShowLoadingbar($"Checking if files are already signed ({x.Name})",null, logHelper);
                    selectedFiles = selectedFiles.Where(y => !y.CheckIfSigned()).ToList();
                }

                if (selectedFiles != null && selectedFiles.Any())
                {
                    filesToSign.AddRange(selectedFiles);
                }

            });

            // Static files skip the type, exclude and signature checks; whether they exist is
            // checked only in the signing loop.
            settings.SigningSettings.StaticSignFiles?.Where(x=>x.Active&& x.SigningTime==signingTime).ForEach(x =>
            {
                filesToSign.Add(x.FilePath.ReplaceWildcards(settings));
            });

            if (filesToSign == null || !filesToSign.Any())
            {
                result = new OperationResult(false, "No Files found to sign");
                return false;
            }

            var i = 1;
            
            foreach (var file in filesToSign)
            {
                // A blank or missing path ends the whole run, and files earlier in the list stay
                // signed.
                if (string.IsNullOrWhiteSpace(file) || !File.Exists(file))
                {
                    result = new OperationResult(false, "File " + file + " does not exit. Cannot continue");
                    return false;
                }
                var msg = $"Signing file ({i}/{filesToSign.Count}) {Path.GetFileName(file)}";
                ThreadingHelper.ShowLoadingbar(msg,i,filesToSign.Count);
                logHelper.AddLog(msg);
                // The system-wide parameters apply unless the signing settings enable custom ones.
                // The tool path below is chosen the same way and then passed through
                // ReplaceWildcards.
                string param = SettingsHelper.SystemSettings.SignToolParameters;

                if (settings.SigningSettings.EnableCustomSignToolParameters)
                {
                    param = settings.SigningSettings.SignToolParameters;
                }

                var signToolPath =
                    (settings.SigningSettings.EnableCustomSignToolPath
                        ? settings.SigningSettings.SignToolPath
                        : SettingsHelper.SystemSettings.SignToolPath).ReplaceWildcards(settings);

                // The file path is quoted after the parameters, so parameters P and file
                // C:\out\a.dll give the arguments P "C:\out\a.dll" with a trailing space.
                using var process = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = signToolPath,
                        Arguments = param + " " + "\"" + file + "\" ",
                        WorkingDirectory = Path.GetDirectoryName(file),
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                        LoadUserProfile = true,
                    }
                };
                logHelper.AddLog("Executing command \"" + process?.StartInfo?.FileName + " " + process?.StartInfo?.Arguments + "\"");
                process.OutputDataReceived += (sender, args) =>
                {
                    logHelper.AddLog(args.Data, LogType.Normal);
                };
                process.ErrorDataReceived += (sender, args) =>
                {
                    logHelper.AddLog(args.Data, LogType.Error);
                };
                process.Start();
                // Both streams are read asynchronously so the tool cannot stall on a full pipe
                // while this thread waits.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Only the first file polls: every 200 ms it calls SendPassword until that returns
                // true, then keeps waiting for exit. Later files simply wait.
                if (i == 1)
                {
                    var passwordSent = false;
                    while (!process.HasExited)
                    {
                        Thread.Sleep(200);
                        if (!passwordSent)
                        {
                            passwordSent = SendPassword(settings.SigningSettings);
                        }
                    }
                }
                else
                {
                    process.WaitForExit();
                }
                

                if (process.ExitCode != 0)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        // The retry number is appended to the current loading bar text, counting 1
                        // to 5.
                        ThreadingHelper.AppendLoadingbar(s=> $"({s} {j+1}. Retry)");
                        Thread.Sleep(1000);
                        // A retry restarts the process and reads its output again, but no
                        // password is sent, so a retried run's prompt is not answered.
                        process.CancelOutputRead();
                        // Both async reads are cancelled before the restart, since
                        // BeginOutputReadLine and BeginErrorReadLine throw while a read is still
                        // active on the process.
                        process.CancelErrorRead();
                        process.Start();
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();
                        process.WaitForExit();
                        if (process.ExitCode == 0)
                        {
                            break;
                        }
                    }

                    // After five failed retries, six runs in total, the loading bar is hidden and
                    // the failure is logged and returned.
                    if (process.ExitCode != 0)
                    {
                        ThreadingHelper.HideLoadingbar (true);
                        var exception =
                            $"Exit code from Signtool was not 0 for file {file}. ({process.ExitCode})";
                        logHelper.AddLog(exception,LogType.Error);
                        result = new OperationResult(false, exception);
                        return false;
                    }
                }
                // On the failure return above the process is released when the loop body ends.
                process.Close();
                // i counts files for the progress text, such as (3/7), and marks only the first
                // file for the password step.
                i++;
            }
            logHelper.AddLog("Successfuly signed files",LogType.Success);
            result = new OperationResult();
            return true;
        }


        /// <summary>
        /// Win32 lookup of a top-level window by class or title; it returns a zero handle when no
        /// window matches.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Win32 call that brings the given window to the foreground; it returns false when the
        /// system refuses.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);


        /// <summary>
        /// Reads the certificate from the file's Authenticode signature. A file without one throws
        /// CryptographicException, which maps to false. Trust in the certificate is not checked
        /// here, and other exceptions propagate.
        /// </summary>
        public static bool CheckIfSigned(this string filename)
        {
            try
            {
                X509Certificate.CreateFromSignedFile(filename);
                return true;
            }
            catch (CryptographicException )
            {
                return false;
            }
        }
    }
}
