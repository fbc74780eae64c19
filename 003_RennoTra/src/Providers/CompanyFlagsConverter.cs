/*
 * Builds a combined CompanyFlags value from role names, matched case-insensitively. When the array
 * is null or yields no known role, it falls back to all four roles.
 */
using System;
using RennoTra.Log;

namespace RennoTra.Providers
{
    public static class CompanyFlagsConverter
    {
        public static CompanyFlags GetFromStringArray(string[] flags, IAddInLogger logger)
        {
            CompanyFlags companyFlags=CompanyFlags.None;
            // A null array returns all four roles at once, with no warning logged.
            if(flags==null)
                return CompanyFlags.Emitent | CompanyFlags.Borrower | CompanyFlags.Guarantor | CompanyFlags.Offeror;

            foreach(var f in flags)
            {
                // Lowercasing makes "Borrower" and "BORROWER" set the same flag. Repeated names
                // just set the same bit again.
                switch(f.ToLower())
                {
                    case "emitent":
                        companyFlags=companyFlags | CompanyFlags.Emitent;
                        break;
                    case "borrower":
                        companyFlags=companyFlags | CompanyFlags.Borrower;
                        break;
                    case "guarantor":
                        companyFlags=companyFlags | CompanyFlags.Guarantor;
                        break;
                    case "offeror":
                        companyFlags=companyFlags | CompanyFlags.Offeror;
                        break;
                    // Unknown names are logged and skipped, so one bad entry does not discard the
                    // valid ones.
                    default:
                        logger.Warn($"Указана недопустимая роль организации {f}");
                        break;
                }
            }
            // Reached for an empty array or one holding only unknown names, e.g. {"x"}. The result
            // then equals the null case, but with a warning.
            if(companyFlags==CompanyFlags.None)
            {
                companyFlags=CompanyFlags.Emitent | CompanyFlags.Borrower | CompanyFlags.Guarantor | CompanyFlags.Offeror;
                logger.Warn($"Не указано ни одной корректной роли организации. Будут использованы все доступные роли.");
            }
            return companyFlags;

        }
    }
}
