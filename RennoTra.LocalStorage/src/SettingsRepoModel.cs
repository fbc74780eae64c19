/*
 * Holds a name-value setting keyed by Name. Value and its Type name are both kept as strings, so
 * callers must convert them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.Moex;
using DateTimeKind = System.DateTimeKind;

namespace RennoTra.LocalStorage
{
    public class SettingsRepoModel
    {
        [Key]
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
    }
}
