/*
 * Builds table update options for classification and category dictionaries from two data
 * providers, chosen by the settings. GetUpdateOptionsAsync awaits a local data loader, then picks
 * the column list: four group columns when only groups are wanted, otherwise every property name
 * of the category or classification model. The loader either asks the info provider for
 * classification codes of the requested type, or joins type categories to categories for
 * instruments and issuers, concatenates them and can keep one row per group. The local functions
 * read the settings captured from the outer call, so subclasses change the result by editing
 * settings before calling the base.
 */
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Efir.DataHub.Models.Models.Dictionary;

namespace RennoTra.Commands.DictionariesHandler
{
    class ClassificationCodes : BaseCommandWithSettings<ClassificationCodesSettings>, ICommandWithForm
    {
        private readonly IInfoComProvider _infoComProvider;
        private readonly IDictionaryComProvider _dictionaryComProvider;
        public ClassificationCodes(IInfoComProvider infoComProvider, IDictionaryComProvider dictionaryComProvider)
        {
            _infoComProvider = infoComProvider;
            _dictionaryComProvider = dictionaryComProvider;
        }

        /// <summary>
        /// Opens the settings form modally against the binding and returns its result; both
        /// category commands in the dictionaries handler override this to skip the form.
        /// </summary>
        public virtual bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            return ShowModalForm<IClassificationCodesSettingsForm>(binding);
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ClassificationCodesSettings settings)
        {
            var data = await GetDataAsync();
            // Only the Category kind gets CategoryCodes columns. Every other kind without
            // GroupsOnly gets the classification model's property names, so these names must match
            // properties on the rows the loader returns.
            var fields = settings.GroupsOnly
                ? new[] {"GroupId", "GroupName", "GroupFullName", "ForUseIn"}
                : settings.ClassificationKind == ClassificationKind.Category
                    ? typeof(CategoryCodes).GetPropertyNames()
                    : typeof(RennoTra.Models.ClassificationCodes).GetPropertyNames();

            return new ListObjectUpdateOptions(data)
                {Fields = fields, CaptionsUsage = DataUsage.Data | DataUsage.Dictionary};

            async Task<IEnumerable<object>> GetDataAsync()
            {
                // Only the Classification kind reads from the info provider; every other kind
                // falls through to the category lookups.
                if (settings.ClassificationKind == ClassificationKind.Classification)
                {
                    var classifications = await _infoComProvider.ClassificationCodesAsync(settings.ClassificationType);
                    // DistinctBy keeps the first row for each GroupId in source order, so the
                    // group columns come from that first row.
                    return settings.GroupsOnly ? classifications.DistinctBy(v => v.GroupId) : classifications;
                }

                var categories = await GetFintoolsCategoriesAsync();
                var emitents = await GetEmitentsCategoriesAsync();
                // Instrument rows come before issuer rows, so with GroupsOnly a GroupId found in
                // both lists keeps only the instrument row.
                var cat = categories.Concat(emitents);
                return settings.GroupsOnly ? cat.DistinctBy(v => v.GroupId) : cat;
            }
            
            async Task<IEnumerable<CategoryCodes>> GetFintoolsCategoriesAsync()
            {
                // The Category type loads both the instrument and issuer lists and Fintool loads
                // only this one; any other type yields an empty sequence here.
                if (settings.ClassificationType is ClassificationType.Category or ClassificationType.Fintool)
                {
                    var types = await _dictionaryComProvider.GetFintoolTypeCategoryAsync();
                    var categories = await _dictionaryComProvider.GetFintoolCategoryAsync();
                    // This is an inner join on the type id. A category whose id_type_category
                    // matches no type is dropped, and a type with no categories produces no row.
                    return types.Join(categories, t => t.id, c => c.id_type_category,
                        (t, c) => new CategoryCodes
                        {
                            GroupId = t.id,
                            GroupName = t.shortname_rus,
                            GroupFullName = t.fullname_rus,
                            CategoryId = c.id,
                            CategoryName = c.shortname_rus,
                            CategoryFullName = c.fullname_rus,
                            ForUseIn = "Инструменты"
                        });
                }

                return Enumerable.Empty<CategoryCodes>();
            }

            async Task<IEnumerable<CategoryCodes>> GetEmitentsCategoriesAsync()
            {
                // Category or Company enables the issuer lookups; the two lists are awaited one
                // after the other.
                if (settings.ClassificationType is ClassificationType.Category or ClassificationType.Company)
                {
                    var ctypes = await _dictionaryComProvider.GetEmitentTypeCategoryAsync();
                    var categories = await _dictionaryComProvider.GetEmitentCategoryAsync();
                    return ctypes.Join(categories, t => t.id, c => c.id_type_category,
                        (t, c) => new CategoryCodes
                        {
                            GroupId = t.id,
                            GroupName = t.shortname_rus,
                            GroupFullName = t.fullname_rus,
                            CategoryId = c.id,
                            CategoryName = c.shortname_rus,
                            CategoryFullName = c.fullname_rus, 
                            ForUseIn = "Эмитенты"
                        });
                }
                
                return Enumerable.Empty<CategoryCodes>();
            }
        }
    }
}
