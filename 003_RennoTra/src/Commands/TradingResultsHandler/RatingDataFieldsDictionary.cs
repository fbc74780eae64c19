/*
 * Shows the RatingDataFields resource dictionary with a code column and Russian and English
 * descriptions. It is built synchronously from the resource provider and returned as a completed
 * task.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.TradingResultsHandler
{
    class RatingDataFieldsDictionary : BaseResourceDictionary, IListUpdateCommand
    {
        public RatingDataFieldsDictionary(IResourceFieldsProvider provider)
            : base(provider)
        {
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {            
            // Each field name lines up by index with the caption below, so both arrays must keep
            // the same length and order.
            string[] fields = new string[]{ nameof(RatingDataFields.Code), 
                                            nameof(RatingDataFields.NameRus), 
                                            nameof(RatingDataFields.NameEng) };
            string[] captions = new string[]{"Код поля",
                                             "Описание поля на русском",
                                             "Описание поля на английском"};

            ListObjectUpdateOptions options = GetCommonOptions<RatingDataFields>(captions, fields);
            return Task.FromResult(options);
        }
    }
}
