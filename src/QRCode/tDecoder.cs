/*
 * Decodes one image for one barcode format on a worker thread. The constructor converts the bitmap
 * to a luminance source and builds hints that restrict the reader to that format. decode then
 * tries a fixed series of strategies, each only while nothing has been found yet, and collects any
 * results in a public list. When it finishes, it sets exactly one of two events, the result event
 * or the empty event. Failures are caught and stored as messages, so one strategy failing never
 * stops the next from running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading;
using ZXing;
using ZXing.Common;

namespace QRCode
{
    class tDecoder
    {
        private ManualResetEvent _emptyEvent;
        private ManualResetEvent _resultsEvent;
        /// <summary>
        /// These hints are shared by every attempt. POSSIBLE_FORMATS holds a one-element list, so
        /// each instance looks for a single format only.
        /// </summary>
        private IDictionary<DecodeHintType, object> _HINTS;
        private Reader _reader;
        /// <summary>
        /// Public because multiDecoder copies this list once the decoding thread has ended.
        /// </summary>
        public List<Result> results;
        private List<String> _errors;
        private LuminanceSource _lsrc;
        private void init()
        {
            _errors = new List<String>();
            _reader = new MultiFormatReader();
            results = new List<Result>();
            _HINTS = new Dictionary<DecodeHintType, object>();
        }
        private void lmImage(Bitmap bmImage)
        {
            _lsrc = new BitmapLuminanceSource(bmImage);
        }
        private void MultiDecode(BinaryBitmap bbmap)
        {
            try
            {
                // Wraps the same reader so that several barcodes of the format can be found in one
                // image.
                ZXing.Multi.MultipleBarcodeReader mbr =
                        new ZXing.Multi.GenericMultipleBarcodeReader(_reader);
                Result[] rsl = mbr.decodeMultiple(bbmap, _HINTS);
                if (rsl != null)
                {
                    results.AddRange(rsl.ToList<Result>());
                }
            }
            catch (ReaderException ex)
            {
                // The message is stored instead of rethrown, so decode goes on to its next
                // strategy.
                _errors.Add(ex.Message);
            }
            catch (Exception ex)
            {
                _errors.Add(ex.Message);
            }
        }
        private void SingleDecode(BinaryBitmap bbmap)
        {
            try
            {
                Result rsl = _reader.decode(bbmap, _HINTS);
                if (rsl != null)
                {
                    results.Add(rsl);
                }
            }
            catch (ReaderException ex)
            {
                _errors.Add(ex.Message);
            }
            catch (Exception ex)
            {
                _errors.Add(ex.Message);
            }
        }
        private void PureDecode(BinaryBitmap bbmap)
        {
            try
            {
                // This is the same call as in SingleDecode; it behaves differently only because
                // decode adds the PURE_BARCODE hint before calling it.
                Result rsl = _reader.decode(bbmap, _HINTS);
                if (rsl != null)
                {
                    results.Add(rsl);
                }
            }
            catch (ReaderException ex)
            {
                _errors.Add(ex.Message);
            }
            catch (Exception ex)
            {
                _errors.Add(ex.Message);
            }
        }
        /// <summary>
        /// Decodes with TRY_HARDER turned on by default.
        /// </summary>
        public tDecoder(Bitmap bmImage, BarcodeFormat MyFormat, ManualResetEvent emptyEvent, ManualResetEvent resultsEvent)
        {
            constructor(bmImage, MyFormat, emptyEvent, resultsEvent, true);
        }
        public tDecoder(Bitmap bmImage, BarcodeFormat MyFormat, ManualResetEvent emptyEvent, ManualResetEvent resultsEvent, bool tryhard)
        {
            constructor(bmImage, MyFormat, emptyEvent, resultsEvent, tryhard);
        }
        private void constructor(Bitmap bmImage, BarcodeFormat MyFormat, ManualResetEvent emptyEvent, ManualResetEvent resultsEvent, bool tryhard)
        {
            _emptyEvent = emptyEvent;
            _resultsEvent = resultsEvent;
            init();
            lmImage(bmImage);
            List<BarcodeFormat> ar = new List<BarcodeFormat>();
            ar.Add(MyFormat);
            if (tryhard)
            {
                _HINTS.Add(DecodeHintType.TRY_HARDER, true);
            }
            _HINTS.Add(DecodeHintType.POSSIBLE_FORMATS, ar);
        }
        public void decode()
        {
            // The order is multi-barcode, then single, then pure decoding, and each tries the
            // global-histogram binarizer before the hybrid one. The first step that adds a result
            // skips all the later steps.
            if (results.Count == 0)
                MultiDecode(new BinaryBitmap(new GlobalHistogramBinarizer(this._lsrc)));
            if (results.Count == 0)
                MultiDecode(new BinaryBitmap(new HybridBinarizer(this._lsrc)));
            if (results.Count == 0)
                SingleDecode(new BinaryBitmap(new GlobalHistogramBinarizer(this._lsrc)));
            if (results.Count == 0)
                SingleDecode(new BinaryBitmap(new HybridBinarizer(this._lsrc)));
            // Added at this point so that only the last two attempts decode the image as if it
            // held nothing but the barcode.
            _HINTS.Add(DecodeHintType.PURE_BARCODE, true);
            if (results.Count == 0)
                PureDecode(new BinaryBitmap(new GlobalHistogramBinarizer(this._lsrc)));
            if (results.Count == 0)
                PureDecode(new BinaryBitmap(new HybridBinarizer(this._lsrc)));
            // Exactly one event is set, so either the all-empty watcher or the any-result watcher
            // in multiDecoder can complete.
            if (results.Count != 0)
                this._resultsEvent.Set();
            if (results.Count == 0)
                this._emptyEvent.Set();
        }
    }
}
