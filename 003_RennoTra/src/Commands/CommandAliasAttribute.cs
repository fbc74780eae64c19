using System;

namespace RennoTra.Commands
{
    /// <summary>
    /// Other names under which a command is known, for search in the documentation and the
    /// dictionary of commands.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CommandAliasAttribute : Attribute
    {
        public CommandAliasAttribute(params string[] aliases)
        {
            Aliases = aliases;
        }

        public string[] Aliases { get; }
    }
}
