/*
 * Holds the RSBU field settings: a language and a field view mode, both nullable so either can be
 * left unset.
 */
using Newtonsoft.Json;

namespace RennoTra.Models
{
	public class RsbuFieldsSettings : BaseSettings, ILanguageSettings, IModelFieldsView
    {
		public Language? Language { get; set; }

		#region IModelFieldsView
		public ModelFieldsView? ModelFieldsView { get; set; }
		#endregion
	}
}
