using RennoTra.Forms;

using System.Windows.Forms;

namespace RennoTra.Forms;

/// <summary>
/// Форма с выбором действий при вставке таблицы.
/// </summary>
public partial class TableWarning : BaseForm, ITableWarningForm {
    /// <inheritdoc />
    public bool IsModal => true;

    /// <summary>
    /// Конструктор.
    /// </summary>
    public TableWarning() {
        InitializeComponent();
    }

    /// <inheritdoc />
    public TableAction SelectAction() {
        using var disposer = new FormDisposer(this);
        // Closing with the window's X also gives Cancel.
        if (ShowDialog() == DialogResult.Cancel) {
            return TableAction.Cancel;
        }

        // The new-sheet option is checked by default, so a plain Continue picks a new sheet.
        return rbNewSheet.Checked ? TableAction.NewSheet : TableAction.Overwrite;
    }
}
