/*
 * Non-modal generic column settings form that combines column setup and optional classification
 * usage. It also has callbacks that open the exchanges, classificators and categories
 * dictionaries.
 */
using RennoTra.Models;
using System;

namespace RennoTra.Forms
{
    public interface IGenericFieldsFormNonModal : INonModalForm<GenericColumnSettings>, IGenericColumns
    {
        ClassificationType? CodesUsage { get; set; }
        Action ExchangesDictionary { get; set; }
        Action ClassificatorsDictionary { get; set; }
        Action CategoriesDictionary { get; set; }
    }
}
