namespace RennoTra.Models
{
    /// <summary>
    /// Значение, связанное с адресом диапазона
    /// </summary> 
    public partial interface  IValueAddress
    {
        /// <summary> адрес диапазона </summary> 
        string Address { get; set; }
     
        /// <summary>
        /// Value is dynamic; GetValueType gives its type, and HasValue checks presence before
        /// GetValue is read.
        /// </summary>
        void SetValue(dynamic value);
        dynamic GetValue();
        System.Type GetValueType();
        bool HasValue();
    }
}
