namespace System
{
    /// <summary>
    /// Элемент перечисляемой коллекции
    /// </summary>
    public interface IEnumItem
    {
        /// <summary>
        /// Значение элемента
        /// </summary>
        object Value { get; }
        /// <summary>
        /// Краткое описание значения
        /// </summary>
        string Descr { get; }
        /// <summary>
        /// Обозначение элемента
        /// </summary>
        string Name { get; }
    }
}
