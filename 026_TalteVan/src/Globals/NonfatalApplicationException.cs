/*
 * Defines a serializable exception type whose constructors pass an optional message and inner
 * exception straight to the base Exception constructors.
 */
using System;

namespace TalteVan.Globals
{
    [Serializable]
    public class NonfatalApplicationException : Exception
    {
        public NonfatalApplicationException()
        {
        }

        public NonfatalApplicationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The second argument becomes InnerException, so the causing exception stays attached to
        /// this one.
        /// </summary>
        public NonfatalApplicationException(string message, Exception interException)
            : base(message, interException)
        {
        }
    }

}
