using System;

namespace Zenvator.BalloonLogger.SignatureLib
{
    /// <summary>
    /// Represents verification error.
    /// </summary>
    public class VerifierException : Exception
    {
        /// <summary>
        /// Instantiates VerifierException.
        /// </summary>
        public VerifierException()
            : base()
        { }

        /// <summary>
        /// Instantiates VerifierException with given message.
        /// </summary>
        /// <param name="message">Error message.</param>
        public VerifierException(string message)
            : base(message)
        { }
    }
}
