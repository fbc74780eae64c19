using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды TinyControl (один в один, не считая имени интерфеса)
    /// </summary>
    public interface IModelFieldsView : ICommandSettings
    {
        /// <summary>
        /// Вид заголовков
        /// </summary>
        [Description("Вид заголовков")]
        ModelFieldsView? ModelFieldsView { get; set; }
    }
}
