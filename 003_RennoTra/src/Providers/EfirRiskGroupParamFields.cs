/*
 * Exposes Name and FullName as aliases that read and write the inherited NameRus and FullNameRus,
 * alongside Edition and UseFrosen.
 */
using RennoTra.Models;

namespace RennoTra.Providers
{
    internal class EfirRiskGroupParamFields : BaseGroupedColumns, IEfirRiskGroupParamFields
    {
        public string Edition { get; set; }
        public string Name
        {
            get { return NameRus; }
            set { NameRus = value; }
        }
        public bool? UseFrosen { get; set; }
        public string FullName
        {
            get { return FullNameRus; }
            set { FullNameRus = value; }
        }
    }
}
