/*
 * Thrown by StoreFrontCollection when store front IDs or names, or store item IDs, repeat.
 */
using System;

namespace BrivaRo.Store
{
    public class DuplicateStoreEntryException : Exception
    {
        public DuplicateStoreEntryException(string message = null, Exception inner = null) : base (message, inner)
        {

        }
    }
}
