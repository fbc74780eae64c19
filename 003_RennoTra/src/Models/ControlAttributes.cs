using System;

namespace RennoTra.Models
{
    /// <summary>
    /// Тип, инициализирующий элемент управления
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ControlInitializerAttribute : Attribute
    {
        /// <summary>
        /// Type that fills the control with its starting values; it is stored here and not checked
        /// to be valid.
        /// </summary>
        public Type InitializerType;

        public ControlInitializerAttribute(Type type)
        {
            InitializerType = type;
        }
    }

    /// <summary>
    /// Признак связанного элемента управления
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ControlLinkAttribute : Attribute
    {
    }

    /// <summary>
    /// Тип элемента управления на вкладке
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ControlTabAttribute : Attribute
    {
        public ControlType ControlType;

        public ControlTabAttribute(ControlType controlType)
        {
            this.ControlType = controlType;
        }
    }

    /// <summary>
    /// Тип элемента управления и его инициализатор
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ControlTypeAttribute : Attribute
    {
        public ControlType ControlType;
        public Type ControlInitializer;

        /// <summary>
        /// The initializer is optional and may be null.
        /// </summary>
        public ControlTypeAttribute(ControlType controlType, Type controlInitializer = null)
        {
            this.ControlType = controlType;
            ControlInitializer = controlInitializer;
        }
    }

    /// <summary>
    /// Валидатор значения элемента управления
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ControlValidatorAttribute : Attribute
    {
        /// <summary>
        /// Type of the validator applied to the property's value.
        /// </summary>
        public Type Validator;

        public ControlValidatorAttribute(Type type)
        {
            Validator = type;
        }
    }
}
