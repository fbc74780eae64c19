/*
 * Collects a diagnostic snapshot of the machine: the OS string with its bitness, the .NET
 * Framework and Core versions, the host Office version, and an app line with add-in and template
 * versions, proxy use, hashed host name and MSI presence. Everything is read at call time from the
 * registry, the current process, a spawned dotnet process and the proxy settings. Nothing is
 * cached, so every GetEnvironmentInfo call repeats the registry reads and the process launch.
 */
using RennoTra.Models.Connection;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.System;

namespace RennoTra.Helpers
{
	public static class EnvironmentInfoGatherer
	{
		public static EnvironmentInfo GetEnvironmentInfo(Version version, Version templatesVersion)
		{
			var info = new EnvironmentInfo()
			{
				Os = Environment.OSVersion.VersionString + " " + GetOperatingSystemBitness()
			};

			var serviceInfo = new StatisticsExcelAddinInfo
			{
				Framework = GetAllDotNetVersions(),
				Office = GetInstalledOfficeVersion(),
				AppInfo = GetAppInfo(version, templatesVersion)
			};

			info.Info = serviceInfo;
			return info;
		}

		public static string GetInstalledOfficeVersion()
		{
			// The fallback search scans the Uninstall entries and returns the DisplayVersion of
			// the first entry whose DisplayName starts with one of the three Microsoft prefixes.
			// It tries the 64-bit registry view first and moves to the 32-bit view only when the
			// first yields null.
			string GetInstalledOfficeVersion(string root)
			{
				string GetOfficeDisplayVersion(RegistryView view)
				{
					using var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
					using var installedVersions = localKey.OpenSubKey(root, false);
					foreach (var name in installedVersions.GetSubKeyNames())
					{
						using var key = installedVersions.OpenSubKey(name, false);
						if (key.GetValue("DisplayName") is string value)
						{
							if (value.StartsWith("Microsoft Office") ||
								value.StartsWith("Microsoft 365") ||
								value.StartsWith("Microsoft Excel"))
							{
								return key.GetValue("DisplayVersion") as string;
							}
						}
					}

					return null;
				}

				return GetOfficeDisplayVersion(RegistryView.Registry64) ??
					GetOfficeDisplayVersion(RegistryView.Registry32);
			}

			// The host process's own product version (Excel's, when loaded as an add-in) takes
			// priority; the registry is searched only when that is null.
			var excelVersion = GetCurrentProcessVersion() ?? GetInstalledOfficeVersion("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
			if (excelVersion == string.Empty)
			{
				return string.Empty;
			}

			// The result says 64bit only when both the OS and the process are 64-bit, so 32-bit
			// Excel on 64-bit Windows reports "32bit".
			var bitness = GetBitnessString(Environment.Is64BitOperatingSystem && Environment.Is64BitProcess);
			return $"{excelVersion} {bitness}";
		}

		static string GetCurrentProcessVersion()
		{
			var fileVersionInfo = Process.GetCurrentProcess().MainModule.FileVersionInfo;
			return fileVersionInfo.ProductVersion;
		}

		/// <summary>
		/// Reports true as soon as any value name under the upgrade-code key maps to an existing
		/// per-user key under Installer\Products. It reports false when the key is missing or no
		/// listed product key exists.
		/// </summary>
		public static bool IsMsiInstalled()
		{
			// https://learn.microsoft.com/en-us/windows/win32/msi/productupgradecode-table
			string keyPath = @"SOFTWARE\Microsoft\Installer\UpgradeCodes\64FB9EF9281A5E2468177FFCDB980F50";
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, false))
			{
				if (key == null)
				{
					return false;
				}

				string[] productCodeValues = key.GetValueNames();
				if (productCodeValues == null)
				{
					return false;
				}

				foreach (string productCodeValue in productCodeValues)
				{
					// Есть ProductUpgradeCode, Проверим наличие установленной программы
					//  SOFTWARE\Microsoft\Installer\Products\{codes}
					string productCode = $@"SOFTWARE\Microsoft\Installer\Products\{productCodeValue}";
					using (RegistryKey productCodeKey = Registry.CurrentUser.OpenSubKey(productCode, false))
					{
						if (productCodeKey == null)
						{
							continue;
						}
					}

					return true;
				}
			}
			return false;
		}


