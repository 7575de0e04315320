/*
 * Parameterless exception carrying no data; catchers recognise it by type alone.
 */
using System;

namespace WifiSync.Error {
    class PausedException : ApplicationException {
        public PausedException() {
        }
    }
}
