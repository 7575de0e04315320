/*
 * Parameterless exception carrying no data; catchers recognise it by type alone.
 */
using System;

namespace WifiSync.Error {
    class MobileIsLockedException : ApplicationException {
        public MobileIsLockedException() {
        }
    }
}
