using RennoTra.Models;
using System;

namespace RennoTra.Caches
{
    /// <summary>
    /// One row of a code check: the requested code, the cached item found for it (if any), the
    /// type it was found by and a comment with the error text.
    /// </summary>
    public class FindResultItem
    {
        public FindResultItem(int number)
        {
            Number = number;
        }

        /// <summary>
        /// A code that was not found; the comment is the error text of the find result.
        /// </summary>
        public FindResultItem(int number, TypedId requestedCode, FindResult findResult) : this(number)
        {
            RequestedCode = requestedCode;
            Comment = findResult.GetErrorText();
        }

        public FindResultItem(int number, ICacheItem item, TypedId requestedCode, TypedId? foundCode, bool isValid) : this(number)
        {
            Item = item;
            RequestedCode = requestedCode;
            FoundCode = foundCode;
            IsValid = isValid;
        }

        public int Number { get; set; }

        public ICacheItem Item { get; }

        public TypedId RequestedCode { get; set; }

        public TypedId? FoundCode { get; }

        public bool IsValid { get; }

        public string Description => Item?.GetDescription();

        public string Comment { get; set; }
    }
}
