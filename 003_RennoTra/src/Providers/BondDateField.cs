using System;
using System.Collections.Generic;
using System.Linq;
using Efir.DataHub.Models.Models.Bond;
using RennoTra.Models;

namespace RennoTra.Providers
{
    /// <summary>
    /// Поле таблицы параметров дат облигаций (BondDateParams) из справочника полей DataHub
    /// </summary>
    public class BondDateField : BaseColumns
    {
        public BondDateField()
        {
        }

        /// <param name="row">Описание поля из DataHub</param>
        /// <param name="order">Порядковый номер поля в справочнике</param>
        public BondDateField(DateOptionsFieldsFields row, int order)
        {
            Group = row.group;
            Code = row.codename;
            NameRus = row.shortname_rus;
            FullNameRus = row.fullname_rus;
            NameEng = row.shortname_eng;
            FullNameEng = row.fullname_eng;
            Order = order;
        }

        /// <summary>
        /// Группа полей
        /// </summary>
        public string Group { get; set; }
    }

    public static class BondDateFieldExt
    {
        /// <summary>
        /// Группы полей (в верхнем регистре)
        /// </summary>
        public static HashSet<string> GetAllGroups(this IDictionary<string, BondDateField> fields) =>
            new HashSet<string>(fields.Values.Where(f => f.Group != null).Select(f => f.Group.ToUpper()));

        /// <summary>
        /// Коды полей группы (без учёта регистра) в порядке справочника
        /// </summary>
        public static IEnumerable<string> GetFieldsInGroup(this IDictionary<string, BondDateField> fields, string group) =>
            fields.Values.Where(f => string.Equals(f.Group, group, StringComparison.OrdinalIgnoreCase)).Select(f => f.Code);
    }
}
