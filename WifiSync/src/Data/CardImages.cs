/*
 * Bundles a card with its front and back picture bytes, set once by the constructor; nothing
 * checks the arguments, so any of them may be null.
 */
namespace WifiSync.Data
{
    /// <summary>
    /// 名刺と表裏の画像
    /// </summary>
    public class CardImages
    {
        public CardImages(Card card, byte[] front, byte[] back)
        {
            Card = card;
            Front = front;
            Back = back;
        }

        public Card Card { get; private set; }

        public byte[] Front { get; private set; }

        public byte[] Back { get; private set; }
    }
}
