using System.Drawing;
using com.google.zxing;
using com.google.zxing.common;
using System.Collections;
using com.google.zxing.qrcode.decoder;


namespace QRCode
{
    class tEncoder
    {
        private string _data;
        private Hashtable _HINTS;

        public tEncoder(string data)
        {
            _data = data;
        }
        public Bitmap encode()
        {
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
            _HINTS = new System.Collections.Hashtable();
            _HINTS.Add(EncodeHintType.ERROR_CORRECTION, ECL);

            MultiFormatWriter writerMulti = new MultiFormatWriter();
            ByteMatrix bm = writerMulti.encode(_data, BarcodeFormat.QR_CODE, width, height, _HINTS);

            Bitmap img = new Bitmap(width, height);
            for (int x = 0; x < bm.Height; x++)
            {
                for (int q = 0; q < bm.Width; q++)
                {
                    if (bm.get_Renamed(q, x) == -1)
                    {
                        img.SetPixel(q, x, Color.White);
                    }
                    else
                    {
                        img.SetPixel(q, x, Color.Black);
                    }
                }
            }
            return img;
        }
    }
}
