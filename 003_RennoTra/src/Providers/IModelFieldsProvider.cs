/*
 * Declares field column definitions for a model type, as a string-keyed dictionary via a generic
 * argument or as a sequence via a Type.
 */
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IModelFieldsProvider
    {
        Dictionary<string, GenericColumnDefinition> GetFields<T>();
        IEnumerable<GenericColumnDefinition> GetFields(Type t);
    }
}
