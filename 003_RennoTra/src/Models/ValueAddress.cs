/*
 * ValueAddress<T> pairs a typed value with the sheet address it came from. It also carries a
 * private error text. That text is set by SetError or by a SetValue whose conversion fails, and
 * validators read it with HasError and GetError. SetValue converts loosely typed input through
 * enum parsing, TypedId construction, direct cast or BaseTypesParser. ValueAddressSettings<T>
 * copies the value and address into a command-settings form. Its Version is excluded from JSON.
 */
using Newtonsoft.Json;
using System;

namespace RennoTra.Models
{
    public partial interface IValueAddress
    {
        void SetError(string error);
        bool HasError();
        string GetError();
    }

    public class ValueAddressSettings<T> : ValueAddress<T>, ICommandSettings
    {
        public ValueAddressSettings()
        {
        }

        public ValueAddressSettings(ValueAddress<T> valueAddress)
        {
            this.Value = valueAddress.Value;
            this.Address = valueAddress.Address;
        }

        [JsonIgnore]
        public string Version { get; set; }
    }

    public class ValueAddress<T> : IValueAddress
    {
        public ValueAddress()
        {
        }

        public ValueAddress(T value)
        {
            Value = value;
        }

        public ValueAddress(T value, string address)
        {
            Value = value;
            Address = address;
        }

        public T Value { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// Not a property, so JSON serialization does not carry it. The error exists only in
        /// memory.
        /// </summary>
        private string _error;

        public Type GetValueType() => typeof(T);

        public void SetValue(object value)
        {
            // Null input resets Value to default. It does not touch a previously recorded error.
            if (value == null)
            {
                Value = default;
                return;
            }

            try
            {
                var type = typeof(T);
                // Unwraps Nullable<T>, so ValueAddress<DateTime?> converts as DateTime and an
                // enum? converts as the enum.
                var actualType = Nullable.GetUnderlyingType(type) ?? type;
                // If enum parsing fails, the if/else chain moves on, ending at the exact-type
                // check and then TryParseVal.
                if (actualType.IsEnum && BaseTypesParser.TryParseEnum(actualType, value, out var val))
                {
                    Value = (T)val;
                }
                else if (actualType == typeof(TypedId))
                {
                    // The value is boxed to object first, because the compiler does not allow a
                    // direct cast from TypedId to the generic T.
                    object typedId = new TypedId(value);
                    Value = (T)typedId;
                }
                else if (value?.GetType() == typeof(T))
                {
                    Value = (T)value;
                }
                else
                {
                    // This is the last resort. When parsing fails, the InvalidCastException below
                    // is caught straight away.
                    if (BaseTypesParser.TryParseVal<T>(value, out var parsed))
                    {
                        Value = parsed;
                    }
                    else
                    {
                        throw new InvalidCastException($"Не удалось привести значение {value} к типу {typeof(T)}");
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are recorded rather than thrown, and Value keeps whatever it held
                // before the call.
                _error = e.Message;
            }
        }

        public object GetValue() => Value;

        /// <summary>
        /// For a non-nullable value-type T, this is always true.
        /// </summary>
        public bool HasValue() => Value != null;

        public void SetError(string error) => _error = error;

        public bool HasError() => _error.Is();

        public string GetError() => _error;

        /// <summary>
        /// Falls back to the type name from object.ToString when Value is null.
        /// </summary>
        public override string ToString() => Value?.ToString() ?? base.ToString();

        public ValueAddressSettings<T> ToSettings() => new ValueAddressSettings<T>(this);
    }

    public static class ValueAddressExt
    {
        /// <summary>
        /// Wraps any value in a ValueAddress, with a null address unless one is given.
        /// </summary>
        public static ValueAddress<T> GetValueAddress<T>(this T value, string address = null) =>
            new ValueAddress<T> { Value = value, Address = address };
    }
    
}
