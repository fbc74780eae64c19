/*
 * Exposes inherited rating history fields under read-only names: forecast as Outlook, rating as
 * Name, date_award as Date, and agency, last and change under capitalized names.
 */
using Efir.DataHub.Models.Models.Rating;
using System;

namespace RennoTra.Models
{
    public class CompanyRatingsHistFieldsEx : CompanyRatingsHistFields
    {
        public string Agency => base.agency;
        public string Name => base.rating;
        public string Last => base.last;
        public string Outlook => base.forecast;
        public string Change => base.change;
        public DateTime? Date => base.date_award;
    }
}
