/*
 * Pairs an int position with raw XML text, both copied unchanged by JsonParser.
 */
namespace WifiSync.Data
{
    /// <summary>
    /// Gmail連絡先固有のデータ
    /// </summary>
    public class GoogleNative
    {
        public int Position { get; set; }
        public string XML { get; set; } = "";
    }
}
