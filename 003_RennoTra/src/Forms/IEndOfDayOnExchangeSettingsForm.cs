/*
 * Non-modal end-of-day exchange settings form with an exchanges dictionary callback.
 */
using System;

namespace RennoTra.Forms
{
    public interface IEndOfDayOnExchangeSettingsForm : INonModalForm<Models.EndOfDayOnExchangesSettings>
    {
        Action ExchangesDictionary { get; set; }
    }
}
