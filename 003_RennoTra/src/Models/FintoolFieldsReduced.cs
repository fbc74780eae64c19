using System;
using System.ComponentModel.DataAnnotations;
using Efir.DataHub.Models.Models;

#nullable enable

namespace RennoTra.Models;

/// <summary>
/// Flat, all-nullable record of a bond or security with its issuer and borrower data; every member
/// may be absent in a hub response, so read each one null-aware.
/// </summary>
public class FintoolFieldsReduced : PagingBase, IFields
{
    /// <summary>
    /// Уникальный идентификатор инструмента.
    /// </summary>
    [Key]
    public long? fintoolid { get; set; }

    /// <summary>
    /// Уникальный идентификатор инструмента в MOEX.
    /// </summary>
    public long? id_iss { get; set; }
    /// <summary>
    /// Идентификатор инструмента в MOEX.
    /// </summary>
    public string? moex_code { get; set; }

    /// <summary>
    /// Наименование инструмента в MOEX.
    /// </summary>
    public string? moex_name { get; set; }

    /// <summary>
    /// Полное наименование выпуска.
    /// </summary>
    public string? fullname { get; set; }

    /// <summary>
    /// Код ISIN144A.
    /// </summary>
    public string? isin144a { get; set; }

    /// <summary>
    /// Код ISIN выпуска.
    /// </summary>
    public string? isincode { get; set; }

    /// <summary>
    /// Короткое наименование выпуска.
    /// </summary>
    public string? nickname { get; set; }

    /// <summary>
    /// Программа выпуска.
    /// </summary>
    public int? progfintoolid { get; set; }

    /// <summary>
    /// Государственный регистрационный номер выпуска.
    /// </summary>
    public string? regcode { get; set; }

    /// <summary>
    /// Дата государственной регистрации выпуска в ФСФР РФ.
    /// </summary>
    public DateTime? regdate { get; set; }

    /// <summary>
    /// Регистрирующий орган.
    /// </summary>
    public string? regorg { get; set; }

    /// <summary>
    /// Способ амортизации долга.
    /// </summary>
    public int? amortisedmty { get; set; }

    /// <summary>
    /// Базис расчета процентных выплат.
    /// </summary>
    public string? basis { get; set; }

    /// <summary>
    /// Структурный параметр выпуска облигаций.
    /// </summary>
    public string? bondstructuralpar { get; set; }

    /// <summary>
    /// Код финансового инструмента (согласно ISO 10962).
    /// </summary>
    public string? cfi { get; set; }

    /// <summary>
    /// Тип купона.
    /// </summary>
    public string? coupontype { get; set; }

    /// <summary>
    /// Тип выпуска согласно источнику.
    /// </summary>
    public string? fintooltype { get; set; }

    /// <summary>
    /// Сумма гарантии.
    /// </summary>
    public string? guaranteeamount { get; set; }

    /// <summary>
    /// Вид обеспечения.
    /// </summary>
    public string? guaranteetype { get; set; }

    /// <summary>
    /// Наличие оферты. Флаг.
    /// </summary>
    public int? haveoffer { get; set; }

    /// <summary>
    /// Конвертируемость. Флаг.
    /// </summary>
    public int? isconvertible { get; set; }

    /// <summary>
    /// Наличие гарантии выпуска. Флаг.
    /// </summary>
    public int? isguaranteed { get; set; }

    /// <summary>
    /// Группа срока обращения.
    /// </summary>
    public string? maturitygroup { get; set; }

    /// <summary>
    /// Признак обеспеченного облигационного выпуска.
    /// </summary>
    public string? securitization { get; set; }

    /// <summary>
    /// Тип расчета накопленного купонного дохода.
    /// </summary>
    public int? accruedintcalctype { get; set; }

    /// <summary>
    /// Страна регистрации выпуска.
    /// </summary>
    public string? country { get; set; }

    /// <summary>
    /// Количество купонных выплат в год.
    /// </summary>
    public int? couponperyear { get; set; }

    /// <summary>
    /// Валюта номинала.
    /// </summary>
    public string? faceftname { get; set; }

    /// <summary>
    /// Номинальная стоимость одной ценной бумаги выпуска на текущий момент.
    /// </summary>
    public decimal? facevalue { get; set; }

    /// <summary>
    /// Сумма гарантии выпуска в валюте гарантии.
    /// </summary>
    public decimal? guarantval { get; set; }

    /// <summary>
    /// Наличие дефолта эмитента/заемщика. Флаг.
    /// </summary>
    public int? havedefault { get; set; }

    /// <summary>
    /// Общее количество купонов.
    /// </summary>
    public int? numcoupons { get; set; }

