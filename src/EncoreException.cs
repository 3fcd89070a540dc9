/*
 * Exception type carrying only a message, thrown by the library.
 */
using System;

namespace Encore.CoreExceptions
{
    public class EncoreException : Exception
    {
        public EncoreException(string message) : base(message)
        {
        }
    }
}
