/*
 * Builds the country classification directory for a worksheet table: countries sorted by Russian
 * short name, with the selected country fields plus one flag column for each country
 * classificator. GetUpdateOptionsAsync fetches the countries from the provider, the classificator
 * codes for country classification and the classification rows from today onward. It then
 * generates a runtime row type with one nullable-bool property per classificator. Each country is
 * copied into that type by reflection and flagged where a classification row links it to a
 * classificator, and the rows go to the shared common-options builder.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Requests.V2.Info;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.SearchHandler
{
    /// <summary>
    /// Классификация стран
    /// </summary>
    internal class CountriesDictionary :
        BaseNonmodalCommand<IGenericFieldsFormNonModal, GenericColumnSettings, CountriesDictionaryFieldsCmd>
    {
        private readonly ICountryComProvider _provider;
        private readonly IInfoApi _infoApi;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public CountriesDictionary(ICountryComProvider provider, IInfoApi infoApi, IUniversalFieldsProvider fieldsProvider)
        {
            _provider = provider;
            _infoApi = infoApi;
            _fieldsProvider = fieldsProvider;
        }

        protected override void SetForm(
            IGenericFieldsFormNonModal form,
            GenericColumnSettings settings,
            Worksheet worksheet)
        {
            form.SetColumns<CountriesFieldsEx>();
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(GenericColumnSettings settings)
        {
            var countries = (await _provider.GetCountriesAsync()).OrderBy(v => v.shortname_rus);
            var classificatorResponse = await _infoApi.ClassificationCodesAsync(
                Efir.DataHub.Models.Requests.V2.Info.ClassificationCodesUsage.CountryClassification
            ).ValueOrThrow();
            // A single request for page 1 of up to 10000 rows, dated from today, supplies the
            // country-to-classificator links that the flags are built from.
            var query = new CountryClassificationRequest
            {
                dateFrom = DateTime.Today.ToUnspecified(),
                pageNum = 1,
                pageSize = 10000
            };
            var classification = await _infoApi.CountryClassificationAsync(query).ValueOrThrow();

            // Only the first group's classificators become columns. If there are no groups, the
            // null-conditional chain yields null, and the empty fallback leaves the row type
            // without flag columns.
            var classProps = classificatorResponse
                .Groups.FirstOrDefault()?.Classificators
                .Select(v => (v.ShortNameRus, v.Id))
                ?? Enumerable.Empty<(string ShortNameRus, long Id)>();
            // Each classificator adds a bool? property named by its Russian short name, and these
            // names are the keys later looked up in propsTrgt.
            var classType = global::Common.TypeFactory.CreateType<CountriesFieldsEx>(
                classProps.Select(v => (v.Item1, typeof(bool?))));

            var selectedTuple = CommandsExt.GetSelectedTuple(_fieldsProvider.GetFields<CountriesFieldsEx>(), settings.SelectedFields, settings.HeaderType);
            
            var modelFields = selectedTuple.ModelFields.ToHashSetInvariant();
            // Only the selected properties of the service's CountriesFields model are copied. They
            // are set on instances of the generated type, so that type must be assignable to
            // CountriesFields or SetValue throws.
            var propsSrc = typeof(Efir.DataHub.Models.Models.Dictionary.CountriesFields).GetProperties()
                .Where(v => modelFields.Contains(v.Name));
            var propsTrgt = classType.GetPropertiesDict();
            // The projection is lazy, so instances are created when GetCommonOptions enumerates
            // the data, and again on every further enumeration.
            var data = countries.Select(v =>
            {
                var item = Activator.CreateInstance(classType);
                propsSrc.ForEach(prop => prop.SetValue(item, prop.GetValue(v)));
                classProps.ForEach(cp =>
                {
                    // Example: for a country with country_id 7 and a classificator with Id 3, a
                    // classification row with country_id 7 and id_code 3 sets that flag to true.
                    // Without such a row the flag stays null.
                    if (classification.Any(c => c.country_id == v.country_id && c.id_code == cp.Id))
                    {
                        propsTrgt[cp.Item1].SetValue(item, true);
                    }
                });

                return item;
            });

            return CommandsExt.GetCommonOptions(selectedTuple, data, settings);
        }
    }
}
