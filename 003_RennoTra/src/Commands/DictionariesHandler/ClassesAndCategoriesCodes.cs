/*
 * Loads fixed lookup lists into worksheet tables. The two instrument-class commands build their
 * options through the shared resource-dictionary helper, each with one Russian caption and the
 * NameRus field. The two category commands reuse the classification-codes command instead. They
 * skip its settings form and overwrite the kind, type and groups-only flags on the settings before
 * the base command loads the data.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.DictionariesHandler
{
    class ClassesOfInstrumentsNpf : BaseResourceDictionary, IListUpdateCommand
    {
        public ClassesOfInstrumentsNpf(IResourceFieldsProvider provider) : base(provider)
        {
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            // The type argument selects the model whose NameRus column is loaded;
            // ClassesOfInstrumentsSk below differs only in that model and its caption.
            return Task.FromResult(GetCommonOptions<RennoTra.Models.ClassesOfInstrumentsNpf>(
                new[] { "Класс инструмента НПФ" }, new[] { "NameRus" }));
        }
    }

    class ClassesOfInstrumentsSk : BaseResourceDictionary, IListUpdateCommand
    {
        public ClassesOfInstrumentsSk(IResourceFieldsProvider provider) : base(provider)
        {
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            return Task.FromResult(GetCommonOptions<RennoTra.Models.ClassesOfInstrumentsSk>(
                new[] { "Класс инструмента СК" }, new[] { "NameRus" }));
        }
    }

    [Description("Категории организаций")]
    class CompCategoriesCodes : ClassificationCodes
    {
        public CompCategoriesCodes(IInfoComProvider infoComProvider,
                                   IDictionaryComProvider dictionaryComProvider)
            : base(infoComProvider, dictionaryComProvider)
        {
        }

        public override bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            // Returns true without opening the settings form, so the values forced in
            // GetUpdateOptionsAsync are the only settings this command sets.
            return true;
        }

        public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ClassificationCodesSettings settings)
        {
            // This overwrites whatever the caller passed. Organizations is not the Classification
            // kind, so the base command takes its category branch, and the type value decides
            // which of the instrument and issuer lookups run. GroupsOnly reduces the output to one
            // row per GroupId with the four group columns.
            settings.ClassificationKind = ClassificationKind.Organizations;
            settings.ClassificationType = ClassificationType.V2;
            settings.GroupsOnly = true;
            return base.GetUpdateOptionsAsync(settings);
        }
    }

    [Description("Категории инструментов")]
    class InstrCategoriesCodes : ClassificationCodes
    {
        public InstrCategoriesCodes(IInfoComProvider infoComProvider,
                                    IDictionaryComProvider dictionaryComProvider) 
            : base(infoComProvider, dictionaryComProvider)
        {
        }

        public override bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            return true;
        }

        public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ClassificationCodesSettings settings)
        {
            settings.ClassificationKind = ClassificationKind.Organizations;
            // Matches the organization categories except for the V1 type value, which the base
            // command checks to choose the instrument and issuer lookups.
            settings.ClassificationType = ClassificationType.V1;
            settings.GroupsOnly = true;
            return base.GetUpdateOptionsAsync(settings);
        }
    }
}
