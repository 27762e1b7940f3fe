/*
 * Maps short domain keys to display titles, and looks a title up by key.
 */
using MiveRex.WinLssInventory.Services;
using MiveRex.WinLssInventory.Setup;
using MiveRex.WinLssInventory.Views;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Security
{
	public class AppDomain
	{
		public static Dictionary<string, string> GetDomains()
		{
			var domains = new Dictionary<string, string>
			{
				["renritec"] = "Renritec A/S Parts",
				["unbalance"] = "Unbalance Parts"
			};

			return domains;
		}

		public static string GetTitle(string key)
		{
			string domainName = null;

			try
			{
				// A missing or null key throws, which the empty catch swallows, so GetTitle
				// returns null in that case.
				domainName = GetDomains()[key];
			}
			catch
			{ }

			return domainName;
		}
	}
}
