/*
 * Constructing this command opens the configured documentation address through Process.Start; it
 * has no other members.
 */
using System.Diagnostics;
using RennoTra.Models;

namespace RennoTra.Commands.HelpHandler
{
    internal class Help : INonbindableCommand
    {
        public Help(IAppSettings settings)
        {
            Process.Start(settings.DocumentationBaseUrl);
        }
    }
}
