/*
 * A value control that also carries typed settings, where T must implement ICommandSettings.
 */
using RennoTra.Models;

namespace RennoTra.UI
{
    interface ISettingsControl<T> : IValueControl where T : ICommandSettings
    {
        T Settings {get;set;}
    }
}
