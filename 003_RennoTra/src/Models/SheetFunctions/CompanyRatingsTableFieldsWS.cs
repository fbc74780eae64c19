using Efir.DataHub.Models.Models;
using System;

namespace RennoTra.Models.SheetFunctions;

/// <summary>
/// Модель данных для менеджера по рейтингам для скринов: верхняя таблица
/// </summary>
public class CompanyRatingsTableFieldsWS : CompanyRatingsTableFieldsEx, ICompanyRatingsTableFieldsWS, IFields
{
    /// <summary>Новые классы/Дата последнего рейтинга</summary>
    public DateTime? LastDate => last_dt;
    /// <summary>Дата</summary>
    public DateTime? DateRA => dt;
    /// <summary>Наименование рейтингового агентства</summary>
    public string NameRA => name_ra;
    /// <summary>Дата</summary>
    public DateTime? PrevDate => prev_dt;
    /// <summary>Эмитент</summary>
    public string Name => company_name;
    /// <summary>Значение рейтинга</summary>
    public string Last => last;
    /// <summary>Изменение</summary>
    public string Change => change;
    /// <summary>Евроклассы - Прогноз</summary>
    public string Outlook => forecast;
    /// <summary>Знак под рейтингом</summary>
    public string Advanced => advanced;
    /// <summary>Предыдущее значение</summary>
    public string Prev => prev;
}
