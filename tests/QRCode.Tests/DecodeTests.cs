/*
 * Round-trips barcodes through the decoders under test: images drawn by tEncoder or ZXing's
 * BarcodeWriter go to multiDecoder.decode, a tDecoder or ZXing's BarcodeReader, and the tests
 * compare decoded text, format, image size and error-correction metadata. Each test builds its own
 * images, so no state is shared between them.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using Xunit;
using ZXing;
using ZXing.QrCode.Internal;

namespace QRCode.Tests
{
    public class DecodeTests
    {
        /// <summary>
        /// Renders the text in the given format on a 300 by 120 bitmap, used for the 1D cases.
        /// </summary>
        private static Bitmap Draw(BarcodeFormat format, string text)
        {
            BarcodeWriter writer = new BarcodeWriter { Format = format };
            writer.Options.Width = 300;
            writer.Options.Height = 120;
            return writer.Write(text);
        }

        [Fact]
        public void DecodesTheQrCodeThatTheEncoderDraws()
        {
            Bitmap img = new tEncoder("hello qr").encode();

            Assert.Equal(new[] { "hello qr" }, multiDecoder.decode(img).Select(r => r.Text));

            // A 1500-character payload checks that long text also round-trips, not only a small
            // symbol.
            string longText = new string('x', 1500);
            Assert.Equal(new[] { longText }, multiDecoder.decode(new tEncoder(longText).encode()).Select(r => r.Text));
        }

        [Fact]
        public void EncodesAtTheGivenSizeAndLevelForAnyReader()
        {
            Bitmap img = new tEncoder("size and level").encode(200, ErrorCorrectionLevel.H);

            Assert.Equal(new Size(200, 200), img.Size);
            Result r = new BarcodeReader().Decode(img);
            Assert.Equal("size and level", r.Text);
            // The metadata value must equal the level's name string, hence the ToString
            // comparison.
            Assert.Equal(ErrorCorrectionLevel.H.ToString(), r.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL]);
        }

        [Fact]
        public void DecodesA1DCodeThroughItsOwnThread()
        {
            Result r = Assert.Single(multiDecoder.decode(Draw(BarcodeFormat.CODE_128, "Code 128")));

            Assert.Equal("Code 128", r.Text);
            Assert.Equal(BarcodeFormat.CODE_128, r.BarcodeFormat);
        }

        [Fact]
        public void ADecoderThreadReadsOnlyItsOwnFormat()
        {
            ManualResetEvent empty = new ManualResetEvent(false), found = new ManualResetEvent(false);
            tDecoder decoder = new tDecoder(Draw(BarcodeFormat.CODE_128, "Code 128"), BarcodeFormat.QR_CODE, empty, found);

            decoder.decode();

            Assert.Empty(decoder.results);
            // WaitOne(0) reads each event's state without blocking: after decode returns, empty
            // must be set and found unset.
            Assert.True(empty.WaitOne(0));
            Assert.False(found.WaitOne(0));
        }

        [Fact]
        public void AnImageWithTwoQrCodesGivesBoth()
        {
            Bitmap img = new Bitmap(300, 150);
            using (Graphics g = Graphics.FromImage(img))
            {
                g.Clear(Color.White);
                // At 150 pixels each code fills one half of the 300 by 150 canvas, placed side by
                // side.
                g.DrawImage(new tEncoder("first").encode(150), 0, 0);
                g.DrawImage(new tEncoder("second").encode(150), 150, 0);
            }

            // OrderBy makes the check independent of the order in which results come back.
            Assert.Equal(new[] { "first", "second" }, multiDecoder.decode(img).Select(r => r.Text).OrderBy(t => t));
        }

        [Fact]
        public void AnImageWithoutACodeGivesAnEmptyList()
        {
            Bitmap img = new Bitmap(200, 200);
            using (Graphics g = Graphics.FromImage(img))
                g.Clear(Color.White);

            Assert.Empty(multiDecoder.decode(img));
        }
    }
}
