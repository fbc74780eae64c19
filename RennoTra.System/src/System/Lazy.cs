/*
 * Wraps an already computed value in a Lazy<T> whose factory returns it.
 */
namespace System
{
    public static class Lazy
    {
        public static Lazy<T> Create<T>(T data)
        {
            return new Lazy<T>(() => data);
        }
    }
}
