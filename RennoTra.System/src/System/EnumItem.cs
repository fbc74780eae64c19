/*
 * Pairs an enum value with its name and description; ToString shows the description.
 */
namespace System
{
    public struct EnumItem<T> : IEnumItem
    {
        public T Val { get; set; }

        public string Descr { get; set; }

        public string Name { get; set; }

        public object Value => Val;

        public override string ToString()
        {
            return Descr;
        }
    }
}
