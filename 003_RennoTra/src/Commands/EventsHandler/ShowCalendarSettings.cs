/*
 * Builds the Excel event calendar for bonds or shares: it prepares settings, wires up the nonmodal
 * settings form and turns provider data into list-object update options. ShowCalendarForm fills in
 * the instrument type and command types, then hands the settings to the form.
 * GetUpdateOptionsAsync fetches timetable rows, sorts them, picks the columns with their captions,
 * and can replace operation codes with Russian names. Once the rows are inserted,
 * OnAfterDataInserted puts each operation's full Russian description as a cell comment. Both steps
 * read TypeOperations from the same fields provider, keyed by code or by Russian name to match
 * what the cells hold.
 */
using Common;
using Efir.DataHub.Models.Models.Bond;
using RennoTra.Commands.DictionariesHandler;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FintoolType = RennoTra.Models.FintoolType;

namespace RennoTra.Commands.EventsHandler
{
    internal abstract class ShowCalendarSettings<TFieldsCommand, TSettings> : BaseNonmodalCommand<ICalendarsSettingsForm, TSettings, TFieldsCommand>
        where TFieldsCommand : IEfirCommand
        where TSettings : CalendarsSettings, new()
    {

        private readonly ITimeTableComProvider _provider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        protected ShowCalendarSettings(ITimeTableComProvider provider, IUniversalFieldsProvider fieldsProvider)
        {
            _provider = provider;
            _fieldsProvider = fieldsProvider;
        }

        /// <summary>
        /// Any TSettings other than BondCalendarSettings gets a ShareCalendarSettings; if TSettings
        /// cannot hold that type, the as cast yields null.
        /// </summary>
        protected override TSettings GetDefaultSettings(Worksheet worksheet)
        {
            if (typeof(TSettings) == typeof(BondCalendarSettings))
            {
                return new BondCalendarSettings() as TSettings;
            }
            return new ShareCalendarSettings() as TSettings;
        }

        public void SaveBinding(Worksheet worksheet, CalendarsSettings settings, ListObjectBinding binding)
        {
            FinishSettings(settings, worksheet, binding);
        }

        public void ShowCalendarForm(FintoolType fintoolType, Worksheet ws, ICalendarsSettingsForm form, Action<CalendarsSettings, object> successDelegate, CalendarsSettings settings = null)
        {
            // A null argument becomes a plain CalendarsSettings, not a bond or share subtype, and
            // CommandTypes pairs this command's runtime type with the fields dictionary for the
            // instrument.
            settings = settings ?? new CalendarsSettings();
            settings.FinToolType = fintoolType;
            settings.CommandTypes = fintoolType == FintoolType.Bond
                ? (GetType(), typeof(BondCalendarFieldsDictionary))
                : (GetType(), typeof(ShareCalendarFieldsDictionary));
            form.OnSuccess = successDelegate;
            form.InitForm(settings, ws);
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(TSettings settings)
        {
            // Only bond settings supply a calculation date; for share settings the cast fails and
            // null is passed.
            var result = await _provider.GetTimeTableAsync(
                settings.Codes,
                settings.EventTypesValueAddress.Value,
                settings.ShowDefaultsValueAddress.Value,
                settings.DateFromValueAddress.Value,
                settings.DateToValueAddress.Value,
                settings.FinToolType,
                settings.DateFieldValueAddress.Value,
                (settings as BondCalendarSettings)?.CalcDateValueAddress.Value,
                settings.UnknownCouponActionValueAddress.Value,
                false);

            // When the provider returns no result, the caller gets null instead of update options.
            if (result == null)
            {
                return null;
            }

            // Within one ID and date, events sort by EventOrder, so a coupon comes before a
            // maturity on the same day.
            result = result.OrderBy(v => v.ID).ThenBy(v => v.EventDate).ThenBy(EventOrder);
            var timeTableFields = _fieldsProvider.GetCastedFields<TimeTableFieldsColumns>();
            // Adds the chosen event types to the EventType column header, for example "Тип события
            // CPN, MTY" for two selected types.
            if (settings.EventTypesValueAddress.Value?.HasAny() == true)
            {
                var eventTypesString = string.Join(", ", settings.EventTypesValueAddress.Value);
                timeTableFields
                    .Where(c => c.Code == "EventType")
                    .ForEach(c =>
                    {
                        c.NameRus = "Тип события " + eventTypesString;
                        c.FullNameRus = "Тип события " + eventTypesString;
                    });
            }
            // With nothing selected, every column that is valid for the instrument type is used,
            // with repeated DbColumn values removed.
            var fields = settings.SelectedFields.HasAny()
                ? settings.SelectedFields
                : timeTableFields
                    .Where(v => v.IsCorrectField(settings.FinToolType))
                    .Select(v => v.DbColumn)
                    .Distinct();
            var tuple = timeTableFields.GetSelectedTuple(fields, settings.HeaderType);
            return new ListObjectUpdateOptions<TimeTableFields>(UpdateTypeOpCol(result, settings.ShowTypeOperation))
            {
                Fields = fields,
                Captions = settings.WithTooltips == false
                    ? null
                    : tuple.Captions,
                Tooltips = tuple.Tooltips,
                Formats = tuple.Formats,
                TooltipsUsage = settings.GetTooltipsUsage(),
                FirstCellAddress = settings.FirstCellAddress,
                HeaderType = settings.HeaderType,
                FinalAction = ls => OnAfterDataInserted(settings, ls, timeTableFields)
            };
        }

        private void OnAfterDataInserted(TSettings settings, ListObject listObject, IEnumerable<TimeTableFieldsColumns> timeTableFields)
        {
            var typeOpCol = timeTableFields.FirstOrDefault(c => c.Code.EqualsInvariant("TypeOperation"));
            if (typeOpCol == null)
            {
                return;
            }
            string colName = null;
            // The header type decides the column's name in the table; any other header type leaves
            // colName null and the method returns.
            switch (settings.HeaderType)
            {
                case HeaderTypes.Rus:
                    colName = typeOpCol.NameRus;
                    break;
                case HeaderTypes.Code:
                    colName = typeOpCol.Code;
                    break;
                case HeaderTypes.Eng:
                    colName = typeOpCol.NameEng;
                    break;
                default:
                    break;
            }
            if (colName.IsNone() || !settings.ShowOpTypeDescription)
            {
                return;
            }
            var range = listObject?.ColumnByName(colName)
                ?.Range;
            if (range == null)
            {
                return;
            }
            var fields = _fieldsProvider.GetFields<TypeOperations>();
            // In Rus mode the keys are Russian names, because UpdateTypeOpCol has already replaced
            // the codes in those cells. Two TypeOperations sharing a key would make ToDictionary
            // throw.
            var dict = fields.ToDictionary(key => settings.ShowTypeOperation == CalendarsSettings.DisplayMode.Rus
                ? key.NameRus
                : key.Code);
            foreach (Range cell in range.Cells)
            {
                // A cell whose text matches no operation gets no comment.
                var baseColumn = dict.GetValueOrDefault(cell.Value?.ToString());
                if (baseColumn != null)
                {
                    cell.SetComment(baseColumn.FullNameRus);
                }
            }
        }

        private IEnumerable<TimeTableFields> UpdateTypeOpCol(IEnumerable<TimeTableFields> data, CalendarsSettings.DisplayMode displayMode)
        {
            if (displayMode != CalendarsSettings.DisplayMode.Rus)
            {
                return data;
            }
            // Maps each code to its Russian name. A code with no entry keeps its original value.
            var opTypes = _fieldsProvider.GetFields<TypeOperations>().ToDictionary(key => key.Code, v => v.NameRus);
            return data.ForEach(v => v.TypeOperation = opTypes.GetValueOrDefault(v.TypeOperation, v.TypeOperation));
        }

        /// <summary>
        /// Ranks event types without regard to case: CPN 0, MTY 1, CALL 2, CONV 3. A null item, a
        /// null type or any other type ranks 4.
        /// </summary>
        private static int EventOrder(TimeTableFields item)
        {
            switch (item?.EventType?.ToUpper())
            {
                case "CPN":
                    return 0;
                case "MTY":
                    return 1;
                case "CALL":
                    return 2;
                case "CONV":
                    return 3;
                default:
                    return 4;
            }
        }
    }
}
