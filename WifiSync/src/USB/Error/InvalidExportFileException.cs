/*
 * An exception type that only forwards a caller-supplied message to its base.
 */
using System;

namespace WifiSync.USB.Error
{
    internal class InvalidExportFileException : ApplicationException
    {
        public InvalidExportFileException(string message)
            : base(message)
        {
        }
    }
}
