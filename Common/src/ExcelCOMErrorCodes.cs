/*
 * Holds two COM HRESULT values as unsigned integer constants.
 */
namespace Common
{
	public static class ExcelCOMErrorCodes
	{
		public const uint RPC_E_CANTCALLOUT_INASYNCCALL = 0x800AC472;
		public const uint RPC_E_SERVERCALL_RETRYLATER = 0x8001010A;
	}
}
