using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Команда отображения полей рынков и секций торговля.
    /// </summary>
    internal class ExchangeTreeFieldsCmd : BaseFieldsCommand<ExchangeTreeField>
    {
        /// <summary>
        /// Lists the fields of ExchangeTreeField.
        /// </summary>
        public ExchangeTreeFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
