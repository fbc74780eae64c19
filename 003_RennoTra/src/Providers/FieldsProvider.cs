/*
 * Loads the list of visible, active data fields from the info API once, on first use, and serves
 * it as snapshot and trade field lists with their groups. InitFieldsData builds a single
 * FieldsData under a Lazy, and the four public getters read that shared cache. The getters that
 * return fields filter it by group and sort it. Each field gets a lambda over ShowRusNames, so
 * changing that property later still reaches fields that are already cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.Info;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class FieldsProvider : IFieldsProvider
    {
        /// <summary>
        /// Id used both to mark the deal-number field from the API and to build a substitute when
        /// the API lacks it.
        /// </summary>
        private const int DEAL_ID = 49;

        private readonly IInfoApi _infoApi;
        private readonly Lazy<FieldsData> _fieldsData;
        public bool ShowRusNames { get; set; }

        public FieldsProvider(IInfoApi infoApi)
        {
            _infoApi = infoApi;
            // Loading happens on first access to any getter. A thrown exception is not cached,
            // so a later call tries the load again.
            _fieldsData = new Lazy<FieldsData>(InitFieldsData, System.Threading.LazyThreadSafetyMode.PublicationOnly);
        }

        private FieldsData InitFieldsData()
        {
            var fieldsData = new FieldsData();
            var groupsDictionary = new Dictionary<int, FieldGroup>
            {
                {0, GetGroupAllFields()}
            };
            // Fields whose ids are in this set are copied into the trade list as well as the full
            // list.
            var tradeFieldIds = new HashSet<int>() { 12, 13, 17, 25, DEAL_ID, 93 };
            // The async call runs on the thread pool and is blocked on with Result, so the
            // caller's synchronization context is not captured. API failures surface as an
            // AggregateException.
            var fieldsFields = Task.Run(async () =>
            {
                var response = await _infoApi.FieldsAsync(new FieldsRequest
                {
                    filter = $"VISIBLE=1 and ACTIVITY=1",
                    parameters = "ID;NAME;FULL_NAME_RUS;FULL_NAME_ENG;COMMENT_RUS;COMMENT_ENG;ID_FIELDS_GROUP;FIELDS_GROUP_NAME"
                });
                return response.Value;
            }).Result;
            // With no response, the lists stay empty and the group lists and extra fields below
            // are skipped.
            if (fieldsFields is null)
                return fieldsData;

            foreach (var @field in fieldsFields)
            {
                // Fields with no group fall into group 0, the all-fields group seeded above.
                var groupId = @field.id_fields_group ?? 0;
                // Only the first name seen for a group id is kept, and groups without a name are
                // not registered. For example, two fields in group 7 named "A" and "B" give group
                // 7 the name "A".
                if (!groupsDictionary.ContainsKey(groupId) && !string.IsNullOrEmpty(@field.fields_group_name))
                    groupsDictionary.Add(
                        groupId,
                        new FieldGroup
                        {
                            Id = groupId,
                            Name = @field.fields_group_name
                        });

                // The lambda reads ShowRusNames at call time, not its value when the field is
                // built.
                var historyField = new MultiHistoryField(() => ShowRusNames)
                {
                    Id = (int)@field.id,
                    Code = @field.name,
                    NameRus = @field.full_name_rus,
                    NameEng = @field.full_name_eng,
                    FullNameRus = @field.full_name_rus,
                    FullNameEng = @field.full_name_eng,
                    CommentRus = @field.comment_rus,
                    CommentEng = @field.comment_eng,
                    GroupId = groupId,
                    GroupCode = @field.fields_group_name
                };

                fieldsData.Fields.Add(historyField);
                if (tradeFieldIds.Contains(historyField.Id))
                    fieldsData.TradeFields.Add(historyField);
            }

            // Sorting by Id keeps group 0 ahead of any positive group ids.
            fieldsData.FieldGroups = groupsDictionary.Values.OrderBy(g => g.Id).ToList();
            fieldsData.TradeGroups = new List<FieldGroup> { GetGroupAllFields() };
            // This adds a deal-number field so the trade list has one even when the API returned
            // none.
            if (fieldsData.TradeFields.All(field => field.Id != DEAL_ID))
                fieldsData.TradeFields.Add(DealIdField());
            // The currency field gets no Id or GroupId here, so it only shows in lookups that fall
            // back to the full list.
            fieldsData.Fields.Add(CurrencyField());
            return fieldsData;
        }

        public IList<FieldGroup> GetSnapshotGroups()
        {
            return _fieldsData.Value.FieldGroups;
        }

        public IList<FieldGroup> GetTradeGroups()
        {
            return _fieldsData.Value.TradeGroups;
        }

        public IList<MultiHistoryField> GetSnapshotFieldsInGroup(int groupId)
        {
            return SortedFields(_fieldsData.Value.Fields, groupId);
        }

        public IList<MultiHistoryField> GetTradeFieldsInGroup(int groupId)
        {
            return SortedFields(_fieldsData.Value.TradeFields, groupId);
        }

        private static FieldGroup GetGroupAllFields()
        {
            return new FieldGroup { Id = 0, Name = "Все поля" };
        }

        private MultiHistoryField DealIdField()
        {
            return new MultiHistoryField(() => ShowRusNames)
            {
                Id = DEAL_ID,
                Code = "DEAL_ID",
                FullNameRus = "Номер сделки",
                FullNameEng = "Deal ID"
            };
        }
        private MultiHistoryField CurrencyField()
        {
            return new MultiHistoryField(() => ShowRusNames)
            {
                Code = "CURRENCY",
                NameRus = "Валюта торгов",
                NameEng = "Trading curency",
                FullNameRus = "Валюта торгов",
                FullNameEng = "Trading curency",
                GroupCode = "Официальные итоги"
            };
        }

        /// <summary>
        /// A groupId of zero or below returns every field. The result is a new list each call, so
        /// callers can change it without touching the cache. For example, full names "b", "A" and
        /// "c" sort to "A", "b", "c".
        /// </summary>
        private static List<MultiHistoryField> SortedFields(List<MultiHistoryField> fields, int groupId)
        {
            var groupedFields = groupId > 0 ? fields.Where(field => field.GroupId == groupId) : fields;
            return groupedFields
                .OrderBy(field => field.FullNameRus, StringComparer.InvariantCultureIgnoreCase)
                .ToList();
        }
        
        private class FieldsData
        {
            /// <summary>
            /// These two group lists are set only after a non-null API response.
            /// </summary>
            public List<FieldGroup> FieldGroups;
            public List<FieldGroup> TradeGroups;
            public List<MultiHistoryField> Fields = new List<MultiHistoryField>();
            public List<MultiHistoryField> TradeFields = new List<MultiHistoryField>();
        }
    }
}
