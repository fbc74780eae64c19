/*
 * Configures AutoMapper to flatten a scoring result into tables: each item of Transformed or
 * Forecasts becomes one row, and each selected property becomes one column. The property lists are
 * chosen once by reflection in the constructor. For every mapping, ObjArrayToValues reads those
 * properties from each item, and To2DArray packs the jagged result into a rectangular object[,].
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Emitent;
using System.Linq;
using System.Reflection;
using ss = RennoTra.Models;

namespace RennoTra.Mappers
{
    internal class ScoringExtFieldsProfile : Profile
    {
        public ScoringExtFieldsProfile()
        {
            var transProps = typeof(ScoringExtTransformed).GetProperties();
            // Forecast properties are split by name prefix, so balance and coef values land in
            // separate tables. For example, two forecasts with three balance-prefixed properties
            // give a 2×3 forecastsBalance.
            var balanceProps = typeof(ScoringExtForecast).GetProperties().Where(p => p.Name.StartsWith("balance"));
            var coefProps = typeof(ScoringExtForecast).GetProperties().Where(p => p.Name.StartsWith("coef"));

            CreateMap<ScoringExtFields, ss.ScoringExtFieldsEx>()
                .ForMember(dst => dst.transformedCoef, opt =>
                    opt.MapFrom(src => transProps.ObjArrayToValues(src.Transformed).To2DArray()))
                .ForMember(dst => dst.forecastsHorizon, opt =>
                    opt.MapFrom(src => src.Forecasts.Select(v => v.horizon).ToArray()))
                .ForMember(dst => dst.forecastsBalance, opt =>
                    opt.MapFrom(src => balanceProps.ObjArrayToValues(src.Forecasts).To2DArray()))
                .ForMember(dst => dst.forecastsCoef, opt =>
                    opt.MapFrom(src => coefProps.ObjArrayToValues(src.Forecasts).To2DArray()));
            CreateMap<ScoringFields, ScoringIFields>();
        }
    }

    static class ScoringProfileExt
    {
        /// <summary>
        /// Column count comes from the first row only, so rows must all be at least that long; an
        /// empty outer array gives an empty table.
        /// </summary>
        public static object[,] To2DArray(this object[][] values)
        {
            int rows = values.GetUpperBound(0) + 1;
            // First() is reached only for a non-empty array. The row count equals the outer array
            // length.
            int cols = values.Length == 0 ? 0 : values.First().GetUpperBound(0) + 1;
            object[,] twoDArray = new object[rows, cols];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    twoDArray[i, j] = values[i][j];
            return twoDArray;
        }

        public static object[][] ObjArrayToValues(this System.Collections.Generic.IEnumerable<PropertyInfo> props, System.Collections.Generic.IEnumerable<object> source)
        {
            // Columns follow the order in which props enumerates, and props is enumerated again
            // for each source item.
            return source.Select(v => props.Select(p => p.GetValue(v)).ToArray()).ToArray();
        }
    }
}
