/*
 * Modal generic column settings form with an assignable set of columns.
 */
using RennoTra.Models;
using System.Collections.Generic;

namespace RennoTra.Forms
{
    public interface IGenericFieldsForm : IModalForm<GenericColumnSettings>
    {
        IEnumerable<BaseColumns> Columns { get; set; }        
    }
}
