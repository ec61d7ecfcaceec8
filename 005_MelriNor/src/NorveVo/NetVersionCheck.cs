/*
 * Tells whether a given .NET Framework release is installed at a minimum service level by reading
 * values under HKEY_LOCAL_MACHINE\Software\Microsoft\NET Framework Setup\NDP. The public
 * CheckVersion first runs a per-release installed check, which is true only when its flag value is
 * the integer 1. It then calls CheckSP, which compares the release's service value with the
 * requested number. A missing key or value is read as 0 in both steps.
 */
using System;
using Microsoft.Win32;

namespace NorveVo
{
    public static class NetVersionCheck
    {
        	/// <summary>
        	/// Declaration order matters: CheckVersion and CheckSP split on &lt;= Net30 before
        	/// switching, so a member added before Net30 would be routed to the first switch.
        	/// </summary>
        	public enum NetVersion
		{
			Net11,
			Net20,
			Net30,
			Net35,
			Net40Full,
			Net40Client
		}

		private const string g_szNetfx11RegKeyName = "Software\\Microsoft\\NET Framework Setup\\NDP\\v1.1.4322";

		private const string g_szNetfx20RegKeyName = "Software\\Microsoft\\NET Framework Setup\\NDP\\v2.0.50727";

		private const string g_szNetfx30RegKeyName = "Software\\Microsoft\\NET Framework Setup\\NDP\\v3.0\\Setup";

		private const string g_szNetfx30SpRegKeyName = "Software\\Microsoft\\NET Framework Setup\\NDP\\v3.0";

		private const string g_szNetfx30RegValueName = "InstallSuccess";

		private const string g_szNetfx35RegKeyName = "Software\\Microsoft\\NET Framework Setup\\NDP\\v3.5";

		private const string g_szNetfx40ClientRegKeyName = "Software\\Microsoft\\NET Framework Setup\\NDP\\v4\\Client";

		private const string g_szNetfx40FullRegKeyName = "Software\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full";

		private const string g_szNetfx40SPxRegValueName = "Servicing";

		private const string g_szNetfxStandardRegValueName = "Install";

		private const string g_szNetfxStandardSPxRegValueName = "SP";

		private const string g_szNetfxStandardVersionRegValueName = "Version";

		/// <summary>
		/// Example: Net20 with sp 1 returns true when Install is 1 and SP is 2, and false when
		/// Install is 1 but SP is absent, since the missing value counts as 0.
		/// </summary>
		public static bool CheckVersion(NetVersion version, int sp)
		{
			bool flag = CheckVersion(version);
			bool result;
			if (!flag)
			{
				result = false;
			}
			else
			{
				flag = CheckSP(version, sp);
				result = flag;
			}
			return result;
		}

		/// <summary>
		/// An integer cast to NetVersion that names no member matches neither switch and gives
		/// false.
		/// </summary>
		private static bool CheckVersion(NetVersion version)
		{
			NetVersion netVersion = version;
			bool result;
			if (netVersion <= NetVersion.Net30)
			{
				switch (netVersion)
				{
				case NetVersion.Net11:
					result = NetVersionCheck.Check11();
					return result;
				case NetVersion.Net20:
					result = NetVersionCheck.Check20();
					return result;
				case NetVersion.Net30:
					result = NetVersionCheck.Check30();
					return result;
				}
			}
			else
			{
				switch (netVersion)
				{
				case NetVersion.Net35:
					result = NetVersionCheck.Check35();
					return result;
				case NetVersion.Net40Full:
					result = NetVersionCheck.Check40Full();
					return result;
				case NetVersion.Net40Client:
					result = NetVersionCheck.Check40Client();
					return result;
				}
			}
			result = false;
			return result;
		}

		/// <summary>
		/// Registry.GetValue returns null both for a missing key and, with null as default, for a
		/// missing value, so either leaves num at 0 and the result false.
		/// </summary>
		private static bool Check11()
		{
			object value = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\NET Framework Setup\\NDP\\v1.1.4322", "Install", null);
			int num = 0;
			if (value != null)
			{
				num = (int)value;
			}
			return num == 1;
		}

