/*
 * COM-visible contract that accepts named values one by one through SetParameter, plus a
 * parameterless Clear.
 */
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("8C9D3760-9124-483B-8A3F-862067C23EA0")]
    public interface IFormSettings
    {
        void SetParameter(string name, object value);

        void Clear();
    }
}
