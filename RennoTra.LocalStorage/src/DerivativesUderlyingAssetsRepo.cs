/*
 * Stores DerivativesUderlyingAssetFields rows in dh_MoexDerivativesUderlyingAssets, with
 * bcontract_fintoolid as the column that CreateModelSql marks PRIMARY KEY and CreateUpdateSql
 * leaves out of SET.
 */
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.LocalStorage
{
    public interface IDerivativesUderlyingAssetsRepo : IRepository<DerivativesUderlyingAssetFields> { }

    public class DerivativesUderlyingAssetsRepo : BaseRepository<DerivativesUderlyingAssetFields>, IDerivativesUderlyingAssetsRepo
    {
        public DerivativesUderlyingAssetsRepo(IConnection connection) : base(connection) { }
        public override string RepoTableName => "dh_MoexDerivativesUderlyingAssets";

        public override string PrimaryKey => "bcontract_fintoolid";
    }
}
