/*
 * Default logging settings shaped like a Serilog configuration section: Verbose as the minimum
 * level, RennoTra in Using, and one LogConsole sink limited to Information and above.
 */
namespace RennoTra.Models;
public class Serilog
{
    public string MinimumLevel { get; set; } = "Verbose";
    public string[] Using { get; set; } = ["RennoTra"];
    public SerilogWriteTo[] WriteTo { get; set; } = [new SerilogWriteTo()];
}

public class SerilogWriteTo
{
    public string Name { get; set; } = "LogConsole";
    public SerilogArgs Args { get; set; } = new SerilogArgs();
}

public class SerilogArgs
{
    public string restrictedToMinimumLevel { get; set; } = "Information";
}
