/*
 * JSON root of the menu catalog: a version plus item arrays keyed by menu group, read by
 * RibbonMenu.Deserialize and GetVersion.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RennoTra.Models.UI
{
    public class RootMenu
    {
        /// <summary>
        /// Версия.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Меню.
        /// </summary>
        public Dictionary<string, RibbonMenu[]> Menu { get; set; }
    }
}