		static string GetOperatingSystemBitness()
		{
			return GetBitnessString(Environment.Is64BitOperatingSystem);
		}

		static string GetAddInBitness()
		{
			return GetBitnessString(Environment.Is64BitProcess);
		}

		static string GetBitnessString(bool is64bit) =>
			is64bit
			? "64bit"
			: "32bit";


		/// <summary>
		/// The template and add-in versions go through GetVersionString, and the MSI and proxy
		/// flags are printed as True/False.
		/// </summary>
		static string GetAppInfo(Version version, Version templatesVersion) => $"Excel AddIn: {version.GetVersionString()} {GetAddInBitness()}, UseProxy: {GetUseProxy()}, HOSTID: {GetMachineHash()}, MSI: {IsMsiInstalled()}; Templates: {templatesVersion.GetVersionString()}";

		/// <summary>
		/// Example: "dotnet --version" prints 6.0.100 and the registry's highest is "4.8 Full",
		/// giving ".NET Core 6.0.100, 4.8 Full"; without the dotnet tool only the Framework part is
		/// returned.
		/// </summary>
		static string GetAllDotNetVersions()
		{
			var framework = GetLatestFrameworkVersion();

			var core = GetLatestDotNetCoreVersion();
			if (!string.IsNullOrEmpty(core))
			{
				return $"{core}, {framework}";
			}

			return framework;
		}

		static string GetLatestFrameworkVersion()
		{
			const string subkey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";

			var versions = new List<string>();

			using (var registryKeys = Registry.LocalMachine.OpenSubKey(subkey))
			{
				if (registryKeys == null)
				{
					return "";
				}

				// Only the "v…" children of NDP are version keys; the other children are skipped.
				var eligibleKeyNames = registryKeys
					.GetSubKeyNames()
					.Where(x => x.StartsWith("v"));

				foreach (var versionKeyName in eligibleKeyNames)
				{
					var versionKey = registryKeys.OpenSubKey(versionKeyName);

					if (versionKey != null)
					{
						// A "Version" value directly on the key (e.g. v3.5) is used as is;
						// otherwise the version is read from each child, such as Client or Full.
						var version = (string)versionKey.GetValue("Version", "");
						if (!string.IsNullOrEmpty(version))
						{
							AddVersionString(versions, version, versionKey);
						}
						else //For .NET 4.0/4.5 and other Framework versions below 3.5 (includes 3.5, 3.0, 2.0, 1.1, 1.0)
						{
							foreach (var subVersionName in versionKey.GetSubKeyNames())
							{
								var subVersionKey = versionKey.OpenSubKey(subVersionName);
								if (subVersionKey != null)
								{
									// A DWORD "Release" value marks 4.5 or later and is mapped
									// through the threshold table; children without it fall back
									// to their own "Version" value.
									if (subVersionKey.GetValue("Release") is int release)
									{
										versions.Add($"{GetFramework45PlusVersionString(release)} {subVersionName}");
									} else
									{
										version = $"{subVersionKey.GetValue("Version", "")} {subVersionName}";
										AddVersionString(versions, version, subVersionKey);
									}
								}
							}
						}
					}
				}
			}

			// The sort is by string, not numeric version, and the last entry wins; when no version
			// was found the result is null.
			return versions.OrderBy(x => x.ToString()).LastOrDefault();
		}

		/// <summary>
		/// The service pack suffix is added only when the key's "Install" value reads "1".
		/// </summary>
		static void AddVersionString(List<string> versions, string version, RegistryKey subKey)
		{
			var installed = subKey.GetValue("Install", "").ToString();
			var sp = "";
			if (installed == "1")
			{
				sp = GetServicePackString(subKey);
			}

			versions.Add(version + sp);
		}

