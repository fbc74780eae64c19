/*
 * Shows a non-modal field-selection form and fills the list with the organization roles tree.
 * Whether the Dfa column and the DFA roles appear depends on one subscription check. That check is
 * made lazily on first use and then reused by both SetForm and GetUpdateOptionsAsync. After the
 * data is written, rows without a RoleId are bolded and left-aligned, and the first column is
 * right-aligned.
 */
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Common;

namespace RennoTra.Commands.DictionariesHandler
{
    class OrgRolesQualifier : 
        BaseNonmodalCommand<IGenericFieldsFormNonModal, OrgRolesQualifierSettings, OrgRolesFieldsCmd>
    {
        private readonly IInfoComProvider _infoProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly Lazy<bool> _hasDfaSubscription;

        public OrgRolesQualifier(IInfoComProvider infoProvider, ISubscriptionProvider subscriptionProvider, IDfaApi dfaApi, IUniversalFieldsProvider fieldsProvider)
        {
            _infoProvider = infoProvider;
            _fieldsProvider = fieldsProvider;
            // Blocks on the async privilege check inside Task.Run, so its continuations do not
            // need the caller's context; Lazy caches the answer for the life of this instance.
            _hasDfaSubscription = new Lazy<bool>(() =>
                Task.Run(() => subscriptionProvider.HasPrivilegeAsync(Privilege.Dfa)).GetAwaiter().GetResult());
        }

        protected override void SetForm(IGenericFieldsFormNonModal form, OrgRolesQualifierSettings settings,
            Worksheet worksheet)
        {
            if (_hasDfaSubscription.Value)
            {
                form.SetColumns<OrgRolesField>();
            }
            else
            {
                form.SetColumns<OrgRolesField>(col => !col.Code.EqualsInvariant("Dfa"));
            }
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(OrgRolesQualifierSettings settings)
        {
            var data = await _infoProvider.GetOrgRolesTreeAsync(withGroupNames: true, getDfaRoles: _hasDfaSubscription.Value);
            
            if (data == null)
            {
                return null;
            }
            
            // Applies the same Dfa filter as SetForm, so the columns offered in the form match the
            // columns that can be output.
            var fields = _fieldsProvider.GetCastedFields<OrgRolesField>()
                .Where(f => _hasDfaSubscription.Value || !f.Code.EqualsInvariant("Dfa"));

            // Options are built from SelectedFields as received; the default fill-in below changes
            // only the stored settings.
            var options = fields.GetSelectedTuple(settings.SelectedFields, settings.HeaderType).GetCommonOptions(data, settings);

            // When nothing was selected, stores the codes of the IsDefault fields back into the
            // settings.
            settings.SelectedFields = settings.SelectedFields ??
                                       fields.Where(f => f.IsDefault).Select(f => f.Code).ToArray();

            options.Formatting = dataRange =>
            {
                dataRange.Columns[1].ApplyStyle(new RangeStyle
                {
                    HorizontalAlignment = XlHAlign.xlHAlignRight
                });

                // Maps item index to dataRange.Rows[index + 1] because Excel ranges are 1-based;
                // for example, the third item (index 2) styles row 3.
                data.Select((row, index) => new { row, index })
                    .Where(row => row.row.RoleId == null)
                    .ForEach(row => dataRange.Rows[row.index + 1].ApplyStyle(new RangeStyle
                    {
                        Bold = true,
                        HorizontalAlignment = XlHAlign.xlHAlignLeft
                    }));
            };
            return options;
        }
    }
}
