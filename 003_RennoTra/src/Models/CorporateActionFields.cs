/*
 * Extends the corporate action fields with a CorporateActionType string.
 */
using Efir.DataHub.Models.Models.CorporateAction;
using Efir.DataHub.Models.Models.Dictionary;

namespace RennoTra.Models
{
    public class CorporateActionFields : ActionsFields
    {
        public string CorporateActionType { get; set; }
    }
}
