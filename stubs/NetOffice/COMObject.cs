// Stand-in for NetOffice's root type (NetOffice.COMObject), which wraps the COM proxy of an Office
// object. Here the "proxy" is the object of the in-memory Excel stand-in: wrapping a wrapper or a
// proxy again hands on the same in-memory object.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ExcelDna.Integration")]

namespace NetOffice
{
    public class COMObject : IDisposable
    {
        protected COMObject() { UnderlyingObject = this; }

        public COMObject(object comProxy) { UnderlyingObject = Unwrap(comProxy) ?? this; }

        public COMObject(COMObject parentObject, object comProxy) : this(comProxy) { ParentObject = parentObject; }

        /// <summary>The in-memory object this wrapper stands for.</summary>
        public object UnderlyingObject { get; protected set; }

        public COMObject ParentObject { get; protected internal set; }

        internal static object Unwrap(object o)
        {
            while (o is COMObject c && !ReferenceEquals(c.UnderlyingObject, c)) o = c.UnderlyingObject;
            return o;
        }

        public override bool Equals(object obj)
        {
            object a = Unwrap(this), b = Unwrap(obj);
            return ReferenceEquals(a, this) ? ReferenceEquals(b, this) : Equals(a, b);
        }

        public override int GetHashCode() => ReferenceEquals(Unwrap(this), this) ? base.GetHashCode() : Unwrap(this).GetHashCode();

        public virtual void Dispose() { }
    }
}
