/*
 * Requests the ReferenceData classification tree down to a depth chosen in a modal form. It drops
 * items whose Russian full name is none, capitalizes the rest in place, and shows them.
 * GetCustomColumns trims both field names and captions the same way, so only the levels up to that
 * depth plus the trailing columns appear.
 */
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using NetOffice.ExcelApi;
using System.Linq;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using DataHubAdapter;

namespace RennoTra.Commands.DictionariesHandler
{
    class SecQualifier : BaseCommandWithSettings<SecQualifierSettings>, ICommandWithForm
    {
        private readonly IInfoApi _infoApi;
        private readonly IAddInLogger _logger;

        public SecQualifier(IInfoApi infoApi, IAddInLogger logger)
        {
            _infoApi = infoApi;
            _logger = logger;
        }

        public bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            return ShowModalForm<ISecQualifierForm>(binding);
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(SecQualifierSettings settings)
        {
            var request = new ClassificationRequest
            {
                dictionaryName = "ReferenceData",
                treeDepth = settings.Depth
            };

            var response = await _infoApi.ClassificationAsync(request);
            // Returns null options when the response check reports failure; the logger and this
            // method's name are handed to that check.
            if (response.Unsuccessful(_logger, nameof(GetUpdateOptionsAsync)))
            {
                return null;
            }

            var classifications = response.Value.Where(item => !item.fullname_rus.IsNone()).ToList();

            // Edits the items in place, so the list shows the capitalized names.
            classifications.ForEach(item => item.fullname_rus = item.fullname_rus.Capitalized());

            var fields = typeof(ClassificationFields).GetExactPropertyNames();

            var captions = GetCustomColumns(new[]
            {
                "Fintool Type",
                "Security Type",
                "Security Kind",
                "Full Name Rus",
                "Count"
            }, settings);

            return new ListObjectUpdateOptions<ClassificationFields>(classifications)
            {
                Fields = GetCustomColumns(fields, settings),
                Captions = captions,
                AutoFitColumns = true
            };
        }

        /// <summary>
        /// Takes the first Depth names, then every name from index 3 on. With the five captions and
        /// Depth 2, the result is Fintool Type, Security Type, Full Name Rus, Count. A Depth above
        /// 3 would list index 3 twice.
        /// </summary>
        private static IEnumerable<string> GetCustomColumns(string[] source, SecQualifierSettings settings)
        {
            var columns = source.Take(settings.Depth).ToList();
            columns.AddRange(source.Skip(3));
            return columns;
        }
    }
}
