/*
 * Exception type distinct from CommandException but built the same way. Its constructors only
 * forward the message and inner exception.
 */
using System;

namespace RennoTra.Commands
{
    internal class CommandExceptionExpected : Exception
    {
        public CommandExceptionExpected()
        {
        }

        public CommandExceptionExpected(string message) : base(message)
        {
        }

        public CommandExceptionExpected(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
