/*
 * A COM command configured through named parameters and then run by Execute, which takes an
 * optional target and returns nothing.
 */
using System;
using System.Runtime.InteropServices;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("7AEF9B17-0E56-4EFB-9F88-ACD0C3798708")]
    public interface IEfirRibbonCommand
    {
        void Execute([Optional] [DefaultParameterValue(null)] object target);

        void SetParameter(string name, object value);
    }
}
