/*
 * Holds the engine, market and board names from a lookup, or only an error message when the lookup
 * failed.
 */
using System.Collections.Generic;

namespace RennoTra.Providers
{
    internal class BoardsData
    {
        public BoardsData(string engine, string market, IEnumerable<string> boards)
        {
            Engine = engine;
            Market = market;
            Boards = boards;
        }

        private BoardsData()
        {
        }

        public string Engine { get; set; }
        public string Market { get; set; }
        public IEnumerable<string> Boards { get; set; }
        public string Error { get; set; }

        /// <summary>
        /// Engine, Market and Boards stay null, and only Error is set.
        /// </summary>
        internal static BoardsData FromError(string error)
        {
            return new BoardsData { Error = error };
        }
    }
}