		private static bool Check20()
		{
			object value = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\NET Framework Setup\\NDP\\v2.0.50727", "Install", null);
			int num = 0;
			if (value != null)
			{
				num = (int)value;
			}
			return num == 1;
		}

		private static bool Check30()
		{
			// For 3.0 the flag is InstallSuccess in the Setup subkey, while Get30SP reads SP from
			// the v3.0 key above it.
			object value = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\NET Framework Setup\\NDP\\v3.0\\Setup", "InstallSuccess", null);
			int num = 0;
			if (value != null)
			{
				num = (int)value;
			}
			return num == 1;
		}

		private static bool Check35()
		{
			object value = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\NET Framework Setup\\NDP\\v3.5", "Install", null);
			int num = 0;
			if (value != null)
			{
				num = (int)value;
			}
			return num == 1;
		}

		private static bool Check40Full()
		{
			object value = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full", "Install", null);
			int num = 0;
			if (value != null)
			{
				num = (int)value;
			}
			return num == 1;
		}

		private static bool Check40Client()
		{
			object value = Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\NET Framework Setup\\NDP\\v4\\Client", "Install", null);
			int num = 0;
			if (value != null)
			{
				num = (int)value;
			}
			return num == 1;
		}

		/// <summary>
		/// Installation isn't checked here: with the value absent num stays 0, so sp 0 returns true
		/// even for a release that isn't installed, and an unknown version also leaves 0.
		/// </summary>
		public static bool CheckSP(NetVersion version, int sp)
		{
			int num = 0;
			NetVersion netVersion = version;
			if (netVersion <= NetVersion.Net30)
			{
				switch (netVersion)
				{
				case NetVersion.Net11:
					num = NetVersionCheck.Get11SP();
					break;
				case NetVersion.Net20:
					num = NetVersionCheck.Get20SP();
					break;
				case NetVersion.Net30:
					num = NetVersionCheck.Get30SP();
					break;
				}
			}
			else
			{
				switch (netVersion)
				{
				case NetVersion.Net35:
					num = NetVersionCheck.Get35SP();
					break;
				case NetVersion.Net40Full:
					num = NetVersionCheck.Get40FullSP();
					break;
				case NetVersion.Net40Client:
					num = NetVersionCheck.Get40ClientSP();
					break;
				}
			}
			return num >= sp;
		}

		private static int Get11SP()
		{
			return NetVersionCheck.GetSP("Software\\Microsoft\\NET Framework Setup\\NDP\\v1.1.4322", "SP");
		}

		private static int Get20SP()
		{
			return NetVersionCheck.GetSP("Software\\Microsoft\\NET Framework Setup\\NDP\\v2.0.50727", "SP");
		}

		private static int Get30SP()
		{
			return NetVersionCheck.GetSP("Software\\Microsoft\\NET Framework Setup\\NDP\\v3.0", "SP");
		}

		private static int Get35SP()
		{
			return NetVersionCheck.GetSP("Software\\Microsoft\\NET Framework Setup\\NDP\\v3.5", "SP");
		}

		/// <summary>
		/// The v4 keys keep their service level in Servicing rather than SP.
		/// </summary>
		private static int Get40ClientSP()
		{
			return NetVersionCheck.GetSP("Software\\Microsoft\\NET Framework Setup\\NDP\\v4\\Client", "Servicing");
		}

		private static int Get40FullSP()
		{
			return NetVersionCheck.GetSP("Software\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full", "Servicing");
		}

		/// <summary>
		/// The key is relative to HKEY_LOCAL_MACHINE, and a present value is unboxed as int, which
		/// holds for a registry DWORD.
		/// </summary>
		private static int GetSP(string key, string value)
		{
			object obj = Registry.GetValue("HKEY_LOCAL_MACHINE\\" + key, value, null);
			int result;
			if (obj != null)
			{
				result = (int)obj;
			}
			else
			{
				result = 0;
			}
			return result;
		}
      
    }
}
