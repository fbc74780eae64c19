using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Linq;

namespace RennoTra.Configuration
{
    /// <summary>
    /// Атрибут настроек со списком через запятую в массив строк и обратно; пробелы вокруг элементов отбрасываются.
    /// </summary>
    public class StringArrayConverter : ConfigurationConverterBase
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            => ((string)value).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).ToArray();

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            => string.Join(",", (string[])value ?? new string[0]);
    }
}
