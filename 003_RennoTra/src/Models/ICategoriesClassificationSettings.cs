/*
 * Extends command settings with category identifiers and classifier identifiers, each labeled
 * through a System.ComponentModel description.
 */
using System.ComponentModel;

namespace RennoTra.Models;

public interface ICategoriesClassificationSettings : ICommandSettings
{
    /// <summary>
    /// Categories come wrapped in ValueAddress, while Classificators stay a plain string array.
    /// </summary>
    [Description("Идентификаторы категорий")]
    ValueAddress<string[]> Categories { get; set; }

    [Description("Идентификаторы классификаторов")]
    string[] Classificators { get; set; }
}
