/*
 * Date picker form bounded by minDate and maxDate that returns a nullable date.
 */
using System;

namespace RennoTra.Forms
{
    public interface ICalendarForm : IForm
    {
        DateTime? CreateForm(DateTime minDate, DateTime maxDate);        
    }
}
