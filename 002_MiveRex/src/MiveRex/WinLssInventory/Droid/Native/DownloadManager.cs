/*
 * Turns an asynchronous completion callback into an OnFileDownloaded event that carries whether
 * the file was saved.
 */
using MiveRex.WinLssInventory.Services;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Droid.Native
{
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved;
        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }

    /// <summary>
    /// Cihaz üzerindeki dosya işlemleri için
    /// </summary>
    public class AndroidDownloader : IDownloader
    {
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        /// <summary>
        /// On error the message is shown in an unawaited alert on the current Forms main page and
        /// FileSaved is false; otherwise it is true. With no subscriber, nothing is raised.
        /// </summary>
        public void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Application.Current.MainPage.DisplayAlert("Error", e.Error.Message, "Ok");
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(false));
                }
            }
            else
            {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(true));
                }
            }
        }
    }
}
