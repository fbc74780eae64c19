namespace RennoTra.Models
{
    /// <summary>
    /// Краткая информация об эмитенте
    /// </summary> 
    public interface ICompanyInfo
    {
        /// <summary>
        /// Краткое наименование организации
        /// </summary>
        string company_shortname { get; set; }

	    /// <summary>
        /// Уникальный идентификатор эмитента.
        /// </summary> 
        long? company_sparkid { get; set; }

	    /// <summary>
	    /// Официальный ИНН
	    /// </summary>
	    string company_inn { get; set; }

        /// <summary>
        /// Официальный ОГРН
        /// </summary>
        string company_ogrn { get; set; }
    }
}
