using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.RatingsCreditRisk
{
    /// <summary>
    /// Dictionary of the ratings the service knows, with the columns chosen on the form; opened
    /// from the aggregated ratings form.
    /// </summary>
    [Description("Справочник рейтингов")]
    internal class RatingQualifier : BaseNonmodalCommand<IGenericFieldsFormNonModal, RatingQualifierSettings, RatingFieldsCmd>
    {
        private readonly IRatingsProvider _ratingsProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public RatingQualifier(IRatingsProvider ratingsProvider, IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
            _ratingsProvider = ratingsProvider;
            _fieldsProvider = fieldsProvider;
        }

        protected override void SetForm(IGenericFieldsFormNonModal form, RatingQualifierSettings settings, Worksheet worksheet)
        {
            form.SetColumns<RatingField>();
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(RatingQualifierSettings settings)
        {
            var ratings = await _ratingsProvider.GetRatingsExAsync();
            var fields = _fieldsProvider.GetFields<RatingField>();

            // With no fields chosen, the default ones are shown and kept in the settings.
            settings.SelectedFields = settings.SelectedFields ?? fields.Where(f => f.IsDefault).Select(f => f.Code).ToArray();
            return fields.GetSelectedTuple(settings.SelectedFields, settings.HeaderType).GetCommonOptions(ratings, settings);
        }
    }
}
