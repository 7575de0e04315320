/*
 * Thrown, without a message, when picture bytes can't be read or decoded.
 */
using System;

namespace WifiSync.Error {
    class ImageLoadException : ApplicationException {
        public ImageLoadException() {
        }
    }
}
