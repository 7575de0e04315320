/*
 * Converts between byte payloads and sync data. A card travels as one text header line of three
 * space-separated byte counts, then the card JSON, then optional front and back image bytes; a
 * sync list is plain JSON. ConvertCardImages parses and validates that layout and ConvertCard
 * writes it. Both use the same JsonParser and WSUtils text conversion, so ConvertCard output reads
 * back through ConvertCardImages.
 */
using System;
using System.IO;
using WifiSync.Data;
using WifiSync.Log;
using System.Security.Cryptography;
using Ionic.Zlib;

namespace WifiSync
{
    /// <summary>
    /// main converter between wifisync and byte
    /// </summary>
    public class WSConverter
    {
        /// <summary>
        /// Shared by all three conversions; every JSON step goes through this one instance.
        /// </summary>
        JsonParser parser = new JsonParser();

        public CardImages ConvertCardImages(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            MemoryStream first = new MemoryStream();
            byte[] buf;
            int pos;
            // Reads one byte at a time until a newline or the end of data, collecting the header;
            // the newline is consumed, leaving the stream at the first JSON byte.
            while (true)
            {
                buf = new byte[1];
                pos = stream.Read(buf, 0, buf.Length);
                if (pos == 0 || buf[0] == '\n')
                {
                    break;
                }
                first.Write(buf, 0, buf.Length);
            }
            string firstLine = WSUtils.ToString(first.ToArray());
            // Example: header "120 0 3500" means 120 bytes of card JSON, no front image and a
            // 3500-byte back image.
            string[] headers = firstLine.Split(' ');
            if(headers.Length != 3)
            {
                throw new ApplicationException("不正なヘッダーです。");
            }
            int headerDataLen, headerFrontImageLen, headerBackImageLen;
            if (!int.TryParse(headers[0], out headerDataLen)
                || !int.TryParse(headers[1], out headerFrontImageLen)
                || !int.TryParse(headers[2], out headerBackImageLen) )
            {
                throw new ApplicationException("ヘッダーの構成要素が数字ではありません。");
            }
            if(headerDataLen <= 0)
            {
                throw new ApplicationException("名刺データがありません");
            }
            if (headerFrontImageLen < 0 || headerBackImageLen < 0)
            {
                throw new ApplicationException("画像サイズが不正です。");
            }
            long remaining = stream.Length - stream.Position;
            // Widening to long keeps the sum of three large ints from overflowing; with 120+0+3500
            // at least 3620 bytes must follow the newline, and any extra trailing bytes are
            // ignored.
            if ((long)headerDataLen + headerFrontImageLen + headerBackImageLen > remaining)
            {
                throw new ApplicationException("データサイズが不正です。");
            }

            byte[] cardBuf = new byte[headerDataLen];
            stream.Read(cardBuf, 0, cardBuf.Length);
            string cardJson = WSUtils.ToString(cardBuf);
            Card card = parser.ToCard(cardJson);
            byte[] frontImage = null;
            // A zero length leaves the image null rather than an empty array.
            if (headerFrontImageLen >= 1)
            {
                frontImage = new byte[headerFrontImageLen];
                stream.Read(frontImage, 0, frontImage.Length);
            }
            byte[] backImage = null;
            if (headerBackImageLen >= 1)
            {
                backImage = new byte[headerBackImageLen];
                stream.Read(backImage, 0, backImage.Length);
            }
            return new CardImages(card, frontImage, backImage);
        }

        public byte[] ConvertCard(Card card, byte[] front, byte[] back)
        {
            string json = parser.ToJson(card);
            byte[] jsonBuf = WSUtils.ToBytes(json);

            int headerFrontImageLen = 0;
            int headerBackImageLen = 0;
            // A null image is declared as length 0 and nothing is written for it, which the reader
            // turns back into null.
            if (front != null)
            {
                headerFrontImageLen = front.Length;
            }
            if(back != null)
            {
                headerBackImageLen = back.Length;
            }

            // The first count is the encoded byte length, not the string length, matching how the
            // reader slices bytes.
            string firstLine = $"{jsonBuf.Length} {headerFrontImageLen} {headerBackImageLen}";
            Console.WriteLine(firstLine);

            MemoryStream stream = new MemoryStream();

            byte[] firstLineBuf = WSUtils.ToBytes(firstLine);

            stream.Write(firstLineBuf, 0, firstLineBuf.Length);
            stream.WriteByte((byte)'\n');
            stream.Write(jsonBuf, 0, jsonBuf.Length);
            if (front != null)
            {
                stream.Write(front, 0, front.Length);
            }
            if(back != null)
            {
                stream.Write(back, 0, back.Length);
            }
            return stream.ToArray();
        }

        public SyncList ConvertSyncList(byte[] data)
        {
            // Unlike card payloads, a sync list has no header: the whole buffer is one JSON
            // document.
            string cardJson = WSUtils.ToString(data);
            return parser.ToSyncList(cardJson);
        }

    }
}
