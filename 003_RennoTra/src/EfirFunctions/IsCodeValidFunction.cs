/*
 * Worksheet helper that tells whether a code passes the validator for a given code type within a
 * chosen cache. The cache is selected by the CacheType argument. The type is looked up among the
 * cache's IdFields by name, and the result is TRUE or FALSE, or an error text when the type is
 * unknown or has no validator.
 */
using Common;
using RennoTra.Caches;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Linq;

namespace RennoTra.EfirFunctions
{
    class IsCodeValidFunction : BaseFunction
    {
        private readonly CacheFactory _cacheFactory;

        public IsCodeValidFunction(FunctionRequirements requirements, CacheFactory cacheFactory) : base(requirements)
        {
            _cacheFactory = cacheFactory;
        }

        [ExcelFunction(Description = "Проверяет, валиден ли код", Category = "EFIR Helpers")]
        public object IsCodeValid(
            [ExcelArgument(Name = "Cache name", Description = "Наименование кэша")] object cacheName,
            [ExcelArgument(Name = "Code", Description = "Код")] object code,
            [ExcelArgument(Name = "Type", Description = "Тип кода")] object type
            )
        {
            var callInfo = PrepareCall(MethodInfo.GetCurrentMethod(), cacheName, code, type);
            // Unlike the other functions, the result of PrepareCall is not checked for an error
            // here before the request is built.
            if (!callInfo.TryCreateRequest(out IsCodeValidRequest request))
                return ErrorReport(request);
            return ReturnCall(callInfo, () =>
            {
                var cache = _cacheFactory.GetCache(request.CacheName);
                // The IdFields are turned into a dictionary keyed by Name on each call, so a type
                // missing from it is reported as unsupported for that cache.
                if (!cache.IdFields.ToDictionaryInvariant(v => v.Name).TryGetValue(request.Type, out var fieldsData))
                    return GenericError(callInfo, $@"Для кэша ""{cache.CacheType.GetEnumDescription()}"" указан неподдерживаемый тип кода: {request.Type}");

                if (fieldsData.Validator is null)
                    return GenericError(callInfo, $@"{cache.CacheType.GetEnumDescription()} не поддерживает валидацию типа {request.Type}");

                // Only FindResult.Success gives TRUE; every other result gives FALSE.
                return fieldsData.Validator.ValidateCode(request.Code).Item1 == FindResult.Success;
            });
        }

        class IsCodeValidRequest : ExcelInvokeParams
        {
            public CacheType CacheName { get; set; }
            public string Code { get; set; }
            public string Type { get; set; }
        }
    }
}
