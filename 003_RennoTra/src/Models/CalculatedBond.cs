/*
 * Holds one row of bond calculation results for a single reference point. It carries the event
 * type and date, prices and accrued interest both as a percent of face value and in face currency,
 * several yields in percent per year, durations, convexities, cash-flow variance and two spreads
 * to the G-curve. It implements IFields and contains no logic. Every numeric value is a
 * non-nullable double, so a value that is never assigned reads as 0.
 */
using System;
using System.ComponentModel;
using Efir.DataHub.Models.Models;

namespace RennoTra.Models;

[Description("Результат расчета к конкретной опорной точке")]
public class CalculatedBond : IFields
{
    [Description("Тип события, описанный в колонке")]
    public string TypEvent { get; set; }

    [Description("Дата события (согласно UsePayDate)")]
    public DateTime DatEvent { get; set; }

    [Description("Чистая цена, в % от номинала")]
    public double NetPrPrc { get; set; }

    /// <summary>
    /// By the usual bond convention, the full price is the net price plus accrued interest: a
    /// NetPrPrc of 98.50 with an AiPrc of 1.20 gives a FullPrPrc of 99.70.
    /// </summary>
    [Description("Полная цена, в % от номинала")]
    public double FullPrPrc { get; set; }

    [Description("Чистая цена, в валюте номинала")]
    public double NetPrCur { get; set; }

    [Description("Полная цена, в валюте номинала")]
    public double FullPrCur { get; set; }

    [Description("НКД, в % от номинала")]
    public double AiPrc { get; set; }

    [Description("Номинал, в % от номинала")]
    public double FaceValPrc { get; set; }

    [Description("НКД, в валюте номинала")]
    public double AiCur { get; set; }

    [Description("Номинал, в валюте номинала")]
    public double FaceValCur { get; set; }

    [Description("Доходность эффективная, % годовых")]
    public double Yield { get; set; }

    [Description("Доходность номинальная, % годовых")]
    public double Y_Nom { get; set; }

    [Description("Доходность текущая, % годовых")]
    public double Y_Curr { get; set; }

    [Description("Доходность простая, % годовых")]
    public double Y_Smpl { get; set; }

    [Description("Доходность без учета изменения номинала, % годовых")]
    public double Y_In { get; set; }

    [Description("Дюрация Маколея")]
    public double Dur { get; set; }

    [Description("Дюрация модифицированная")]
    public double Dur_mod { get; set; }

    [Description("Дюрация эффективная")]
    public double Dur_eff { get; set; }

    /// <summary>
    /// The G-curve variants of duration and convexity sit beside the yield-based ones, so each
    /// measure can be compared against the curve-based result.
    /// </summary>
    [Description("Дюрация модифицированная по G-кривой")]
    public double Dur_modg { get; set; }

    [Description("Выпуклость")]
    public double Conv { get; set; }

    [Description("Выпуклость модифицированная")]
    public double Conv_mod { get; set; }

    [Description("Выпуклость эффективная")]
    public double Conv_eff { get; set; }

    [Description("Выпуклость модифицированная по G-кривой")]
    public double Conv_modg { get; set; }

    [Description("Дисперсия денежного потока")]
    public double VarianceCf { get; set; }

    [Description("Спред эффективной доходности к G-кривой")]
    public double G_spread { get; set; }

    [Description("Z-Спред к G-кривой (КБД)")]
    public double Z_spread { get; set; }
}
