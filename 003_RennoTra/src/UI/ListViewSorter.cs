using System.Collections;
using System.Windows.Forms;

namespace RennoTra.UI
{
    /// <summary>
    /// Compares ListView rows by the text of the SortColumn sub-item, ignoring case. Order sets the
    /// direction.
    /// </summary>
    public class ListViewSorter : IComparer
    {
        public int SortColumn { get; set; }
        public SortOrder Order { get; set; }
        private CaseInsensitiveComparer _comparer = new CaseInsensitiveComparer();
        public int Compare(object x, object y)
        {
            // Получаем объекты для сравнения.
            var itemX = (ListViewItem)x;
            var itemY = (ListViewItem)y;

            // Может получиться, что элемент не может быть найден
            // при многопоточном использовании.
            if (itemX.SubItems.Count < SortColumn + 1 || itemY.SubItems.Count < SortColumn + 1)
                return 0;

            // Получаем значения, по которым будет проводиться сортировка.
            var itemText1 = itemX.SubItems[SortColumn].Text;
            var itemText2 = itemY.SubItems[SortColumn].Text;

            // Сравниваем элементы с помощью CaseInsensitiveComparer.
            int result = _comparer.Compare(itemText1, itemText2);

            if (Order == SortOrder.Ascending) return result;
            if (Order == SortOrder.Descending) return -result;

            // With SortOrder.None every pair compares equal, so a sort leaves no defined order.
            return 0;
        }
    }
}
