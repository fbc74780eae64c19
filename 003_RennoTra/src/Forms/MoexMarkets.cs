/*
 * Two linked drop-down lists for choosing an engine from AllEngines and then one of that engine's
 * markets. SetMarkets fills both lists and preselects the given codes. Later, picking an engine
 * rebuilds the market list from that engine and raises EngineChanged. MarketChanged fires only
 * when both lists have a selection. The lists hold EngineListItem wrappers, and SelectedEngine and
 * SelectedMarket find the real objects again by matching the wrapper's Code against Name, so
 * AllEngines must be assigned before SetMarkets is called.
 */
using System;
using Efir.DataHub.Models.Models.Moex;
using System.Linq;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    public partial class MoexMarkets: UserControl
    {
        public delegate void SelectionChanged();
        public event SelectionChanged MarketChanged;
        public event SelectionChanged EngineChanged;

        internal class MoexFilter
        {
            public string Engine { get; set; }
            public string[] Markets { get; set; }
        }

        /// <summary>
        /// Raised while SetMarkets selects the engine, so the engine handler neither wipes the
        /// market list just built nor raises EngineChanged.
        /// </summary>
        private bool _dontClearMarkets = false;
        public MoexMarkets()
        {
            InitializeComponent();

            cmbEngines.SelectedIndexChanged += delegate
            {
                if (_dontClearMarkets)
                    return;
                var selEngine = SelectedEngine;
                // EngineChanged is still raised when the selection becomes empty; selEngine is
                // then null and the market list stays empty.
                cmbMarkets.SelectedIndex = -1;
                cmbMarkets.Items.Clear();
                if (selEngine!=null)
                    foreach (var m in selEngine.Markets)
                        cmbMarkets.Items.Add(new EngineListItem(m.Name, m.Title));
                
                EngineChanged?.Invoke();

            };
            cmbMarkets.SelectedIndexChanged += delegate
             {
                 // Clearing the market list moves its index to -1 and fires this handler, and this
                 // guard keeps MarketChanged from firing then.
                 if (cmbEngines.SelectedIndex >= 0 && cmbMarkets.SelectedIndex >= 0)
                     MarketChanged?.Invoke();
             };            

        }

        public Engine[] AllEngines { get; set; } = null;
        public Engine SelectedEngine { 
            get
            {
                // Gives null when no item is selected or no engine Name matches the selected Code.
                if (cmbEngines.SelectedItem != null && AllEngines.HasAny())
                    return AllEngines.FirstOrDefault(e => e.Name.EqualsInvariant((cmbEngines.SelectedItem as EngineListItem).Code));
                return null;
            }
        }
        public Market SelectedMarket
        {
            get
            {
                // Only markets of the currently selected engine are searched, so a market code
                // shared by several engines resolves within that engine.
                if (SelectedEngine!=null && cmbMarkets.SelectedItem != null && AllEngines.HasAny())
                    return SelectedEngine.Markets.FirstOrDefault(m => m.Name.EqualsInvariant((cmbMarkets.SelectedItem as EngineListItem).Code));
                return null;
            }
        }

        public void SetMarket(string code)
        {
            SetCombo(cmbMarkets, code);           
        }

        public void SetEngine(string code)
        {
            SetCombo(cmbEngines, code);
        }

        public void SelectEnginesCombo()
        {
            cmbEngines.Select();
        }
        public void SelectMarketsCombo()
        {
            cmbMarkets.Select();
        }

        private class EngineListItem
        {
            public string Code { get; set; }
            public string Name { get; set; }

            public EngineListItem(string code, string name)
            {
                Code = code;
                Name = name;
            }
            public override string ToString()
            {
                // For example, Code "stock" with Name "Stock market" shows as "(stock)  Stock
                // market".
                return $"({Code})  {Name}";
            }
        }
        /// <summary>
        /// Returns false and leaves both lists empty when AllEngines is null. Markets are listed
        /// only for the engine whose Name matches currentEngine; with no match nothing is selected
        /// and the market list stays empty.
        /// </summary>
        public bool SetMarkets(string currentEngine, string currentMarket)
        {
            cmbEngines.Items.Clear();
            cmbMarkets.Items.Clear();
            if (AllEngines == null)
                return false;

            EngineListItem selEngine=null, selMarket=null;
            
            foreach (var engine in AllEngines)
            { 
                var elitem = new EngineListItem(engine.Name, engine.Title);
                cmbEngines.Items.Add(elitem);
                if (engine.Name.EqualsInvariant(currentEngine))
                {
                    selEngine = elitem;
                    foreach (var market in engine.Markets)
                    {
                        var mlitem = new EngineListItem(market.Name, market.Title);
                        cmbMarkets.Items.Add(mlitem);
                        if (market.Name.EqualsInvariant(currentMarket))
                            selMarket = mlitem;
                    }
                }
            }
            _dontClearMarkets = true;
            cmbEngines.SelectedItem = selEngine;
            _dontClearMarkets = false;
            // This assignment runs after the flag is reset, so it can raise MarketChanged when
            // both an engine and a market were found.
            cmbMarkets.SelectedItem = selMarket;
            return true;
        }

        private void SetCombo(ComboBox combo, string code)
        {
            // With an empty list the selection is left as it is. Otherwise a code that is not
            // found sets SelectedItem to null. On the engine list that clears the selection and,
            // through the engine handler, the market list as well.
            if (combo.Items.Count == 0) return;
            combo.SelectedItem = combo.Items.Cast<EngineListItem>().FirstOrDefault(i => i.Code.EqualsInvariant(code));

        }
    }
}
