/*
 * Declares asynchronous reads of common data for instruments and of emitents for companies. Both
 * id arrays are nullable and default to null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Nsd;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface INsdComProvider
    {        
        Task<IEnumerable<CommonDataFieldsEx>> GetCommonDataAsync(TypedId[]? instrumentCodes = null);

        Task<IEnumerable<NsdEmitentsFieldsEx>> GetNsdEmitentsAsync(TypedId[]? companyCodes = null);
    }
}
