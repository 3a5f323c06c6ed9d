/*
 * Renders a string as a QR code bitmap. The overloads fill in a default size and error-correction
 * level, and all of them end in one method that encodes with ZXing and paints each module black or
 * white, pixel by pixel.
 */
using System.Drawing;
using ZXing;
using ZXing.Common;
using System.Collections.Generic;
using ZXing.QrCode.Internal;


namespace QRCode
{
    class tEncoder
    {
        private string _data;
        private IDictionary<EncodeHintType, object> _HINTS;

        public tEncoder(string data)
        {
            _data = data;
        }
        public Bitmap encode()
        {
            // Defaults to a 130-pixel square, and the next overload then picks error-correction
            // level M.
            return encode(130);
        }
        public Bitmap encode(int dim)
        {
            return encode(dim, ErrorCorrectionLevel.M);
        }
        public Bitmap encode(int dim, ErrorCorrectionLevel ECL)
        {
            return encode(dim, dim, ECL);
        }
        public Bitmap encode(int width, int height, ErrorCorrectionLevel ECL)
        {
            // The hints are rebuilt on each call, so an earlier call's level never carries over.
            _HINTS = new Dictionary<EncodeHintType, object>();
            _HINTS.Add(EncodeHintType.ERROR_CORRECTION, ECL);

            MultiFormatWriter writerMulti = new MultiFormatWriter();
            BitMatrix bm = writerMulti.encode(_data, BarcodeFormat.QR_CODE, width, height, _HINTS);

            // The image takes its size from the matrix rather than from the requested width and
            // height.
            Bitmap img = new Bitmap(bm.Width, bm.Height);
            for (int y = 0; y < bm.Height; y++)
            {
                for (int x = 0; x < bm.Width; x++)
                {
                    // A set bit is a dark module and becomes black; every other pixel becomes
                    // white.
                    if (!bm[x, y])
                    {
                        img.SetPixel(x, y, Color.White);
                    }
                    else
                    {
                        img.SetPixel(x, y, Color.Black);
                    }
                }
            }
            return img;
        }
    }
}
