using System;

namespace RennoTra.Commands
{
    /// <summary>
    /// Describes a command for the documentation: its title and the parameters of its form, each
    /// written as "group: caption", with "*" after a required one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CommandCustomAttribute : Attribute
    {
        public CommandCustomAttribute(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public string[] Parameters { get; set; }
    }
}
