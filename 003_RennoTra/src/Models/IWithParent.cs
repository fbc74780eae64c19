using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс для элементов коллекции с возможностью ссылаться в коллекцию включающую данный элемент.<br/>
    /// Это может быть полезно как для элементов, которые нужно связать друг с другом, например, для организации дерева<br/>
    /// так и для извещения посредством NotifyPropertyChange через ParentCollection изменений свойств
    /// </summary>
    public interface IWithParent<T> : INotifyPropertyChanged where T : IWithParent<T>
    {
        /// <summary>
        /// Коллекция-владелец
        /// </summary>
        NotifiedCollection<T> Parent { get; set; }
    }
}
