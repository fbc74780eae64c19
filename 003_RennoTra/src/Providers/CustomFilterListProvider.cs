/*
 * Binds the shared list logic to filter lists. Lists and items are read from the local storage's
 * filter repositories, and items are linked to their list by the FilterList_ROWID column.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using Autofac.Core;
using Common;
using Efir.DataHub.Models.Models;
using RennoTra.Models.Connection;

namespace RennoTra.Providers
{
    public class CustomFilterListProvider : BaseCustomListProvider<FilterList, FilterItem>, ICustomFilterListProvider
    {
        private readonly ILocalStorage _localStorage;
        private readonly IResourceFieldsProvider _resourceProvider;

        /// <summary>
        /// Both dependencies are required, and a null for either throws ArgumentNullException at
        /// construction.
        /// </summary>
        public CustomFilterListProvider(ILocalStorage localStorage, IResourceFieldsProvider resourceProvider)
        {
            _localStorage = localStorage ?? throw new ArgumentNullException(nameof(localStorage));
            _resourceProvider = resourceProvider ?? throw new ArgumentNullException(nameof(_resourceProvider));
        }
        private class PredefinedFilters : Dictionary<CacheType, Dictionary<string, FilterItem[]>>
        {
        }

        /// <summary>
        /// These properties read local storage on every access, so whichever repository the storage
        /// exposes at that moment is used.
        /// </summary>
        protected override IBaseListRepository<FilterList, FilterItem> ListRepository => _localStorage.FilterListRepository;
        protected override IRepository<FilterItem> ListItemRepository => _localStorage.FilterListItemRepository;
        protected override string ForeignKey => nameof(FilterItem.FilterList_ROWID);
    }
}