    /// <summary>
    /// Статус ценной бумаги.
    /// </summary>
    public string? status { get; set; }

    /// <summary>
    /// Сумма объема выпуска на дату эмиссии.
    /// </summary>
    public decimal? sumissueval { get; set; }

    /// <summary>
    /// Общее количество размещаемых бумаг выпуска на дату эмиссии.
    /// </summary>
    public decimal? sumissuevol { get; set; }

    /// <summary>
    /// Общий объем обязательств выпуска на текущую дату рассчитывается в валюте погашения.
    /// </summary>
    public decimal? summarketval { get; set; }

    /// <summary>
    /// Общее количество находящихся в обращении ценных бумаг выпуска на текущую дату.
    /// </summary>
    public decimal? summarketvol { get; set; }

    /// <summary>
    /// Наименование заемщика.
    /// </summary>
    public string? borrowername { get; set; }

    /// <summary>
    /// Отрасль заемщика.
    /// </summary>
    public string? borrowersector { get; set; }

    /// <summary>
    /// Уникальный код заемщика.
    /// </summary>
    public long? borroweruid { get; set; }

    /// <summary>
    /// ИНН заемщика.
    /// </summary>
    public string? borrowerinn { get; set; }

    /// <summary>
    /// Страна регистрации заемщика.
    /// </summary>
    public string? borrowercountry { get; set; }

    /// <summary>
    /// Регион заемщика.
    /// </summary>
    public string? borrowerregionname { get; set; }

    /// <summary>
    /// Наименоввание эмитента.
    /// </summary>
    public string? issuername { get; set; }

    /// <summary>
    /// Отрасль эмитента.
    /// </summary>
    public string? issuersector { get; set; }

    /// <summary>
    /// Уникальный код эмитента.
    /// </summary>
    public long? issueruid { get; set; }

    /// <summary>
    /// ИНН эмитента.
    /// </summary>
    public string? issuerinn { get; set; }

    /// <summary>
    /// Страна регистрации эмитента.
    /// </summary>
    public string? issuercountry { get; set; }

    /// <summary>
    /// Регион эмитента.
    /// </summary>
    public string? issuerregionname { get; set; }

    /// <summary>
    /// Количество гарантов облигационного выпуска.
    /// </summary>
    public int? numguarantors { get; set; }

    /// <summary>
    /// Дата начала размещения выпуска.
    /// </summary>
    public DateTime? begdistdate { get; set; }

    /// <summary>
    /// Дата начала обращения выпуска.
    /// </summary>
    public DateTime? begmtydate { get; set; }

    /// <summary>
    /// Плановый срок существования выпуска.
    /// Если дата погашения неизвестна, делается расчет по ближайшей дате оферты.
    /// </summary>
    public int? daysall { get; set; }

    /// <summary>
    /// Плановая дата размещения всего объема бумаг выпуска.
    /// </summary>
    public DateTime? enddistdate { get; set; }

    /// <summary>
    /// Плановая дата погашения выпуска.
    /// </summary>
    public DateTime? endmtydate { get; set; }

    /// <summary>
    /// Частное размещение. Флаг.
    /// <para></para>
    /// null = Нет информации<br/>
    /// false = Публичное размещение<br/>
    /// true = Привлечение ограниченного круга инвесторов<br/>
    /// другие значения = КОНФЛИКТ<br/>
    /// </summary>
    public int? privatedist { get; set; }

    /// <summary>
    /// Дата регистрации отчета об итогах выпуска в ФСФР России.
    /// </summary>
    public DateTime? regdistdate { get; set; }

    /// <summary>
    /// Тип ценной бумаги.
    /// </summary>
    public string? securitytype { get; set; }

    /// <summary>
    /// Вид ценной бумаги.
    /// </summary>
    public string? securitykind { get; set; }

    /// <summary>
    /// No summary here; the shown code says nothing about which values this field takes, so keep it
    /// as a plain pass-through string.
    /// </summary>
    public string? nominaltype { get; set; }

    /// <summary>
    /// Дата последнего обновления записи в хранилище.
    /// </summary>
    public DateTime? update_time { get; set; }

