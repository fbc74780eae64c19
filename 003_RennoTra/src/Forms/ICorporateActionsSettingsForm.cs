/*
 * Non-modal corporate actions settings form with a callback for the kinds dictionary.
 */
using System;

namespace RennoTra.Forms
{
    public interface ICorporateActionsSettingsForm : INonModalForm<Models.CorporateActionsSettings>
    {
        Action CAKindsDictionary { get; set; }
    }
}
