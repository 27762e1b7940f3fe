/*
 * Swaps the static MainActivity.Scanner between a camera scanner and a Zebra scanner at run time.
 * Both methods close the current reader, create the new scanner type by name through reflection,
 * then run the same Init, Use(null), OpenReaderAsync and EnableReaderAsync(false) sequence
 * MainActivity uses at startup and resume. Failures in either method are only logged, never
 * rethrown.
 */
using System;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Melralin.Atom.Droid.Native.ScannerManagement))]

namespace Melralin.Atom.Droid.Native
{
	public class ScannerManagement : IScannerManagementService
	{
		public ScannerManagement()
		{

		}

		public void SetCamera()
		{
			try
			{
				Debug.WriteString($"[winlss] ScannerManagement.cs SetCamera called");
				// The swap runs on a pool thread, and Wait blocks the caller until all the steps
				// finish.
				var t = Task.Run(async () =>
				{

					await MiveRex.WinLssInventory.Droid.MainActivity.Scanner.CloseReaderAsync();
					// If the name cannot be resolved, GetType returns null and CreateInstance
					// throws, which the catch logs.
					Type type = Type.GetType("MiveRex.WinLssInventory.Droid.Scanners.CameraScanner");
					MiveRex.WinLssInventory.Droid.MainActivity.Scanner = (MiveRex.WinLssInventory.Droid.Scanners.CameraScanner)Activator.CreateInstance(type);
					await MiveRex.WinLssInventory.Droid.MainActivity.Scanner.Init(MiveRex.WinLssInventory.Droid.MainActivity.thisInstance);
					MiveRex.WinLssInventory.Droid.MainActivity.Scanner.Use(null);
					await MiveRex.WinLssInventory.Droid.MainActivity.Scanner.OpenReaderAsync();
					await MiveRex.WinLssInventory.Droid.MainActivity.Scanner.EnableReaderAsync(false);
					Debug.WriteString($"[winlss] ScannerManagement.cs SetCamera success");
				});
				t.Wait();
			}
			catch (Exception e)
			{
				// An exception inside the task arrives wrapped in an AggregateException, so only
				// its outer message is logged here.
				Debug.WriteString($"[winlss] ScannerManagement.cs SetCamera {e.Message}");
			}
		}

		/// <summary>
		/// As an async void method, the caller gets control back at the first await and cannot wait
		/// for the swap or see its errors.
		/// </summary>
		public async void SetScanner()
		{
			try
			{
				await MiveRex.WinLssInventory.Droid.MainActivity.Scanner.CloseReaderAsync();
				Debug.WriteString($"[winlss] ScannerManagement.cs SetScanner called");
				Type t = Type.GetType("MiveRex.WinLssInventory.Droid.Scanners.ZebraScanner");
				MiveRex.WinLssInventory.Droid.MainActivity.Scanner = (MiveRex.WinLssInventory.Droid.Scanners.ZebraScanner)Activator.CreateInstance(t);
				await MiveRex.WinLssInventory.Droid.MainActivity.Scanner.Init(MiveRex.WinLssInventory.Droid.MainActivity.thisInstance);
				MiveRex.WinLssInventory.Droid.MainActivity.Scanner.Use(null);
				await MiveRex.WinLssInventory.Droid.MainActivity.Scanner.OpenReaderAsync();
				await MiveRex.WinLssInventory.Droid.MainActivity.Scanner.EnableReaderAsync(false);
				Debug.WriteString($"[winlss] ScannerManagement.cs SetScanner success");
			}
			catch (Exception e)
			{
				Debug.WriteString($"[winlss] ScannerManagement.cs SetScanner {e.Message}");
			}
		}
	}
}
