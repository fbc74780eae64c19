// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
namespace Efir.DataHub.Models.Models
{
    public class CounterBase
    {
    }

    public interface IFields
    {
    }

    public interface IPagingBase
    {
        int counter { get; set; }
        int rn { get; set; }
    }

    public class PagingBase : IPagingBase
    {
        public int counter { get; set; }
        public int rn { get; set; }
    }
}
