/*
 * Update dialog that takes the update catalog and the current version and returns a Version.
 */
using System;
using System.Collections.Generic;

namespace RennoTra.Forms
{
    public interface IInstallUpdateDialog : IForm
    {
        Version InstallVersion(int excelHwnd, IEnumerable<Models.UpdateCatalogItem> catalog, Version currentVersion);
    }
}