    /// <summary>
    /// The members below carry no summaries, and the file says nothing about their value sets;
    /// treat them only as the hub delivers them.
    /// </summary>
    public int? isregion { get; set; }
    public string? nsd_service { get; set; }
    public int? raterevisionsperyear { get; set; }
    public string? floatratename { get; set; }
    public int? issubordinated { get; set; }
    public string? note { get; set; }
    public int? listing_level { get; set; }
    /// <summary>
    /// These flags are bool?, unlike the int? flags above such as haveoffer and isguaranteed, so
    /// the two groups must not be mixed when comparing or mapping.
    /// </summary>
    public bool? havecovenant { get; set; }
    public bool? haverepayment { get; set; }
    public bool? haveindexedfv { get; set; }
    public int? numdecimals { get; set; }
    public int? couponperiod { get; set; }
    public bool? ismatched { get; set; }
    public DateTime? firstcoupondate { get; set; }
    public decimal? couponrate { get; set; }
    public string? sec_type_br_code { get; set; }
    public string? original_country { get; set; }
    public long? base_asset_fintoolid { get; set; }
    public bool? isqualified { get; set; }
    public int? listing_level_spb { get; set; }
    public bool? have_mm_moex { get; set; }
    public bool? have_mm_spb { get; set; }
    public DateTime? beg_book_date { get; set; }
    public int? seniority { get; set; }
    public long? tradesite { get; set; }
    public string? current_coupontype { get; set; }
    public string? profit_type { get; set; }
    /// <summary>
    /// The _m suffix members are int or short counterparts of the fields with the same stem, with
    /// different types from those fields; keep each type as it stands when mapping.
    /// </summary>
    public int? facevalue_m { get; set; }
    public int? faceftname_m { get; set; }
    public int? sumissuevol_m { get; set; }
    public int? summarketvol_m { get; set; }
    public int? numcoupons_m { get; set; }
    public string? nrdcode { get; set; }
    public short? regcode_m { get; set; }
    public short? regdate_m { get; set; }
    public short? regdistdate_m { get; set; }
    public short? begdistdate_m { get; set; }
    public short? enddistdate_m { get; set; }
    public short? endmtydate_m { get; set; }
    public short? daysall_m { get; set; }
    /// <summary>
    /// The _nrd suffix members form a parallel set beside the main fields, such as facevalue_nrd
    /// beside facevalue; the two sets are separate properties and are never merged here.
    /// </summary>
    public string? fullname_nrd { get; set; }
    public string? rpregorg_nrd { get; set; }
    public string? rpstate_nrd { get; set; }
    public string? issuenumber { get; set; }
    public decimal? currentfacevalue_nrd { get; set; }
    public short? isqualified_nrd { get; set; }
    public string? bondseries { get; set; }
    public int? islombardcbr_nrd { get; set; }
    public int? numcoupons_nrd { get; set; }
    public decimal? facevalue_nrd { get; set; }
    public string? faceftname_nrd { get; set; }
    public decimal? summarketvol_nrd { get; set; }
    public string? regcode_nrd { get; set; }
    public DateTime? regdate_nrd { get; set; }
    public string? regorg_nrd { get; set; }
    public DateTime? begdistdate_nrd { get; set; }
    public int? daysall_nrd { get; set; }
    public DateTime? enddistdate_nrd { get; set; }
    public DateTime? endmtydate_nrd { get; set; }
    public DateTime? regdistdate_nrd { get; set; }
    public decimal? sumissuevol_nrd { get; set; }
    public long? drqty { get; set; }
    public string? isincodebase_nrd { get; set; }
    public string? nrdcompcode { get; set; }
    public long? shqty { get; set; }
    public long? summarketvolorig_nrd { get; set; }
    public string? issuername_nrd { get; set; }
    public DateTime? planmtydate_nrd { get; set; }
    public DateTime? firstcoupondate_nrd { get; set; }
    public string? depositary_nrd { get; set; }
    public string? registrar_nrd { get; set; }
    public decimal? placeprice_nrd { get; set; }
    public string? micexlist_nrd { get; set; }
    public decimal? minlot_nrd { get; set; }
    public int? formarketbonds_nrd { get; set; }
    public string? registraracctype_nrd { get; set; }
    public DateTime? registraracctypedate_nrd { get; set; }
    public string? facialacc_nrd { get; set; }
    public DateTime? acc_open_date_nrd { get; set; }
    public int? fraction_nrd { get; set; }
    public string? specialized_depo_nrd { get; set; }
    public string? cmp_code_nsd_issuer_nrd { get; set; }
    public string? cmp_code_nsd_managing_nrd { get; set; }
    public string? ratetypenamerus_nrd { get; set; }
    public string? ratetypenameeng_nrd { get; set; }
    public string? coupontypename_nrd { get; set; }
    public string? base_month { get; set; }
    public string? base_year { get; set; }
    public string? basis_nrd { get; set; }
    public string? sectypenamerus_nrd { get; set; }
    public string? sectypenameeng_nrd { get; set; }
    public string? secformnamerus_nrd { get; set; }
    public string? secformnameeng_nrd { get; set; }
    public string? sectypenamebr_nrd { get; set; }
    public string? secstaterus_nrd { get; set; }
    public string? secstateeng_nrd { get; set; }
    public string? placementtype_nrd { get; set; }
    public string? share_category_name_nrd { get; set; }
    public string? share_category_name_en_nrd { get; set; }
    public string? dr_category_name_nrd { get; set; }
    public string? dr_category_name_en_nrd { get; set; }
    public string? company_state_name_nrd { get; set; }
    /// <summary>
    /// Numeric ids that sit beside the text names of the _nrd group.
    /// </summary>
    public long? rate_type_id { get; set; }
    public long? cp_type_id { get; set; }
    public long? coupon_period_base_id { get; set; }
    public long? sec_type_id { get; set; }
    public long? sec_form_id { get; set; }
    public long? sec_state_id { get; set; }
    public long? placement_type_id { get; set; }
    public long? share_category_id { get; set; }
    public string? dr_category_mn { get; set; }
    public string? company_state_mn { get; set; }
    public string? sector4212u { get; set; }
    public string? sna2008 { get; set; }
    public string? fullname_en_nrd { get; set; }
    public string? seniorityname { get; set; }
    /// <summary>
    /// Включен в котировальный список А1
    /// </summary>
    public bool? includedinindex { get; set; }
    /// <summary>
    /// The dates of the next coupon change, the offer and the call; each may be null.
    /// </summary>
    public DateTime? newcpn_date { get; set; }
    public DateTime? offer_date { get; set; }
    public DateTime? call_date { get; set; }

