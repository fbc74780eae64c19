/*
 * Two thin subclasses bind the generic ShowCalendarSettings base to the bond and share calendar
 * field dictionaries and settings types. Their constructors only forward the timetable and fields
 * providers.
 */
using RennoTra.Commands.DictionariesHandler;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands.EventsHandler
{
    internal class ShowBondCalendarSettings : ShowCalendarSettings<BondCalendarFieldsDictionary, BondCalendarSettings>
    {
        public ShowBondCalendarSettings(ITimeTableComProvider provider, IUniversalFieldsProvider fieldsProvider) 
            : base(provider, fieldsProvider) { }
    }
    
    internal class ShowShareCalendarSettings : ShowCalendarSettings<ShareCalendarFieldsDictionary, ShareCalendarSettings>
    {
        public ShowShareCalendarSettings(ITimeTableComProvider provider, IUniversalFieldsProvider fieldsProvider) 
            : base(provider, fieldsProvider) { }
    }
}
