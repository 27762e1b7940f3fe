/*
 * Streams an HTTP response body into the public MemoryStream 8192 bytes at a time, raising
 * ProgressChanged after each read and DownloadCompleted once the body ends. Call StartDownload,
 * then read fileBytes; Dispose releases the HttpClient that StartDownload creates.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace MiveRex.WinLssInventory.Helpers
{
    /// <summary>
    /// Downloads a file in chunks, reporting the progress after each one, and keeps the bytes in
    /// fileBytes for DownloadCompleted.
    /// </summary>
    public class HttpClientDownloadWithProgress : IDisposable
    {
        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);

        public event ProgressChangedHandler ProgressChanged;

        public event Action DownloadCompleted;

        /// <summary>
        /// Writes leave Position at the end, so rewind before reading the bytes.
        /// </summary>
        public MemoryStream fileBytes = new MemoryStream();

        private readonly string _downloadUrl;

        private HttpClient _httpClient;

        public HttpClientDownloadWithProgress(string downloadUrl)
        {
            _downloadUrl = downloadUrl;
        }

        public async Task StartDownload()
        {
            _httpClient = new HttpClient();
            // ResponseHeadersRead returns once the headers arrive, so the body is read piece by
            // piece below while progress is reported.
            using (var response = await _httpClient.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead))
            {
                // A non-success status throws here, before either event fires.
                response.EnsureSuccessStatusCode();
                // Null when the server sends no Content-Length; every percentage is then null.
                long? totalFileSize = response.Content.Headers.ContentLength;
                using (var contentStream = await response.Content.ReadAsStreamAsync())
                {
                    var buffer = new byte[8192];
                    long totalBytesDownloaded = 0;
                    int bytesRead;
                    while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        fileBytes.Write(buffer, 0, bytesRead);
                        totalBytesDownloaded += bytesRead;
                        // Example: 4096 of 10000 bytes gives 40.96; a zero or missing total gives
                        // null.
                        double? progressPercentage = totalFileSize.HasValue && totalFileSize.Value > 0
                            ? Math.Round((double)totalBytesDownloaded / totalFileSize.Value * 100, 2)
                            : (double?)null;
                        ProgressChanged?.Invoke(totalFileSize, totalBytesDownloaded, progressPercentage);
                    }
                }
            }
            DownloadCompleted?.Invoke();
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