    /// <summary>
    /// Nullable decimal with no unit stated in this file.
    /// </summary>
    public decimal? mcap { get; set; }

    /// <summary>
    /// Обязательства выпуска имеют поручительство/гарантию Правительства РФ
    /// </summary>
    public bool? isgosgarantee { get; set; }

    /// <summary>
    /// Доля акций в свободном обращении RU только
    /// </summary>
    public decimal? free_float { get; set; }

    /// <summary>
    /// Nullable decimal with no summary; the file gives neither its meaning nor its scale.
    /// </summary>
    public decimal? z_wa_mb { get; set; }

    /// <summary>
    /// Признак высокорисковой бумаги
    /// </summary>
    public bool? high_risk { get; set; }

    /// <summary>
    /// Эмитент облигации относится к сектору роста, определяемому Московской Биржей
    /// </summary>
    public bool moex_growthsector { get; set; }

    /// <summary>
    /// Облигация относится к категории ИИР, определяемой Московской Биржей
    /// </summary>
    public bool? moex_iir { get; set; }

    /// <summary>
    /// Plain string kept next to regcode; it is a separate property and is never derived from
    /// regcode here.
    /// </summary>
    public string? regcode_norm { get; set; }

    /// <summary>
    /// The MSP members below are kept together; only issuer_msp_type is nullable.
    /// </summary>
    public string? issuer_msp_type { get; set; }

    /// <summary>
    /// Non-nullable bool, so a missing value reads as false rather than null, unlike most flags in
    /// this record.
    /// </summary>
    public bool mspcorp_is_guarant { get; set; }

    /// <summary>
    /// Non-nullable like moex_growthsector: an absent value cannot be told apart from false.
    /// </summary>
    public bool issuer_msp_support { get; set; }
    /// <summary>
    /// Накопленный купонный доход по позиции.
    /// </summary>
    public decimal? accruedinterest { get; set; }

    /// <summary>
    /// Дата следующего купонной выплаты по позиции.
    /// </summary>
    public DateTime? nextcoupondate { get; set; }

    /// <summary>
    /// Старт срока действия первой оферты
    /// </summary>
    public DateTime? beg_offer_date { get; set; }

    /// <summary>
    /// Дата ближайшего амортизирующего погашения долга
    /// </summary>
    public DateTime? next_repayment_date { get; set; }

    /// <summary>
    /// Код ISIN, который был присвоен инструменту при его внутреннем дублировании в ЦБ (например, по внутренним фьючерсам и опционам).
    /// </summary>
    public string? isinold { get; set; }

    /// <summary>
    /// Рентабельность чистой прибыли эмитента (из fininfo) 
    /// </summary>
    public decimal? net_profit_margin { get; set; }

    /// <summary>
    /// Рассчитанная текущая номинальная стоимость выпуска облигаций
    /// </summary>
    public decimal? currentfacevalue_ifx { get; set; }

    /// <summary>
    /// Рентабельность валовой прибыли эмитента (из fininfo) 
    /// </summary>
    public decimal? gross_margin { get; set; }

    /// <summary>
    /// Накопленный купонный доход в валюте номинала
    /// </summary>
    public decimal? accrint_facevalue_currency { get; set; }
}
