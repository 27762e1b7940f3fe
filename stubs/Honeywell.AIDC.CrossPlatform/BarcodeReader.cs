// Stand-in for Honeywell.AIDC.CrossPlatform.BarcodeReader: a Honeywell reader; none is connected to this device.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Honeywell.AIDC.CrossPlatform
{
    public class BarcodeReader : IDisposable
    {
        public class Result
        {
        }

        public BarcodeReader(string name = null)
        {
        }

        // Never raised: no Honeywell reader reads here.
        public event EventHandler<BarcodeDataArgs> BarcodeDataReady
        {
            add { }
            remove { }
        }

        public bool IsReaderOpened { get; private set; }

        public static Task<IList<BarcodeReaderInfo>> GetConnectedBarcodeReaders()
        {
            // Always empty here, unlike Honeywell's, which lists the readers the device has.
            return Task.FromResult<IList<BarcodeReaderInfo>>(new List<BarcodeReaderInfo>());
        }

        public Task<Result> OpenAsync()
        {
            IsReaderOpened = true;
            return Task.FromResult(new Result());
        }

        public Task<Result> EnableAsync(bool enable)
        {
            return Task.FromResult(new Result());
        }

        public Task<Result> CloseAsync()
        {
            IsReaderOpened = false;
            return Task.FromResult(new Result());
        }

        public void Dispose()
        {
        }
    }

    public class BarcodeReaderInfo
    {
        public string ScannerName { get; set; }
    }

    public class BarcodeDataArgs : EventArgs
    {
        public string SymbologyName { get; set; }
        public string Data { get; set; }
    }
}
