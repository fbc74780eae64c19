/*
 * A cached emitent result that counts as found whenever its FoundType passes Is().
 */
using System;

namespace RennoTra.Models
{
    public class EmitentsCacheFindResult : EmitentsCacheFieldsEx, IFindResult
    {
        public bool Found => FoundType.Is();
    }
}
