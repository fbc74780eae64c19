namespace RennoTra.Providers
{
    /// <summary>
    /// Инструкция по формированию показателей "Нормативы Банка России":
    /// документ, по которому должны быть рассчитаны нормативы.
    /// </summary>
    public enum BankNormInstruction
    {
        /// <summary>
        /// Инструкция №180-И
        /// </summary>
        BankNorm180I = 2
    }
}
