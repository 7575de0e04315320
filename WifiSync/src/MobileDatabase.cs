/*
 * Describes a mobile-side database: an id, a processing flag and its platform. All three are fixed
 * by the constructor and can only be read from outside.
 */
namespace WifiSync {
    public class MobileDatabase {
        public MobileDatabase(string id, bool processing, MobilePlatform platform) {
            this.Id = id;
            this.Processing = processing;
            this.Platform = platform;
        }

        public string Id { get; private set; }

        public bool Processing { get; private set; }

        public MobilePlatform Platform { get; private set; }
    }
}
