/*
 * Pairs a numeric scale id with its short Russian scale name.
 */
namespace RennoTra.Models.Ratings
{
    public interface IScaleName
    {
        int scale_id { get; set; }
        string ScaleShortName_Rus { get; set; }
    }
}
