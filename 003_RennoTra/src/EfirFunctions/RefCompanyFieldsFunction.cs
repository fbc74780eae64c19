/*
 * Exposes an Excel worksheet function that returns the captions of the company column group as a
 * flat array. The base class parses and validates the call first. If that fails, an error report
 * is returned. Otherwise, inside ReturnCall, each column from the resource fields provider is
 * mapped to a common column and turned into its caption.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using RennoTra.Providers;
using RennoTra.Models;
using Common;
using RennoTra.Operations;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    class RefCompanyFieldsFunction : BaseColumnsFunction
    {
        private readonly IResourceFieldsProvider _resourceFieldsProvider;
        private readonly IEfirMapper _mapper;
        public RefCompanyFieldsFunction(FunctionRequirements requirements, IResourceFieldsProvider resourceFieldsProvider, IEfirMapper mapper, IOperationsFactory factory)
            : base(requirements, factory)
        {
            _resourceFieldsProvider = resourceFieldsProvider;
            _mapper = mapper;
        }


        [ExcelFunction(Description = "Список полей в справочных данных по организациям", Category = "BRIDAZO Functions", IsVolatile = false)]
        public object RefCompanyFields([RennoTraArgument(Name = "Lang", Description = "(необязательный) Язык надписей:\nпусто или 0 - русский,\n1 - английский")] [DefaultValue(Models.Language.Russian)] object lang)
        {
            var prepared = PrepareParsedCall(MethodBase.GetCurrentMethod(), lang);

            // Parse errors return here, before the provider or mapper is touched.
            if (prepared.HasError) return ErrorReport(prepared);

            // The lambda runs only through ReturnCall, so the provider and mapper are used only
            // for a call that parsed cleanly.
            return ReturnCall(prepared, () => 
            {
                // Captions are taken in the language of the lang argument.
                return _resourceFieldsProvider.GetFields<CompanyColumnGroup>().GetColumns()
                    .Select(x => _mapper.Map<CommonColumns>(x).GetCaption(prepared.ArgValue<Models.Language>(nameof(lang))))
                    .ToArray();
            });

        }

    }
}
