// Stand-in for Symbol.XamarinEMDK.Barcode.Scanner: the built-in reader; the device hands it barcodes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Symbol.XamarinEMDK.Barcode
{
    public class Scanner : Java.Lang.Object
    {
        public enum TriggerTypes
        {
            Hard
        }

        public class DataEventArgs : EventArgs
        {
            public DataEventArgs(ScanDataCollection p0)
            {
                P0 = p0;
            }

            public ScanDataCollection P0 { get; }
        }

        public class StatusEventArgs : EventArgs
        {
            public StatusEventArgs(StatusData p0)
            {
                P0 = p0;
            }

            public StatusData P0 { get; }
        }

        // Scanners got from a BarcodeManager and not yet released.
        static readonly List<Scanner> live = new List<Scanner>();
        static readonly object gate = new object();

        bool enabled;
        bool readPending;

        internal Scanner()
        {
            lock (gate)
            {
                live.Add(this);
            }
        }

        /// <summary>Raised on a background thread, as the EMDK service does.</summary>
        public event EventHandler<DataEventArgs> Data;

        /// <summary>Raised on a background thread, as the EMDK service does.</summary>
        public event EventHandler<StatusEventArgs> Status;

        public TriggerTypes TriggerType { get; set; }

        public bool IsEnabled
        {
            get { lock (gate) { return enabled; } }
        }

        public bool IsReadPending
        {
            get { lock (gate) { return readPending; } }
        }

        /// <summary>
        /// The scanner goes idle: Status Idle is raised (on a background thread; Enable returns once
        /// the handlers have run).
        /// </summary>
        public void Enable()
        {
            lock (gate)
            {
                if (!live.Contains(this))
                {
                    throw new ScannerException("The scanner has been released.");
                }
                enabled = true;
            }
            RaiseOnBackground(() => RaiseStatus(StatusData.ScannerStates.Idle));
        }

        public void Disable()
        {
            lock (gate)
            {
                enabled = false;
                readPending = false;
            }
        }

        /// <summary>
        /// Arms one read; the next barcode in front of the reader completes it.
        /// </summary>
        public void Read()
        {
            lock (gate)
            {
                if (!enabled)
                {
                    throw new ScannerException("The scanner is not enabled.");
                }
                if (readPending)
                {
                    throw new ScannerException("A read is already pending.");
                }
                readPending = true;
            }
        }

        public void CancelRead()
        {
            lock (gate)
            {
                readPending = false;
            }
        }

        public void Release()
        {
            lock (gate)
            {
                enabled = false;
                readPending = false;
                live.Remove(this);
            }
        }

        /// <summary>
        /// Stand-in entry point for the device: a barcode in front of the reader. It goes to the enabled
        /// scanner with a read armed, which consumes the read: Data is raised, then Status Idle, on a
        /// background thread; this returns once those handlers have run. False when no enabled scanner
        /// has a read armed, or for a label type the stand-in does not know. labelTypeName is an EMDK label
        /// name (QRCODE, DATAMATRIX, EAN13).
        /// </summary>
        public static bool DeliverFromDevice(string labelTypeName, string data)
        {
            if (!Enum.TryParse(labelTypeName, out ScanDataCollection.LabelType labelType))
            {
                return false;
            }
            Scanner target = null;
            lock (gate)
            {
                foreach (Scanner scanner in live)
                {
                    if (scanner.enabled && scanner.readPending)
                    {
                        target = scanner;
                        break;
                    }
                }
                if (target == null)
                {
                    return false;
                }
                target.readPending = false;
            }

            ScanDataCollection scanData = new ScanDataCollection(new ScanDataCollection.ScanData(labelType, data));
            RaiseOnBackground(() =>
            {
                target.Data?.Invoke(target, new DataEventArgs(scanData));
                if (target.IsEnabled)
                {
                    target.RaiseStatus(StatusData.ScannerStates.Idle);
                }
            });
            return true;
        }

        void RaiseStatus(StatusData.ScannerStates state)
        {
            Status?.Invoke(this, new StatusEventArgs(new StatusData(state)));
        }

        // Runs on a pool thread and waits for it there (Task.Wait could run it inline on this thread).
        static void RaiseOnBackground(Action raise)
        {
            Task task = Task.Run(raise);
            ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
            task.GetAwaiter().GetResult();
        }
    }
}
