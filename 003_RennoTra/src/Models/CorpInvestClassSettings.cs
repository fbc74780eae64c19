/*
 * Holds the parameters for corporate investor classification. Each parameter is a ValueAddress
 * wrapper. The calculation date defaults to yesterday and the actuality date to today, both
 * through ToUnspecified, and credit quality defaults to Level1. The IsConsider214FZ flag defaults
 * to true. DateTime.Today is read when each instance is constructed: an object created on the 10th
 * gets the 9th and the 10th. The obsolete Date, ActualDate, CreditQuality, CodesAddress and Codes
 * properties read and write through these same wrappers. Older callers therefore share storage
 * with the current parameters, and each setter first creates the wrapper if it is null.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;


namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды Классификация корпоративного инвестора
    /// </summary>
    public class CorpInvestClassSettings : BaseSettings, IDefaultHeaderSettings, IFullHeader, IOutput, ICompaniesAddress
    {
        /// <summary>
        /// Дата расчета
        /// </summary>
        [Description("Дата расчета")]
        public ValueAddress<DateTime> DateValueAddress { get; set; } = new ValueAddress<DateTime>(DateTime.Today.AddDays(-1).ToUnspecified());

        /// <summary>
        /// Дата актуальности
        /// </summary>
        [Description("Дата актуальности")]
        public ValueAddress<DateTime?> ActualDateValueAddress { get; set; } = new ValueAddress<DateTime?>(DateTime.Today.ToUnspecified());

         
         /// <summary>
         /// Категория качества контрагента
         /// </summary>
        [Description("Категория качества контрагента")]
        public ValueAddress<CreditQuality> CreditQualityValueAddress { get; set; } = new ValueAddress<CreditQuality>(RennoTra.Models.CreditQuality.Level1);


        /// <summary>
        /// Коды компаний 
        /// </summary>
        [Description("Коды компаний")]
        [ControlTab(ControlType.ObjectRefEditCompany)]
        [ControlValidator(typeof(IHasCodesValidator))]
        public ValueAddress<TypedId[]> CompaniesValueAddress { get;  set; } = new ValueAddress<TypedId[]>();

        /// <summary>
        /// Флаг, указывающий на применение требования 220-И
        /// </summary>
        [Description("Флаг, указывающий на применение требования 220-И")]
        public ValueAddress<bool> IsConsider214FZ { get; set; } = new ValueAddress<bool>(true);

        /// <summary>
        /// The getter reads DateValueAddress.Value with no null check, so it throws if the wrapper
        /// was set to null. The setter rebuilds the wrapper before writing.
        /// </summary>
        [Obsolete("Устарело в 2.26.0218")]
        public DateTime Date
        {
            get => DateValueAddress.Value;
            set 
            {
                DateValueAddress = DateValueAddress ?? new ValueAddress<DateTime>();
                DateValueAddress.Value = value;
            }
        }
        /// <summary>
        /// Same pattern as Date, for the nullable actuality date. The getter also has no null
        /// guard.
        /// </summary>
        [Obsolete("Устарело в 2.26.0218")]
        public DateTime? ActualDate
        {
            get => ActualDateValueAddress.Value;
            set
            {
                ActualDateValueAddress = ActualDateValueAddress ?? new ValueAddress<DateTime?>();
                ActualDateValueAddress.Value = value;
            }
        }
        /// <summary>
        /// Exposes the enum as an int. The getter casts it to its underlying number. The setter
        /// casts any int back with no range check, so a number with no named member is stored
        /// unchanged.
        /// </summary>
        [Obsolete("Устарело в 2.26.0218")]
        public int CreditQuality
        {
            get => (int)CreditQualityValueAddress.Value;
            set
            {
                CreditQualityValueAddress = CreditQualityValueAddress ?? new ValueAddress<CreditQuality>();
                CreditQualityValueAddress.Value = (CreditQuality)value;
            }
        }
        /// <summary>
        /// Unlike the date properties, the getter uses a null-conditional read, so a null wrapper
        /// yields null instead of throwing.
        /// </summary>
        [Obsolete("Устарело в 2.26.0218")]
        public string CodesAddress
        {
            get => CompaniesValueAddress?.Address;
            set
            {
                CompaniesValueAddress = CompaniesValueAddress ?? new ValueAddress<TypedId[]>();
                CompaniesValueAddress.Address = value;
            }
        }
        /// <summary>
        /// Shares CompaniesValueAddress with CodesAddress. Setting either one creates the wrapper,
        /// and the other half is left as it was.
        /// </summary>
        [Obsolete("Устарело в 2.26.0218")]
        public TypedId[] Codes
        {
            get=> CompaniesValueAddress?.Value;
            set
            {
                CompaniesValueAddress = CompaniesValueAddress ?? new ValueAddress<TypedId[]>();
                CompaniesValueAddress.Value = value;
            }
        }
        /// <summary>
        /// These interface members have no initializers and stay null until assigned.
        /// </summary>
        public string[] SelectedFields { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set;}
        public string SelectedFieldsAddress { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        public string FirstCellAddress { get; set; }
        public bool? NewSheet { get; set; }
    }
}
