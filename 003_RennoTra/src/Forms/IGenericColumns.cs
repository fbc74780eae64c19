/*
 * Column setup chosen by type parameter, with an optional BaseColumns predicate that defaults to
 * null.
 */
using RennoTra.Models;
using System;

namespace RennoTra.Forms
{
    public interface IGenericColumns
    {
        void SetColumns<T>(Func<BaseColumns, bool> filter = null);
    }
}
