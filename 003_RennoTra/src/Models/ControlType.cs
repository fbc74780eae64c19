/*
 * Lists the input controls of the parameter form as fixed numbers 0 to 15, then alias names that
 * each resolve to one of those numbers, so different spellings read back as the same control.
 */
namespace RennoTra.Models
{
    /// <summary>
    /// Элемент управления в форме ввода параметров
    /// </summary>
    public enum ControlType
    {
        /// <summary>
        /// Numbers are explicit; keep them stable when adding controls, since stored values map by
        /// number.
        /// </summary>
        CheckListRef = 0,
        CheckRef = 1,
        ComboRef = 2,
        NullableComboRef = 3,
        DateFromToRef = 4,
        DateRef = 5,
        DateRefWithoutCheckBox = 6,
        DateTimeFromToRef = 7,
        DateTimeRef = 8,
        TextRef = 9,
        ObjectRefEditInstr = 10,
        ObjectRefEditCompany = 11,
        ObjectRefEditIndex = 12,
        ObjectRefEditMoexInstr = 13,
        ObjectRefEditDfaInstr = 14,
        FilteredTree = 15,

        /// <summary>
        /// Aliases add no new values: EnumCheckbox is 0 like CheckListRef, and FinToolRef and
        /// InstrumentsTree both equal 10, so turning such a value back into text may give any of
        /// its names.
        /// </summary>
        EnumCheckbox = CheckListRef,
        Boolean = CheckRef,
        EnumCombo = ComboRef,
        EnumCombo0 = NullableComboRef,
        SingleDate = DateRef,
        StartDate = DateRefWithoutCheckBox,
        TextDateTime = DateTimeRef,
        TextBox = TextRef,
        FinToolRef = ObjectRefEditInstr,
        InstrumentsTree = ObjectRefEditInstr,
        CompanyRef = ObjectRefEditCompany,
        CompaniesTree = ObjectRefEditCompany,
        IndexRef = ObjectRefEditIndex,
        IndexesTree = ObjectRefEditIndex,
        MoexSecuritiesRef = ObjectRefEditMoexInstr,
        InstrumentKindCodeRef = ObjectRefEditDfaInstr,
    }
}
