/*
 * Lists instrument classification codes by reusing ClassificationCodes with the kind and type
 * fixed instead of taken from a form.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.DictionariesHandler
{
    [Description("Классификаторы инструментов")]
    class InstrClassificatorCodes : ClassificationCodes
    {
        public InstrClassificatorCodes(IInfoComProvider infoComProvider, IDictionaryComProvider dictionaryComProvider) :
            base(infoComProvider, dictionaryComProvider)
        {
        }

        /// <summary>
        /// Returns true without opening any form.
        /// </summary>
        public override bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            return true;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ClassificationCodesSettings settings)
        {
            // Overwrites the kind and type in the passed settings object before the base call, so
            // saved values cannot switch the list away from instrument classifications.
            settings.ClassificationKind = ClassificationKind.Classification;
            settings.ClassificationType = ClassificationType.Fintool;
            return await base.GetUpdateOptionsAsync(settings);
        }
    }
}
