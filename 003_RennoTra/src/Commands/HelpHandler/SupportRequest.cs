/*
 * Creates a support request from within Excel and reports the new issue key. ShowForm(worksheet)
 * loads the initial form data and shows the dialog, then saves what the user entered and builds a
 * ClientSupportRequest in the _request field. The initial data is saved contact details from a
 * JSON file, falling back to the subscription user. SendSupportRequest posts that stored request,
 * so it has to follow a ShowForm(data) that returned true. Attachments are a zip of the latest log
 * files and an optional screenshot, and TasksWindow opens the async tasks panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DataHubAdapter;
using DocumentationToolbox;
using DocumentationToolbox.Attributes;
using Efir.DataHub.Models.Models.BridaZo;
using RennoTra.Commands.BaseCommands;
using RennoTra.Forms;
using RennoTra.Helpers;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using Efir.DataHub.Models.Models;
using Newtonsoft.Json;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.HelpHandler
{
    [CommandRole(CommandRole.NonmodalCommand)]
    [Documentation(NameText = "Создать запрос в поддержку",
        AdditionalText = "Создать запрос в поддержку",
        ExampleText = "@@SupportRequest.Table@@",
        RemarkText = "",
        DescriptionText = "Создает запрос в поддержку. Открывается HTML-форма, на которой необходимо ввести данные запроса и имя пользователя.@@SupportRequest.Form@@")]
    internal class SupportRequest : BaseNonmodalSystemCommand, INonbindableCommand, IEfirCommand, ICommandWithForm
    {
        private readonly IAddInLogger _log;
        private readonly IBridaZoApi _bridaZoApi;
        private readonly LogManager _logManager;
        private readonly ISubscriptionProvider _subscriptionProvider;
        private readonly Version _addinVersion;
        private readonly Version _templatesVersion;
        /// <summary>
        /// Set by ShowForm(data) and read by SendSupportRequest. It is null when the dialog returns
        /// no data.
        /// </summary>
        private ClientSupportRequest _request;

        public SupportRequest(IEfirAddin elrolorAddin, IAddInLogger log, IBridaZoApi bridaZoApi, ISubscriptionProvider subscriptionProvider, LogManager logManager)
        {
            _addinVersion = elrolorAddin.Version;
            _templatesVersion = elrolorAddin.TemplatesVersion;
            _log = log;
            _subscriptionProvider = subscriptionProvider;
            _bridaZoApi = bridaZoApi;
            _logManager = logManager;
        }

        public override void ShowForm(Worksheet worksheet)
        {
            // The async loader runs on the thread pool and is waited on synchronously, because
            // this override is not async.
            var initialData = Task.Run(async () => await GetInitialSupportRequestFormDataAsync()).Result;
            // False means no request was built, so nothing is sent and no message is shown.
            if (!ShowForm(initialData))
                return;

            var result = SendSupportRequest();
            if (result != null)
                MessageBox.ShowInfo("Заявка зарегистрирована под номером " + result.key, "Информация");
            else
                MessageBox.ShowError("При создании заявки произошла ошибка", "Ошибка");
        }

        public bool ShowForm(SupportRequestFormData requestData)
        {
            var data = Container.Resolve<ISupportRequestForm>().GetRequestFromDialog(requestData);
            // The data is saved before the request is built, so the contact details are kept even
            // if sending fails later.
            SaveFormData(data);

            _request = GetClientSupportRequest(data);

            return _request != null;
        }

        public async Task<SupportRequestFormData> GetInitialSupportRequestFormDataAsync()
        {
            var data = LoadFormData();
            var subscriptionUser = await _subscriptionProvider.GetUserAsync();
            // Email and name come from the saved file first and fall back to the subscription
            // user; phone comes only from the file. Login always comes from the connection
            // settings, and the request type and both send flags are reset each time the form
            // opens.
            var formData = new SupportRequestFormData
            {
                UserLogin = EfirContainer.ConnectionSettings.UserSettings.Name,
                UserEmail = data?.UserEmail ?? subscriptionUser?.Email,
                UserName = data?.UserName ?? subscriptionUser?.FullName,
                UserPhone = data?.UserPhone,
                RequestType = RequestType.Question,
                IsSendLogs = true,
                IsSendScreenshot = true
            };
            
            return formData;
        }

        private static string SettingsPath => Path.Combine(PathHelper.GetRootDir(), @"SupportRequestData.json");

        private SupportRequestFormData LoadFormData()
        {
            // A missing file gives null, and so does a read or JSON error after it is logged, so
            // the form falls back to subscription data.
            if (!File.Exists(SettingsPath))
                return null;

            try
            {
                return JsonConvert.DeserializeObject<SupportRequestFormData>(File.ReadAllText(SettingsPath, System.Text.Encoding.UTF8));
            }
            catch (Exception ex)
            {
                _log.ErrorException("Error reading settings file", ex);
                return null;
            }
        }

        private void SaveFormData(SupportRequestFormData formData)
        {
            // Nothing is written for a null form result. Write errors are logged and do not stop
            // the request.
            if (formData == null)
                return;

            try
            {
                File.WriteAllText(SettingsPath, JsonConvert.SerializeObject(formData), System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                _log.ErrorException("Error reading settings file", ex);
            }
        }

        public JiraIssue SendSupportRequest()
        {
            try
            {
                _log.Debug("Start sending support request");
                // Posts _request and blocks until it finishes. On an unsuccessful result,
                // Unsuccessful logs it under the SendSupportRequest tag and null is returned,
                // which ShowForm reports as an error. The finally block logs the end on every
                // path.
                var result = Task.Run(async () => await _bridaZoApi.AddSupportRequestAsync(_request))
                    .Result;
                if (result.Unsuccessful(_log, "SendSupportRequest"))
                {
                    return null;
                }
                _log.Info("Logs have been attached to issue " + result.Value.key);
                return result.Value;
            }
            finally
            {
                _log.Debug("End sending support request");
            }
        }

        private ClientSupportRequest GetClientSupportRequest(SupportRequestFormData data)
        {
            if (data == null)
                return null;

            var result = new ClientSupportRequest
            {
                Title = data.RequestType.GetEnumDescription() + ": " + data.Title,
                Body = data.Description,
                UserName = data.UserName,
                UserPhone = data.UserPhone,
                UserMail = data.UserEmail,
                UserLogin = data.UserLogin,
                Attaches = GetAttachments(data).ToList()
            };
            
            // If the environment info is null, the null-conditional leaves AppInfo null instead of
            // throwing.
            result.AppInfo = (Efir.DataHub.Models.Requests.V2.System.StatisticsInfo)EnvironmentInfoGatherer.GetEnvironmentInfo(_addinVersion, _templatesVersion)?.Info;
            
            return result;
        }

        private IEnumerable<ClientSupportAttach> GetAttachments(SupportRequestFormData data)
        {
            // Each flag adds at most one attachment, so there are zero to two, with the logs
            // first.
            if(data.IsSendLogs)
                yield return GetLogsArchive();
            if(data.IsSendScreenshot)
                yield return GetScreenshot(data);
        }

        private static ClientSupportAttach GetScreenshot(SupportRequestFormData data)
        {
            var attache = new ClientSupportAttach
            {
                FileName = "screenshot.png",
                Base64Data = data.ScreenshotBase64
            };
            return attache;
        }

        private ClientSupportAttach GetLogsArchive()
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var zip = new ZipArchive(memoryStream, ZipArchiveMode.Create))
                {
                    // Takes the two files starting with "RennoTra" that sort last by name. If
                    // fewer exist, the archive is simply smaller.
                    _logManager.LogDirectory
                               .EnumerateFiles()
                               .Where(@file => @file.Name.StartsWith("RennoTra"))
                               .OrderByDescending(@file => @file.Name)
                               .Take(2) //ограничиваемся двумя последними файлами
                               .ForEach(@file =>
                               {
                                   // Each log is copied, the copy is zipped under the original
                                   // file name, and the copy is then deleted. Passing true lets
                                   // the copy overwrite a leftover file of the same name.
                                   var fileName = @file.FullName + ".copy";
                                   File.Copy(@file.FullName, fileName, true);
                                   zip.CreateEntryFromFile(fileName, @file.Name);
                                   File.Delete(fileName);
                               });
                }

                // This is read after the ZipArchive is disposed, because the archive's central
                // directory is written on dispose. ToArray still works even though disposing the
                // archive also closes the stream.
                var logsArchiveBase64 = Convert.ToBase64String(memoryStream.ToArray());

                var attache = new ClientSupportAttach
                {
                    FileName = "logs.zip",
                    Base64Data = logsArchiveBase64
                };
                return attache;
            }
        }
    }

    [CommandRole(CommandRole.NonmodalCommand)]
    [Documentation(NameText = "Панель задач",
        AdditionalText = "Отобразить панель задач",
        ExampleText = "@@TasksWindow.Table@@")]
    internal class TasksWindow : BaseNonmodalSystemCommand
    {
        public override void ShowForm(Worksheet worksheet)
        {
            // The panel is shown with the Excel window handle as its owner.
            Container.Resolve<IAsyncTasksForm>()
                     .ShowForm(worksheet.Application.Hwnd);
        }
    }
}
