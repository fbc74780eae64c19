/*
 * Hides the base chain-link ids and flags behind nullable properties of the same names, so that
 * absent values and empty rows read as null. Each hiding property is paired with a private setnull
 * flag. Assigning null sets the flag and leaves the base value untouched, while assigning a value
 * clears the flag and writes through to the base. A read returns null when IsEmpty is true or the
 * flag is set, and the base value otherwise.
 */
using Efir.DataHub.Models.Models.Emitent;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class CompanyGroupsChainsExNullable : CompanyGroupsChainsEx
    {
        /// <summary>
        /// Each _setnull flag records that null was the last value assigned to the matching
        /// property. The flags start false, so a new object reads the base values until null is
        /// assigned.
        /// </summary>
        private bool _parent_sparkid_setnull;
        private bool _parent_fininstid_setnull;
        private bool _parent_ishead_setnull;
        private bool _child_sparkid_setnull;
        private bool _child_fininstid_setnull;
        private bool _child_ismanaged_setnull;
        /// <summary>
        /// These members hide rather than override, so code that holds the object through a
        /// base-class type reads and writes the base values directly and bypasses both the flags
        /// and IsEmpty.
        /// </summary>
        [Description("Идентификатор СПАРК родительской компании")]
        public long? parent_sparkid
        {
            // Example: after parent_sparkid = null, the flag is true and reads return null, even
            // though base.parent_sparkid keeps its earlier value. Assigning 5 afterwards clears
            // the flag, and reads return 5. IsEmpty is checked first, so an empty row reads null
            // whatever the flag says.
            get => IsEmpty ? null : _parent_sparkid_setnull ? null : (long?)base.parent_sparkid;
            set
            {
                _parent_sparkid_setnull = !value.HasValue;
                if (value.HasValue)
                    base.parent_sparkid = value.Value;
            }
        }
        [Description("Идентификатор родительской компании в БД Интерфакс")]
        public long? parent_fininstid
        {
            get => IsEmpty ? null : _parent_fininstid_setnull ? null : (long?)base.parent_fininstid;
            set
            {
                _parent_fininstid_setnull = !value.HasValue;
                if (value.HasValue)
                    base.parent_fininstid = value.Value;
            }
        }
        [Description("Признак головной компании для родительской компании")]
        public bool? parent_ishead
        {
            get => IsEmpty ? null : _parent_ishead_setnull ? null : (bool?)base.parent_ishead;
            set
            {
                _parent_ishead_setnull = !value.HasValue;
                if (value.HasValue)
                    base.parent_ishead = value.Value;
            }
        }
        [Description("Идентификатор СПАРК дочерней компании")]
        public long? child_sparkid
        {
            get => IsEmpty ? null : _child_sparkid_setnull ? null : (long?)base.child_sparkid;
            set
            {
                _child_sparkid_setnull = !value.HasValue;
                if (value.HasValue)
                    base.child_sparkid = value.Value;
            }
        }
        [Description("Идентификатор дочерней компании в БД Интерфакс")]
        public long? child_fininstid
        {
            get => IsEmpty ? null : _child_fininstid_setnull ? null : (long?)base.child_fininstid;
            set
            {
                _child_fininstid_setnull = !value.HasValue;
                if (value.HasValue)
                    base.child_fininstid = value.Value;
            }
        }
        [Description("Флаг управления дочерней компанией")]
        public bool? child_ismanaged
        {
            get => IsEmpty ? null : _child_ismanaged_setnull ? null : (bool?)base.child_ismanaged;
            set
            {
                _child_ismanaged_setnull = !value.HasValue;
                if (value.HasValue)
                    base.child_ismanaged = value.Value;
            }
        }

        [Description("Порядковый номер звена цепочки (снизу наверх)")]
        public long? chainlink_num
        {
            // chainlink_num has no setnull flag. Assigning null is ignored and leaves the previous
            // base value visible, so only IsEmpty can make this property read null.
            get => IsEmpty ? null : (long?)base.chainlink_num;
            set
            {
                if (value.HasValue)
                    base.chainlink_num = value.Value;
            }
        }
    }
}
