// Stand-in for NetOffice.ExcelApi.Tools (NetOffice's helpers for Excel add-ins). The add-in imports
// the namespace and calls nothing from it, so it holds no helper.
namespace NetOffice.ExcelApi.Tools
{
    public static class Utils
    {
    }
}
