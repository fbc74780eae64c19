// Stand-in for ExcelDna.Integration.Rtd, which the add-in imports: Excel's callback to a real-time
// data server.
namespace ExcelDna.Integration.Rtd
{
    public interface IRTDUpdateEvent
    {
        void UpdateNotify();
    }
}
