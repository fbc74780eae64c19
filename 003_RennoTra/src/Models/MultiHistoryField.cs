namespace RennoTra.Models
{
    using System;

    /// <summary>
    /// Tree column for multi-history fields whose display language is chosen when the text is
    /// built.
    /// </summary>
    public class MultiHistoryField : BaseTreeColumns
    {
        private readonly Func<bool> _showRusNames;

        [ProviderIgnore] public int Id { get; set; }
        [ProviderIgnore] public int GroupId { get; set; }

        public MultiHistoryField()
        {
        }
        public MultiHistoryField(Func<bool> showRusNames)
        {
            _showRusNames = showRusNames;
        }

        /// <summary>
        /// Reads the delegate, when one was given, on every call to follow the current language
        /// setting; without it the English name is shown.
        /// </summary>
        public override string ToString()
        {
            return _showRusNames != null && _showRusNames() ? FullNameRus : FullNameEng;
        }
    }
}
