using System;

namespace RennoTra.SystemEx
{
    /// <summary>
    /// Указывает, что данное поле следует не показывать как в обычных так и серверных рецептах.
    /// </summary>
    /// <remarks>
    /// Данное поле может использоваться для хранения не относящей к алгоритму информации.
    /// </remarks>
    [AttributeUsage(System.AttributeTargets.Field)]
    public class HiddenAttribute : System.Attribute
    {
        /// <summary>
        /// Инициализация атрибута без параметров (скрыто в обычных и серверных рецептах)
        /// </summary>
        public HiddenAttribute()
        {
        }
    }
}
