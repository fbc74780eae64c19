/*
 * Keeps a form's bounds and its list's column widths between sessions. FormClosing writes them as
 * JSON to a per-form file, and Load reads the file back. Both handlers run inside
 * SuppressException. The list view is passed as a Func and called when each event fires, and it
 * may return null.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using RennoTra.Models;

namespace RennoTra.UI
{
    /// <summary>
    /// Сохраняет положение, размер формы и ширины колонок ее списка в файл настроек формы
    /// (папка настроек форм, "&lt;имя формы&gt;.json") и восстанавливает их при загрузке; ошибки файла не мешают работе формы.
    /// </summary>
    public static class FormSettingsLoader
    {
        private class FormSettings
        {
            public int Left { get; set; }
            public int Top { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public int[] ColumnWidths { get; set; }
        }

        public static void SubscribeLoader(Form form, Func<ListView> listView)
        {
            form.Load += (s, e) => SystemExtensions.SuppressException(() =>
            {
                var path = GetPath(form);
                if (!File.Exists(path))
                    return;
                var settings = JsonConvert.DeserializeObject<FormSettings>(File.ReadAllText(path));
                // The start position is switched to Manual so that the restored location is used.
                form.StartPosition = FormStartPosition.Manual;
                form.SetBounds(settings.Left, settings.Top, settings.Width, settings.Height);
                var columns = listView()?.Columns;
                // Widths are applied pairwise up to the shorter length. For example, 5 columns
                // with 3 saved widths set the first 3. A missing list or missing widths skip this
                // step.
                for (var i = 0; columns != null && settings.ColumnWidths != null && i < Math.Min(columns.Count, settings.ColumnWidths.Length); i++)
                    columns[i].Width = settings.ColumnWidths[i];
            });
            form.FormClosing += (s, e) => SystemExtensions.SuppressException(() =>
            {
                // Bounds are saved only in the normal state, because minimized or maximized bounds
                // are not the restorable size. In those cases the file keeps its earlier values.
                if (form.WindowState != FormWindowState.Normal)
                    return;
                var settings = new FormSettings
                {
                    Left = form.Left,
                    Top = form.Top,
                    Width = form.Width,
                    Height = form.Height,
                    ColumnWidths = listView()?.Columns.Cast<ColumnHeader>().Select(v => v.Width).ToArray()
                };
                File.WriteAllText(GetPath(form), JsonConvert.SerializeObject(settings));
            });
        }

        /// <summary>
        /// The file is chosen by form.Name, so forms with the same Name share one file.
        /// </summary>
        private static string GetPath(Form form) => EfirContainer.AppFolders.GetFormSettingsFilePath(form.Name);
    }
}
