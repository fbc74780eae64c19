/*
 * Builds a modal list of catalog versions, one UpdateVersionControl per item, and returns the
 * version whose install button was pressed. InstallVersion fills the panel, then shows the form
 * over the Excel window. A control's OnDownloadVersion callback stores its version in _selected
 * and closes the dialog with OK, and that is the only way to get a non-null result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.UI.Controls;

namespace RennoTra.Forms
{
    /// <summary>
    /// Выбор версии надстройки или шаблонов для установки из каталога: версии от новых к старым,
    /// у каждой - описание и кнопка установки. Отмена возвращает null.
    /// </summary>
    public class InstallUpdateDialog : BaseModalForm, IInstallUpdateDialog
    {
        private readonly FlowLayoutPanel _versions = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        /// <summary>
        /// Set only by a version control's callback, and read only when the dialog ends with OK.
        /// </summary>
        private Version _selected;

        public InstallUpdateDialog()
        {
            Controls.Add(_versions);
            Controls.Add(new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom });
            ClientSize = new Size(820, 500);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Установка версии";
        }

        public Version InstallVersion(int excelHwnd, IEnumerable<UpdateCatalogItem> catalog, Version currentVersion)
        {
            using (new FormDisposer(this))
            {
                // The kind of catalog is decided from the first item alone. An AddinCatalogItem
                // means add-in versions; anything else, including an empty catalog, means
                // templates.
                var forAddin = catalog.FirstOrDefault() is AddinCatalogItem;
                Text = forAddin ? "Установка версии надстройки" : "Установка версии шаблонов";
                foreach (var item in catalog.OrderByDescending(v => v.Version))
                {
                    // A null current version is passed on as new Version(), that is 0.0, so the
                    // control always gets a value.
                    var control = new UpdateVersionControl { CurrentVersion = currentVersion ?? new Version(), ForAddin = forAddin };
                    control.UpdateCatalogItem = item;
                    // The width leaves room for the vertical scroll bar plus a 10-pixel margin.
                    // The height is asked from the control only after its catalog item is set.
                    control.Width = _versions.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 10;
                    control.Height = control.GetHeight();
                    control.OnDownloadVersion = version =>
                    {
                        _selected = version;
                        DialogResult = DialogResult.OK;
                    };
                    _versions.Controls.Add(control);
                }

                // In test mode the list is built but nothing is shown, and the result is null.
                if (TestMode)
                    return null;
                var owner = UI.MessageBox.GetOwner(excelHwnd);
                // When no owner window is found for the handle, the dialog is shown without an
                // owner.
                return (owner == null ? ShowDialog() : ShowDialog(owner)) == DialogResult.OK ? _selected : null;
            }
        }
    }
}
