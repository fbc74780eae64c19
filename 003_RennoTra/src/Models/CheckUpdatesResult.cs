/*
 * Carries an update-check outcome: status, current version, installer path and two page URIs.
 */
namespace RennoTra.Models;

public class CheckUpdatesResult
{
    public string Status { get; set; }

    public string CurrentVersion { get; set; }

    public string InstallerPath { get; set; }

    public string ProductPageUri { get; set; }

    public string VersionPageUri { get; set; }
}
