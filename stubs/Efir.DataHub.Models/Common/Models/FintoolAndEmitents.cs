// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using Efir.DataHub.Common.Enums;

namespace Efir.DataHub.Common.Models.FintoolAndEmitents
{
    public interface IFintool
    {
        int? AccruedIntCalcType { get; }
        int? FinTypeGroupID { get; }
        string MtyDate { get; }
        string CstCallDate { get; }
        string CstPutDate { get; }
    }
}
