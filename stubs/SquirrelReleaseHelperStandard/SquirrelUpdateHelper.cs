// Stand-in for the maker's SquirrelReleaseHelperStandard library, which no package registry serves: only the members
// Releaser calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EasDataTransfer.DTO.Common;
using SquirrelReleaseHelperStandard.Model;

namespace SquirrelReleaseHelperStandard.Model
{
    /// <summary>Outcome of an update check.</summary>
    public class UpdateInformation
    {
        public bool NewVersionAvailable { get; set; }

        /// <summary>The newest version on the feed.</summary>
        public Version FutureVersion { get; set; }
    }

    /// <summary>Download progress of an update, 0 to 100.</summary>
    public class UpdateProgress
    {
        public int Progress { get; set; }
    }
}

namespace SquirrelReleaseHelperStandard
{
    /// <summary>
    /// Looks for updates on a Squirrel release feed (a web address or a folder) holding a RELEASES
    /// list with lines "SHA1 filename size", e.g. "AB12... App-1.2.3-full.nupkg 1234".
    /// </summary>
    public class SquirrelUpdateHelper
    {
        private static readonly Regex VersionInName = new Regex(@"-(\d+(?:\.\d+){1,3})(?:-[0-9A-Za-z.]+)?-(full|delta)\.nupkg$", RegexOptions.IgnoreCase);
        private readonly string _url;

        public SquirrelUpdateHelper(string url)
        {
            _url = url;
        }

        /// <summary>
        /// Reads the feed's RELEASES list and compares its newest full package with the version of
        /// the running program.
        /// </summary>
        public OperationResult CheckForUpdate(out UpdateInformation information)
        {
            information = new UpdateInformation();
            try
            {
                var newest = ReadNewestRelease();
                if (newest == null) return new OperationResult(false, "The release feed lists no full package");
                var running = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0);
                information.FutureVersion = newest.Version;
                information.NewVersionAvailable = Normalize(newest.Version) > Normalize(running);
                return new OperationResult();
            }
            catch (Exception e)
            {
                return new OperationResult(e, false);
            }
        }

        /// <summary>
        /// Downloads the newest full package of the feed into the temp folder on a worker task,
        /// checks its SHA1 against the RELEASES list and reports progress and the result.
        /// Installing it is left to the Squirrel installer.
        /// </summary>
        public void UpdateWithProgress(Action<UpdateProgress> progress, Action<OperationResult> done)
        {
            Task.Run(() =>
            {
                OperationResult result;
                try
                {
                    var newest = ReadNewestRelease() ?? throw new InvalidOperationException("The release feed lists no full package");
                    var folder = Path.Combine(Path.GetTempPath(), "SquirrelUpdate");
                    Directory.CreateDirectory(folder);
                    var target = Path.Combine(folder, newest.FileName);
                    using (var source = Open(newest.FileName))
                    using (var file = File.Create(target))
                    {
                        var buffer = new byte[81920];
                        long read = 0;
                        int count;
                        while ((count = source.Stream.Read(buffer)) > 0)
                        {
                            file.Write(buffer, 0, count);
                            read += count;
                            var total = source.Length ?? newest.Size;
                            if (total > 0) progress?.Invoke(new UpdateProgress { Progress = (int)(read * 100 / total) });
                        }
                    }

                    using (var file = File.OpenRead(target))
                        if (!string.Equals(Convert.ToHexString(SHA1.HashData(file)), newest.Sha1, StringComparison.OrdinalIgnoreCase))
                            throw new InvalidDataException($"{newest.FileName} does not match the SHA1 of the release feed");
                    result = new OperationResult($"Downloaded {newest.FileName} to {target}");
                }
                catch (Exception e)
                {
                    result = new OperationResult(e, false);
                }
                done?.Invoke(result);
            });
        }

        private Release ReadNewestRelease()
        {
            if (string.IsNullOrWhiteSpace(_url)) throw new InvalidOperationException("No update address is configured");
            string text;
            using (var source = Open("RELEASES"))
            using (var reader = new StreamReader(source.Stream))
                text = reader.ReadToEnd();

            var releases = new List<Release>();
            foreach (var line in text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3) continue;
                var match = VersionInName.Match(parts[1]);
                if (!match.Success || !match.Groups[2].Value.Equals("full", StringComparison.OrdinalIgnoreCase)) continue;
                releases.Add(new Release
                {
                    Sha1 = parts[0],
                    FileName = parts[1],
                    Size = long.TryParse(parts[2], out var size) ? size : 0,
                    Version = Version.Parse(match.Groups[1].Value)
                });
            }
            return releases.OrderByDescending(x => Normalize(x.Version)).FirstOrDefault();
        }

        /// <summary>Opens a file of the feed, from a web address or from a folder.</summary>
        private FeedFile Open(string fileName)
        {
            if (Uri.TryCreate(_url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                var client = new HttpClient();
                var response = client.Send(new HttpRequestMessage(HttpMethod.Get, _url.TrimEnd('/') + "/" + fileName), HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                return new FeedFile(response.Content.ReadAsStream(), response.Content.Headers.ContentLength, client);
            }
            var stream = File.OpenRead(Path.Combine(uri?.IsFile == true ? uri.LocalPath : _url, fileName));
            return new FeedFile(stream, stream.Length, null);
        }

        /// <summary>Missing parts count as 0, so 1.2 and 1.2.0.0 are the same version.</summary>
        private static Version Normalize(Version v) => new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));

        private class Release
        {
            public string Sha1;
            public string FileName;
            public long Size;
            public Version Version;
        }

        private sealed class FeedFile : IDisposable
        {
            private readonly IDisposable _owner;

            public FeedFile(Stream stream, long? length, IDisposable owner)
            {
                Stream = stream;
                Length = length;
                _owner = owner;
            }

            public Stream Stream { get; }

            public long? Length { get; }

            public void Dispose()
            {
                Stream.Dispose();
                _owner?.Dispose();
            }
        }
    }
}
