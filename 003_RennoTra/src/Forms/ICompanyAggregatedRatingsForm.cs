using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек агрегированных рейтингов компаний.
    /// </summary>
    public interface ICompanyAggregatedRatingsForm : INonModalForm<CompanyAggregatedRatingsSettings>, IAggRatings
    {
    }
}
