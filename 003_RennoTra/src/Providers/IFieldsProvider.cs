/*
 * Lists field groups, and the fields inside one group chosen by its int id, separately for
 * snapshot and trade data. ShowRusNames is a settable flag on the same object.
 */
using System.Collections.Generic;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IFieldsProvider
    {
		bool ShowRusNames { get; set; }

		IList<FieldGroup> GetSnapshotGroups();
        IList<FieldGroup> GetTradeGroups();

        IList<MultiHistoryField> GetTradeFieldsInGroup(int groupId);
        IList<MultiHistoryField> GetSnapshotFieldsInGroup(int groupId);
    }
}
