/*
 * Part of JsonParser that holds a boolean flag, which starts out false when constructed.
 */
namespace WifiSync {
    public partial class JsonParser {
        public JsonParser() {
            AllFieldsFlag = false;
        }
        public bool AllFieldsFlag { get; set; }
    }
}
