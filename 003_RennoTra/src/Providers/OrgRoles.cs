namespace RennoTra.Providers
{
    /// <summary>
    /// Values are fixed role codes rather than positions, so never renumber or reorder them.
    /// </summary>
    public enum OrgRoles
    {
        Issuer = 47, // Эмитент
        Borrower = 29, // Заемщик
        Guarantor = 8, // Гарант
        Surety = 21, // Поручитель
        Offeror = 64, // Оферент
        ServAgent = 54, // Агент по обслуживанию облигаций, SERVAGENT 
        ReservServAgent = 56, // Резервный агент по обслуживанию облигаций, RESERVSERVAGENT 
        Subsid_Guarant = 57, // Субсидиарный гарант SUBSID_GUARANT 
        CreditEnhancement = Surety // Обеспечение по выпуску: поручитель
    }
}
