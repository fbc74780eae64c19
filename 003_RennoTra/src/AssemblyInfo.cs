using System.Reflection;

// Version of the add-in: the ribbon, the updates centre and the log-on report it.
[assembly: AssemblyVersion("2.26.218.6")]
[assembly: AssemblyFileVersion("2.26.218.6")]
