/*
 * Builds table update options for resource-dictionary commands that take no settings. The column
 * list comes from the resource fields provider, and the default columns depend on the row type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands
{
    internal class NoSettings{}
    internal abstract class BaseResourceDictionary : BaseCommandWithSettings<NoSettings>
    {
        private readonly IResourceFieldsProvider _provider;

        public BaseResourceDictionary(IResourceFieldsProvider provider)
        {
            _provider = provider;
        }
        protected ListObjectUpdateOptions GetCommonOptions<T>(IEnumerable<string> captions, 
            IEnumerable<string> fields = null)
        {
            // Fields that are passed in and not empty are used as given. Otherwise types derived
            // from BaseColumns show Code and NameRus, and any other type shows all its public
            // property names. For example, a type with Id and Title gives those two columns.
            fields = fields?.HasAny() == true
                ? fields
                : typeof(BaseColumns).IsAssignableFrom(typeof(T))
                    ? new[] {"Code", "NameRus"}
                    : typeof(T).GetProperties().Select(v => v.Name);

            // When no captions are given, the field names serve as headers.
            return new ListObjectUpdateOptions<T>(_provider.GetFields<T>())
            {
                Fields = fields,
                Captions = captions.HasAny() ? captions : fields,
                AutoFitColumns = true
            };
        }

        public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(NoSettings settings)
        {
            return null;
        }
    }
}
