/*
 * Exposes three base field-metadata properties through IFieldsFieldsEx. Each explicit
 * implementation forwards to the base member, so there is a single store. These members are
 * reachable only through an IFieldsFieldsEx reference.
 */
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Models
{
    public class FieldsFieldsEx : FieldsFields, IFieldsFieldsEx
    {
        string IFieldsFieldsEx.name
        {
            get => base.name;
            set => base.name = value;
        }
        
        string IFieldsFieldsEx.full_name_rus
        {
            get => base.full_name_rus;
            set => base.full_name_rus = value;
        }
        
        string IFieldsFieldsEx.comment_rus
        {
            get => base.comment_rus;
            set => base.comment_rus = value;
        }
    }
}
