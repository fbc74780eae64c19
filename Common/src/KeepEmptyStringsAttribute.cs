/*
 * Empty marker attribute that can only be applied to method parameters.
 */
using System;

namespace Common
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class KeepEmptyStringsAttribute : Attribute
    {
    }
}
