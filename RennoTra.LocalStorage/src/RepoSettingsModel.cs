/*
 * Holds one settings row per repository, keyed by RepoName; UpdateDate and ModelHash are nullable
 * and map to TEXT and INTEGER columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.Moex;
using DateTimeKind = System.DateTimeKind;

namespace RennoTra.LocalStorage
{
    public class RepoSettingsModel
    {
        [Key]
        public string RepoName { get; set; }
        public DateTime? UpdateDate { get; set; }
        public int? ModelHash { get; set; }
    }
}
