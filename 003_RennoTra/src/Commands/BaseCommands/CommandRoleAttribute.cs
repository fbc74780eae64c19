using System;

namespace RennoTra.Commands.BaseCommands
{
    /// <summary>
    /// Roles a command plays for the documentation of the commands.
    /// </summary>
    public enum CommandRole
    {
        /// <summary>Opens a non-modal form.</summary>
        NonmodalCommand,
        /// <summary>Has settings that the user edits and that are saved with the table.</summary>
        ConfigurableCommand,
        /// <summary>Writes a list into a worksheet table.</summary>
        ListUpdateCommand
    }

    /// <summary>
    /// Marks a command class with the roles it plays.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CommandRoleAttribute : Attribute
    {
        public CommandRoleAttribute(params CommandRole[] roles)
        {
            Roles = roles;
        }

        public CommandRole[] Roles { get; }
    }
}
