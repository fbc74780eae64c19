using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;

using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;

using Common;

namespace RennoTra
{
    /// <summary>
    /// COM entry point for issuer and scoring data.
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Emitent")]
    [Guid("80159FEB-714D-4835-ADB2-7EDF970A3D5C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class ScoringComApi : BaseComApi, IScoringComApi
    {
        private readonly IEmitentComProvider _emitentProvider = Container.Resolve<IEmitentComProvider>();
        private readonly IScoringComProvider _scoringProvider = Container.Resolve<IScoringComProvider>();

        /// <summary>
        /// Shared text for parameter descriptions; the 400-day limit is only described here and is
        /// applied elsewhere.
        /// </summary>
        private const string NONEXPIRED_DESCR = "Флаг возврата только тех скорингов, которые по дате окончания отчетности отстоят от даты запроса не более чем на 400 дней";
        private const string SOURCE_DESCR = "Тип отчетности: 0 - РСБУ, 1 – МСФО. Если не задан, то будет получена наиболее актуальная на дату запись без учета типа отчетности.";

        /// <summary>
        /// Возвращает перечень эмитентов, для которых когда-либо было рассчитано значение KMV PD
        /// </summary>
        [Description("Возвращает перечень эмитентов, для которых когда-либо было рассчитано значение KMV PD")]
        public long[] KmvEmitents()
        {
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);
            // The provider's array is passed straight through to the COM caller.
            return _emitentProvider.KmvEmitents();
        }

        /// <summary>
        /// Scoring members kept out of the output.
        /// </summary>
        private static readonly string[] _excludeFields = { nameof(ScoringResult.Forecasts), nameof(ScoringResult.Transformed) };
    }
}
