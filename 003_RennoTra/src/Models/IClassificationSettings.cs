using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды 'Классификаторы'
    /// </summary>
    [Description("Классификаторы")]
    public interface IClassificationSettings : ICommandSettings
    {
        /// <summary>Идентификаторы классификаторов</summary>
        [Description("Идентификаторы классификаторов")]
        ValueAddress<string[]> ClassificatorsValueAddress { get; set; }
    }
}
