/*
 * Enumerates the two mobile platforms, iOS and Android.
 */
using Ionic.Zlib;
using ObroLor.Log;
using System.Runtime.Serialization.Json;
using WifiSync.Data;
using WifiSync.Log;

namespace WifiSync
{
    public enum MobilePlatform
    {
        IOS,
        Android,
    }
}
