using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Non-modal settings form for archive history; the two actions let the caller supply how
    /// exchange and board lists are loaded.
    /// </summary>
    public interface IArchiveHistorySettingsForm : INonModalForm<ArchiveHistorySettings>
    {
        /// <summary>
        /// Действие загрузки справочника бирж/контрагентов/торговых режимов
        /// </summary>
        System.Action ExchangeTree { get; set; }

        /// <summary>
        /// Действие загрузки режимов торгов Московской биржи
        /// </summary>
        System.Action MoexBoards { get; set; }
    }
}