		static string GetServicePackString(RegistryKey subKey)
		{
			var sp = subKey.GetValue("SP", "").ToString();
			return sp == "" ? "" : $" SP{sp}";
		}

		/// <summary>
		/// The checks run from the highest threshold down, so the first match is the newest release
		/// at or below the key. For example, 461808 gives "4.7.2", and 378388 falls through to the
		/// message.
		/// </summary>
		static string GetFramework45PlusVersionString(int releaseKey)
		{
			/*
			 .NET Framework 4.8 – 528040 or later
			.NET Framework 4.7.2 – 461808 or later
			.NET Framework 4.7.1 – 461308 or later
			.NET Framework 4.7 – 460798 or later
			.NET Framework 4.6.2 – 394802 or later
			.NET Framework 4.6.1 – 394254 or later
			.NET Framework 4.6 – 393295 or later
			.NET Framework 4.5.2 – 379893 or later
			.NET Framework 4.5.1 – 378675 or later
			.NET Framework 4.5 – 378389 or later
			* For .NET Framework 4.0 and 4.0 Client Profile, the release key value is always 30319, regardless of which version and installation type is installed. If this value changes, a newer version of .NET Framework is installed on the computer. Use the value of the Version name to determine the .NET Framework version.
			https://learn.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
			*/
			if (releaseKey >= 528040)
			{
				return "4.8";
			}

			if (releaseKey >= 461808)
			{
				return "4.7.2";
			}

			if (releaseKey >= 461308)
			{
				return "4.7.1";
			}

			if (releaseKey >= 460798)
			{
				return "4.7";
			}

			if (releaseKey >= 394802)
			{
				return "4.6.2";
			}

			if (releaseKey >= 394254)
			{
				return "4.6.1";
			}

			if (releaseKey >= 393295)
			{
				return "4.6";
			}

			if (releaseKey >= 379893)
			{
				return "4.5.2";
			}

			if (releaseKey >= 378675)
			{
				return "4.5.1";
			}

			if (releaseKey >= 378389)
			{
				return "4.5";
			}

			return "No 4.5 or later version detected";
		}

		/// <summary>
		/// Launches "dotnet --version" and takes only the first line of its output.
		/// </summary>
		static string GetLatestDotNetCoreVersion()
		{
			Process GetProcess()
			=> new Process()
			{
				StartInfo = new ProcessStartInfo
				{
					FileName = "dotnet",
					Arguments = "--version",
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = true
				}
			};


			using (var process = GetProcess())
			{
				try
				{
					// Start throws Win32Exception when no dotnet executable can be found, which is
					// treated as "no .NET Core".
					process.Start();
				}
				catch (Win32Exception)
				{
					return null;
				}

				// ReadLine blocks until the child writes a line or closes its output; the process
				// is disposed without waiting for it to exit.
				if (!process.StandardOutput.EndOfStream)
				{
					return ".NET Core " + process.StandardOutput.ReadLine();
				}
			}

			return null;
		}

		static bool GetUseProxy()
		{
			var proxyInfo = EfirContainer.ConnectionSettings?.HttpProxySettings;
			// A proxy counts as used only when it is set and its GateType is not None.
			return proxyInfo != null && proxyInfo.GateType != TcpGateType.None;
		}

		/// <summary>
		/// Produces a stable, non-reversible host identifier: the SHA-1 of the machine name's
		/// UTF-16 bytes, written as 40 lowercase hex characters.
		/// </summary>
		static string GetMachineHash()
		{
			using (var sha1 = SHA1.Create())
			{
				var utf8Name = Environment.MachineName.ToString();
				var nameBytes = sha1.ComputeHash(Encoding.Unicode.GetBytes(utf8Name));
				var sb = new StringBuilder();
				foreach (var nameByte in nameBytes)
				{
					sb.Append(nameByte.ToString("x2"));
				}

				return sb.ToString();
			}
		}
	}
}
