// Small working replacement for Plugin.DownloadManager, which is not served: Start downloads the file
// over HTTP to PathNameForDownloadedFile(file) and moves Status through RUNNING to COMPLETED or FAILED.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager.Abstractions
{
    public enum DownloadFileStatus { INITIALIZED, PENDING, RUNNING, PAUSED, COMPLETED, CANCELED, FAILED }

    public interface IDownloadFile
    {
        string Url { get; }
        DownloadFileStatus Status { get; }
    }

    public interface IDownloadManager
    {
        Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }
        IDownloadFile CreateDownloadFile(string url, IDictionary<string, string> headers = null);
        void Start(IDownloadFile file, bool mobileNetworkAllowed = true);
    }
}

namespace Plugin.DownloadManager
{
    public static class CrossDownloadManager
    {
        public static IDownloadManager Current { get; } = new DownloadManagerImplementation();
    }

    class DownloadFile : IDownloadFile
    {
        public string Url { get; set; }
        public DownloadFileStatus Status { get; set; }
    }

    class DownloadManagerImplementation : IDownloadManager
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }

        /// <summary>
        /// The headers are dropped here, so the request carries none; the plugin sends them with
        /// the download.
        /// </summary>
        public IDownloadFile CreateDownloadFile(string url, IDictionary<string, string> headers = null) =>
            new DownloadFile { Url = url, Status = DownloadFileStatus.INITIALIZED };

        /// <summary>
        /// mobileNetworkAllowed is ignored here; the plugin uses it to keep downloads off mobile
        /// data.
        /// </summary>
        public void Start(IDownloadFile file, bool mobileNetworkAllowed = true)
        {
            var download = (DownloadFile)file;
            download.Status = DownloadFileStatus.RUNNING;
            Task.Run(async () =>
            {
                try
                {
                    byte[] content = await client.GetByteArrayAsync(download.Url);
                    File.WriteAllBytes(PathNameForDownloadedFile(download), content);
                    download.Status = DownloadFileStatus.COMPLETED;
                }
                catch
                {
                    download.Status = DownloadFileStatus.FAILED;
                }
            });
        }
    }
}
