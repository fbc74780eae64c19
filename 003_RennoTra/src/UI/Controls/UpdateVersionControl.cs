/*
 * Shows one catalog version: a group box header with its version string and an installed or newer
 * marker, its description, and a button that passes the item's version to OnDownloadVersion.
 * CurrentVersion and ForAddin must be set before UpdateCatalogItem, since the setter reads them
 * for the marker and tooltip.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using RennoTra.Models;

namespace RennoTra.UI.Controls
{
    public partial class UpdateVersionControl: UserControl
    {
        public delegate void DownloadVersion(Version version);

        public DownloadVersion OnDownloadVersion;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Version CurrentVersion { get; set; } = new Version();

        public UpdateVersionControl()
        {
            InitializeComponent();

            // With no item set, subscribers receive a null version.
            cmdDownload.Click += (s, e) => OnDownloadVersion?.Invoke(_updateCatalogItem?.Version);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ForAddin { get; set; }

        UpdateCatalogItem _updateCatalogItem;
        bool _installed;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UpdateCatalogItem UpdateCatalogItem
        {
            get => _updateCatalogItem;
            set
            {
                // Installed wins over newer; e.g. current 1.2 and item 1.3 gives " (новее)", item
                // 1.2 gives " (установлена)", and an older item gives null.
                string VersionComment()
                {
                    if (_installed)
                        return " (установлена)";
                    if (value.Version > CurrentVersion && CurrentVersion != new Version())
                        return " (новее)";
                    return null;
                }

                _updateCatalogItem = value;
                // A null item is stored, but the labels keep their old text.
                if (value == null) return;

                _installed = CurrentVersion == value.Version;

                var objectsLabel = ForAddin ? "надстройки" : "шаблонов";
                toolTip1.SetToolTip(cmdDownload, _installed ? "Переустановить текущую версию " + objectsLabel : "Установить новую версию " + objectsLabel);

                gbVersion.Text = value.Version.GetVersionString() + VersionComment();
                txtDescr.Text = value.Description;

                if (!_installed) return;

                var boldFont = new Font(gbVersion.Font, FontStyle.Bold);
                // The regular font is taken before the group box turns bold and set explicitly, so
                // the description does not take the header's bold font.
                var regularFont = new Font(txtDescr.Font, FontStyle.Regular);

                gbVersion.Font = boldFont;
                txtDescr.Font = regularFont;
            }
        }

        /// <summary>
        /// With the designer sizes this is 100 + 26 + 15 = 141 pixels.
        /// </summary>
        public int GetHeight() => cmdDownload.Height + cmdDownload.Top + 15;
    }
}
