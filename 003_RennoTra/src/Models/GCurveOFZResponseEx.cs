/*
 * Marks the G-curve OFZ response as IFields without adding any members.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.BridaZo;

namespace RennoTra.Models
{
    public class GCurveOFZResponseEx : GCurveOFZResponse, IFields
    {
        
    }
}
