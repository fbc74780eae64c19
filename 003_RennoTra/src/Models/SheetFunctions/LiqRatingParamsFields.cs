/*
 * Liquidity-rating row extended with four computed parameters: maximum impairment, liquidity
 * adjustment, liquidity horizon and the auxiliary V0. HLQ is typed object, while the other three
 * are nullable doubles.
 */
using Efir.DataHub.Models.Models;
using System.ComponentModel;

namespace RennoTra.Models.SheetFunctions
{
    public class LiqRatingParamsFields : Efir.DataHub.Models.Models.Risk.LiquidityRatingFields
    {
        [Description("Максимальное обесценение облигации")]
        public double? Dlt { get; set; }

        [Description("Коэффициент корректировки на ликвидность на заданную дату")]
        public double? LiqAdjustment { get; set; }

        [Description("Горизонт ликвидности")]
        public object HLQ { get; set; }

        [Description("Вспомогательный параметр: Dlt/2*(S/n)*10^(Mean_omega+2)/FV")]
        public double? V0 { get; set; }
    }
}
