/*
 * Serializable exception for persistence errors, with the usual empty, message and
 * message-plus-inner constructors and no members of its own.
 */
using System;

namespace TalteVan.Globals.Persistence
{
    [Serializable]
    public class PersistenceException : Exception
    {
        public PersistenceException() { }

        public PersistenceException(string message) : base(message) { }

        public PersistenceException(string message, Exception interException) : base(message, interException) { }
    }
}
