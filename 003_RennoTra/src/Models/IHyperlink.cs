namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс для управления гиперссылками (гипертекстом в ячейках) при выводе пользователю
    /// </summary>
    public interface IHyperlink
    {
        /// <summary>Тип заголовка</summary> 
        HeaderTypes HeaderType { get; set; }
    }
}
