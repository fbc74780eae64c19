/*
 * Extends group membership records with the group's short name, update date and head flag, and
 * makes group_id nullable. A private flag records whether a value was set, so reads return null
 * until a non-null value is written.
 */
using System;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Models
{
    public class UniversalCompanyGroupsMembersFields : CompanyGroupsMembersFields
    {
        bool _groupIdSet;

        public new int? group_id
        {
            get => _groupIdSet ? base.group_id : default(int?);
            set
            {
                if (value is null)
                {
                    _groupIdSet = false;
                    // Writing null clears the flag and resets the base value to its default.
                    base.group_id = default;
                }
                else
                {
                    _groupIdSet = true;
                    base.group_id = value.Value;
                }
            }
        }

        public string group_short_name { get; set; }
        public DateTime? group_update_date { get; set; }
        public bool? member_ishead { get; set; }
    }
}
