using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the zero-coupon yield curve parameters (GCurveOFZResponseEx).
    /// </summary>
    internal class KBDParamsFieldsCmd : BaseFieldsCommand<GCurveOFZResponseEx>
    {
        public KBDParamsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
