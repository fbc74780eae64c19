/*
 * Lets the user pick a Moscow Exchange trading system (engine) and market for the trading-history
 * fields dictionary. SetAndGetSettings loads the engines from IMoexProvider and preselects the
 * engine and market stored in the settings. After OK it writes the chosen names back into the same
 * settings object and returns it; cancel returns null and leaves the object unchanged.
 */
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI.Controls;
using MessageBox = RennoTra.UI.MessageBox;

namespace RennoTra.Forms
{
    /// <summary>
    /// Выбор торговой системы и рынка Московской биржи для справочника полей истории торгов.
    /// Отмена возвращает null.
    /// </summary>
    public class MoexFieldsSettingsForm : BaseModalForm, IMoexFieldsSettingsForm
    {
        private readonly IMoexProvider _moexProvider;
        private readonly MoexMarkets _moexMarkets = new MoexMarkets { Dock = DockStyle.Top };

        public MoexFieldsSettingsForm(IMoexProvider moexProvider)
        {
            _moexProvider = moexProvider;
            var okCancel = new OkCancelHelp { Dock = DockStyle.Bottom, LinkVisible = false };
            // OK is accepted only with a market chosen. Otherwise a warning is shown and false is
            // returned.
            okCancel.OnOk += () =>
            {
                if (_moexMarkets.SelectedMarket != null)
                    return true;
                MessageBox.ShowWarning("Не выбран рынок", Text);
                return false;
            };
            Controls.Add(_moexMarkets);
            Controls.Add(okCancel);
            ClientSize = new Size(480, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Поля истории торгов Московской биржи";
        }

        public MoexFieldsSettings SetAndGetSettings(MoexFieldsSettings settings)
        {
            using (new FormDisposer(this))
            {
                // The async provider call runs on a pool thread and is waited for, so the engines
                // are in place before the form is shown. A null result leaves AllEngines null.
                _moexMarkets.AllEngines = Task.Run(async () => await _moexProvider.EnginesAsync()).Result?.ToArray();
                _moexMarkets.SetMarkets(settings.Engine, settings.Market);
                if (!IsShowDialogOk())
                    return null;

                // A missing engine is stored as null. The market has already been checked by the
                // OK handler.
                settings.Engine = _moexMarkets.SelectedEngine?.Name;
                settings.Market = _moexMarkets.SelectedMarket?.Name;
                return settings;
            }
        }
    }
}
