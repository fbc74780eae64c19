/*
 * Add-in host contract: template, model and own versions, the host window handle and the folder
 * layout. It also runs a command from its form and controller types, clears caches (all of them by
 * default) and marks download start and end.
 */
using RennoTra.Caches;
using RennoTra.Models.Connection;
using RennoTra.Ribbon;
using System;

namespace RennoTra
{
    public interface IEfirAddin
    {
        Version TemplatesVersion { get; }
        string LocalModelsVersion { get; }
        string ServerModelVersion { get; }
        int ExcelHwnd { get; }
        Version Version { get; }
        void RunCommand((Type frm, Type ctrl) commandTypes);
        AppFolders AppFolders { get; }
        void ClearCaches(CacheType cacheType = CacheType.All);
        void BeginDownload(UpdatesCenterState updatesCenterState);
        void EndDownload();
    }
}
