/*
 * Carries an error text through the IErrorMessage contract.
 */
#region

using Common;

#endregion

namespace RennoTra.BondCalculator
{
  internal class ErrorMessage : IErrorMessage
  {
    public string ErrorMsg { get; set; }
  }
}
