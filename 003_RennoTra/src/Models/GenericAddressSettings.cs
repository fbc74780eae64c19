/*
 * Holds the object codes to process together with the sheet address they were read from.
 */
using System;

namespace RennoTra.Models
{
    [Obsolete("Переходим на ValueAddress<TypedId[]>")]
    public class GenericAddressSettings : BaseSettings, IObjectsAddressSettings
    {
        public string CodesAddress { get; set; }

        public TypedId[] Codes { get; set; }
    }
}
