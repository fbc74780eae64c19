using DataHubAdapter;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace RennoTra.Providers
{
    /// <summary>
    /// Провайдер дополнительных справочников Data Hub
    /// </summary>
    public class DictionaryComProvider : IDictionaryComProvider
    {
        /// <summary>
        /// Only collaborator; every method forwards a single call to it and unwraps the result, so
        /// behaviour on service failure is decided by ValueOrThrow, not here.
        /// </summary>
        private readonly IDictionaryApi _dictionaryApi;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="dictionaryApi"></param>
        public DictionaryComProvider(IDictionaryApi dictionaryApi)
        {
            // Not checked for null; a missing dependency surfaces only on the first call.
            _dictionaryApi = dictionaryApi;
        }

        /// <summary>
        /// Получение категорий эмитентов
        /// </summary>
        /// <returns></returns>
        public Task<IEnumerable<EmitentCategoryFields>> GetEmitentCategoryAsync()
        {
            // ValueOrThrow turns a service-reported error into an exception instead of an empty
            // list, so callers never see partial data from a failed request.
            return _dictionaryApi.EmitentCategoryAsync()
                .ValueOrThrow();
        }


        /// <summary>
        /// Получение типов категорий эмитентов
        /// </summary>
        /// <returns></returns>

        public Task<IEnumerable<EmitentTypeCategoryFields>> GetEmitentTypeCategoryAsync()
        {
            return _dictionaryApi.EmitentTypeCategoryAsync()
                .ValueOrThrow();
        }



        /// <summary>
        /// Получение категорий финансовых инструментов
        /// </summary>
        /// <returns></returns>
        public Task<IEnumerable<FintoolCategoryFields>> GetFintoolCategoryAsync()
        {
            return _dictionaryApi.FintoolCategoryAsync()
                .ValueOrThrow();
        }


        /// <summary>
        /// Получение типов категорий финансовых инструментов
        /// </summary>
        /// <returns></returns>
        public Task<IEnumerable<FintoolTypeCategoryFields>> GetFintoolTypeCategoryAsync()
        {
            return _dictionaryApi.FintoolTypeCategoryAsync()
                .ValueOrThrow();
        }

        /// <summary>
        /// Получение списка литер
        /// </summary>
        /// <returns></returns>
        public Task<IEnumerable<LiterListFields>> GetLiterListAsync()
        {
            // The argument is passed as null, so the list is requested without a filter; a
            // non-null value would narrow the returned letter codes.
            return _dictionaryApi.LiterListAsync(null)
                .ValueOrThrow();
        }
    }
}
