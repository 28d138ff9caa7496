/*
 * Finds installed web browsers in the registry and the user's default one. Installed builds a map
 * from browser name to http ProgId once and caches it; GetDefault matches the http UserChoice
 * ProgId against that map.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using Utilities.Registry;

namespace Utilities
{
	public static class Browsers
	{
		private static Dictionary<string, string> browsers;
		/// <summary>
		/// Filled on first read and never refreshed, so browsers installed later are not seen.
		/// </summary>
		public static Dictionary<string, string> Installed
		{
			get
			{
				if (browsers == null)
				{
					browsers = GetInstalled();
				}

				return browsers;
			}
		}

		private static Dictionary<string, string> GetInstalled()
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();

			try
			{
				string keyName = Helpers.Combine(new string[] { "SOFTWARE", "Clients", "StartMenuInternet" });

				// CurrentUser is scanned first and a name already present is skipped, so a
				// per-user entry wins over a machine-wide one with the same name.
				foreach (RegistryHive root in new RegistryHive[] { RegistryHive.CurrentUser, RegistryHive.LocalMachine })
				{
					using (RegistryKey key = Helpers.Open(root, keyName, false))
					{
						if (key == null)
							continue;

						foreach (string app in key.GetSubKeyNames())
						{
							using (RegistryKey appKey = key.OpenSubKey(app, false))
							{
								string name = appKey.GetValue("", string.Empty) as string;
								if (!dict.ContainsKey(name))
								{
									// Apps without a Capabilities/URLAssociations subkey are left
									// out of the map.
									using (RegistryKey shellKey = appKey.OpenSubKey(Helpers.Combine(new string[] { "Capabilities", "URLAssociations" })))
									{
										if (shellKey != null)
										{
											string val = shellKey.GetValue("http", string.Empty) as string;
											dict.Add(name, val);
										}
									}
								}
							}
						}
					}
				}
			}
			catch { }

			return dict;
		}

		public static string GetDefault()
		{
			try
			{
				using (RegistryKey key = CU.OpenRead(Helpers.Combine(new string[] { "SOFTWARE", "Microsoft", "Windows", "shell", "Associations", "URLAssociations", "http", "UserChoice" })))
				{
					if (key != null)
					{
						string progid = key.GetValue("ProgId") as string;
						if (!string.IsNullOrEmpty(progid))
						{
							foreach (var browser in Installed)
							{
								if (browser.Value == progid)
								{
									return browser.Key;
								}
							}
						}
					}
				}
			}
			catch
			{
			}

			// Reached when the ProgId is missing, matches no installed browser, or reading fails.
			return null;
		}
	}
}
