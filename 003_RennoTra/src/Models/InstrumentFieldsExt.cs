/*
 * Copies nickname, regcode, securitytype, isincode and country from a fintool cache row onto any
 * IInstrumentFields, and returns the same instance so calls can be chained.
 */
namespace RennoTra.Models
{
    public static class InstrumentFieldsExt
    {
        public static T MapFromFintool<T>(this T instrument, SelectFintoolCacheFieldsEx fintool)
            where T : IInstrumentFields
        {
            // A null on either side leaves the instrument untouched and returns it as it is, which
            // may be null.
            if (instrument == null || fintool == null)
                return instrument;

            instrument.NickName = fintool.nickname;
            instrument.RegCode = fintool.regcode;
            instrument.SecurityType = fintool.securitytype;
            instrument.ISINCode = fintool.isincode;
            instrument.Country = fintool.country;

            return instrument;
        }
    }
}
