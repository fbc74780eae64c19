/*
 * Argument error for invalid role codes. Its message lists the valid codes I, G, O and B.
 */
using System;

namespace RennoTra.Models
{
    public class InvalidRoleCodesException : ArgumentException
    {
        public InvalidRoleCodesException()
            : base("Указаны некорректные коды ролей. Доступные значения: I - issuer, G - guarantor, O - offeror, B - borrower")
        {
        }
    }
}
