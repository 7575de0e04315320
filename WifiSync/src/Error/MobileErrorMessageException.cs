/*
 * Exception whose only content is the message handed to its base class.
 */
using System;

namespace WifiSync.Error {
    class MobileErrorMessageException : ApplicationException {
        public MobileErrorMessageException(string message) : base(message) {
        }
    }
}
