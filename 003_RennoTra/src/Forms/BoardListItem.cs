/*
 * Holds a board id, a NameRus label and Hidden/Checked flags; ToString shows them as "(id)", then
 * a tab, then the name.
 */
using RennoTra.Caches;

namespace RennoTra.Forms
{
    class BoardListItem
    {
        public string BoardId { get; set; }

        public string NameRus { get; set; }

        public bool Hidden { get; set; }

        public bool Checked { get; set; }

        public BoardListItem(string boardId, string name)
        {
            BoardId = boardId;
            NameRus = name;
        }

        public override string ToString() => $"({BoardId})\t{NameRus}";
    }
}
