/*
 * Settings object that names a dictionary and one field in it.
 */
using RennoTra.Models;

namespace RennoTra.Forms
{
    public class SelectedDictionaryField : BaseSettings, ICommandSettings
    {
        public string Dictionary { get; set; }

        public string Field { get; set; }
    }
}
