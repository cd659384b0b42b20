/*
 * Exception type for installer failures, offering the standard empty, message and inner-exception
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Meldaren.Common.Installer
{
    [Serializable]
    public class InstallerException : Exception
    {
        public InstallerException()
        {
        }

        public InstallerException(string message)
            : base(message)
        {
        }

        public InstallerException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Used when the exception is deserialized, which the Serializable attribute needs to work.
        /// </summary>
        protected InstallerException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
