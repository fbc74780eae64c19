using System;

namespace RennoTra.Models
{
    /// <summary>
    /// Проверка, что указан хотя бы один код.
    /// </summary>
    public interface IHasCodesValidator : ISettingValidator<TypedId[]>
    {
    }
}
