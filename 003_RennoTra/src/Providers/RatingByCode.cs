/*
 * An immutable pair of a rating code and its value, both set only by the constructor.
 */
namespace RennoTra.Providers
{
    public class RatingByCode
    {
        public RatingByCode(string code, RatingValue value)
        {
            Code = code;
            Value = value;
        }
        public string Code { get; }
        public RatingValue Value { get; }
    }

}
