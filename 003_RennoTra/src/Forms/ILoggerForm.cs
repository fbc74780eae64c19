/*
 * Console form with a callback that clears caches of a given CacheType.
 */
using RennoTra.Caches;
using System;

namespace RennoTra.Forms
{
    public interface ILoggerForm : IConsoleForm
    {
        Action<CacheType> ClearCache { get; set; }
    }
}
