/*
 * A position fed to CalculateCreditRisk, which buckets and reserves by Sum only.
 */
namespace BridaZo.Common.CreditRisk
{
    public interface IRiskData
    {
        string Id { get; }
        double Sum { get; }
    }
}
