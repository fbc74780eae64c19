/*
 * Contract for any object that carries a settable error message string.
 */
namespace Common
{
	public interface IErrorMessage
	{
		string ErrorMsg { get; set; }
	}
}
