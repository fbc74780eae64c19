/*
 * Parameter attribute giving the accepted field names for a model: the names GetExactPropertyNames
 * returns for the model type, minus "rn" and "counter", plus any extra names.
 */
using System;
using System.Linq;

namespace Common
{
  [AttributeUsage(AttributeTargets.Parameter)]
  public class AcceptableModelAttribute : Attribute
  {
    private readonly Type _model;
    private readonly string[] _additional;

    public AcceptableModelAttribute(Type model, params string[] additional)
    {
      _model = model;
      _additional = additional;
    }

    public string[] Fields => _model
      .GetExactPropertyNames()
      .Where(v => v != "rn" && v != "counter")
      .Concat(_additional)
      .ToArray();
  }
}
