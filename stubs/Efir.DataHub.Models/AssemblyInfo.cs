// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// the file version that the add-in reads as its local models version.
using System.Reflection;

[assembly: AssemblyFileVersion("1.0.0.0")]
