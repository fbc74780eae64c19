/*
 * Holds two decimal values, g and y, with public setters. It implements both the COM interface and
 * the provider-side IGCurvePoint, so the same object can be handed to either.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    [Guid("9860a315-1a74-11ea-88a1-186024a4f1ba"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Точка кривой бескупонной доходности")]
    public class GCurvePoint : IGCurvePoint, Providers.IGCurvePoint
    {
        [Description("Значение G")]
        public decimal g { get; set; }
        [Description("Значение Y")]
        public decimal y { get; set; }
    }
}
