/*
 * Wraps a single DataHub method name with a Russian column caption.
 */
using System.ComponentModel;

namespace RennoTra.Models;

public class DhMethodFields
{
    [Description("Метод DataHub")]
    public string DhMethod { get; set; }
}
