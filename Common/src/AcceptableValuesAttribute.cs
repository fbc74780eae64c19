/*
 * Parameter attribute that holds the values passed to its constructor as a settable array.
 */
using System;

namespace Common
{
  [AttributeUsage(AttributeTargets.Parameter)]
  public class AcceptableValuesAttribute : Attribute
  {
    public AcceptableValuesAttribute(params object[] values)
    {
      AcceptableValues = values;
    }

    public object[] AcceptableValues { get; set; }
  }
}
