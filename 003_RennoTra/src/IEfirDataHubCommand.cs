/*
 * A COM command whose parameters are set by name before Execute returns a table result.
 */
using System;
using System.Runtime.InteropServices;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("68EF5386-8EBE-43D7-9462-5899980F54F0")]
    public interface IEfirDataHubCommand
    {
        ITableResult Execute();

        void SetParameter(string name, object value);
    }
}
