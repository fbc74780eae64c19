/*
 * Downloads and installs template updates, supplying the template-specific parts of BaseUpdater. A
 * download first fetches the version's JSON description and then the matching zip. The zip is
 * written to a temporary file, the templates folder's subfolders are cleared, and the zip is
 * extracted there. The description is saved as the local catalog only after extraction succeeds.
 * GetInstalledVersion reads that catalog back, so the installed version changes only after a
 * successful extraction.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.UI;
using RennoTra.Ribbon;
using ExcelDna.Integration;

namespace RennoTra.Commands.UpdatesCenter
{
	internal class TemplatesUpdater : BaseUpdater<TemplatesCatalogItem>
	{
		private readonly IEfirAddin _addin;

		private readonly Func<ISystemApi> _api;
		private readonly DirectoryInfo _templatesFolder;
		private readonly IAddInLogger _logger;

		public TemplatesUpdater(IEfirAddin addin, ILocalStorage localStorage,
			Func<ISystemApi> systemApi, IAddInLogger logger)
			:base(addin, localStorage, systemApi)
		{
			_addin = addin;
			_api = systemApi;
			_logger = logger;

			_templatesFolder = new DirectoryInfo(addin.AppFolders.TemplatesFolder);
		}

		#region Overrides

		protected override UpdatesSettings.UpdateSettings UpdateSettings => UpdatesSettings.TemplatesSettings;
		protected override string CatalogFileName => _customCatalogFileName ?? "TemplatesCatalog.json";
		protected override UpdatesCenterState UpdatesCenterState => UpdatesCenterState.UCS_DownloadingTemplates;

		protected override StorageSettings LatestVersionSetting => StorageSettings.LatestTemplatesVersion;

		public override Version GetInstalledVersion()
		{
			// If there is no catalog file, the installed version is a new Version(), which is 0.0.
			var catalogFile = _addin.AppFolders.TemplatesCatalogFile;
			if (!File.Exists(catalogFile))
				return new Version();

			var text = File.ReadAllText(catalogFile);
			return RibbonMenu.GetVersion(text);
		}

		protected override async Task<UpdateResult> DownloadUpdateAsync(Version version)
		{
			try
			{
				var json = await DownloadDescriptionAsync(version);
				// An empty description ends the update before the zip is requested.
				if (json.IsNone())
				{
					return UpdateResult.NothingToUpdate;
				}

				// Both files follow one naming pattern. For a version string 2.1, this is
				// addin_templates_2.1.zip next to addin_templates_2.1.json, both relative to
				// BaseUri.
				var zipUri = new Uri(BaseUri, $"addin_templates_{version.GetVersionString()}.zip");
				var response = await _api().DownloadAsync(zipUri);

				var stream = response.Value;
				try
				{
					var tempFile = Path.GetTempFileName();

					using (var streamToWriteTo = File.Open(tempFile, FileMode.Create))
					{
						await stream.CopyToAsync(streamToWriteTo);
					}

					// Subfolders are removed only after the zip is fully on disk, so a failed
					// download leaves the installed templates in place. Loose files in the folder
					// root are not removed.
					ClearTemplatesFolder();

					var result = ExtractToTemplatesFolder(tempFile);
					File.Delete(tempFile);

					if (result != UpdateResult.Error)
					{
						File.WriteAllText(_addin.AppFolders.TemplatesCatalogFile, json);
					}

					return result;
				}
				catch (Exception ex)
				{
					_logger.ErrorException($"Ошибка обновления шаблонов:", ex);
					return UpdateResult.Error;
				}
			}
			catch
			{
				return UpdateResult.Error;
			}
		}

		#endregion

		#region Implementation

		private Task<string> DownloadDescriptionAsync(Version version)
		{
			var url = $"addin_templates_{version.GetVersionString()}.json";
			var uri = new Uri(BaseUri, url);

			return _api().DownloadJsonAsync(uri).ValueOrThrow();
		}

		private void ClearTemplatesFolder()
		{
			DirectoryInfo[] files = _templatesFolder.GetDirectories();
			foreach (var templateFolder in files)
			{
				try
				{
					templateFolder.DeleteRecursive();
				}
				catch
				{
					// A folder that cannot be deleted is logged and skipped, so the remaining
					// folders are still cleared.
					_logger.Warn($"Не удалось удалить папку {templateFolder.Name}");
				}
			}
		}

		private UpdateResult ExtractToTemplatesFolder(string zipFile)
		{
			using (var zipStream = File.OpenRead(zipFile))
			{
				return zipStream.ExtractTo(_templatesFolder) ? UpdateResult.Success : UpdateResult.Error;
			}
		}

		#endregion
	}
}
