/*
 * Exception type for command failures. Its three constructors only forward the message and inner
 * exception to Exception.
 */
using System;

namespace RennoTra.Commands
{
    internal class CommandException : Exception
    {
        public CommandException()
        {
        }

        public CommandException(string message) : base(message)
        {
        }

        public CommandException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
