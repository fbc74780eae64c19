using DataHubAdapter.Extensions;

namespace RennoTra.Providers
{
    /// <summary>
    /// Запрос индикативных рисков НКЦ по фьючерсам: те же поля, что и у запроса по валютам,
    /// отдельный тип запроса для отдельного метода DataHub
    /// </summary>
    public class NccIndicativeRiskFuturesRequest : NccIndicativeRiskCurrencyRequest
    {
    }
}
