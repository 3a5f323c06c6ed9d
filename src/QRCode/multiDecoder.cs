/*
 * Decodes one image with one tDecoder per barcode format, each on its own thread. Two watcher
 * threads built from DecoderThreadHandler race each other: one waits until every decoder has set
 * its empty event, the other until any decoder has set its result event. decode blocks on
 * whichever watcher finishes first and returns either an empty list or the winning decoder's
 * results. All state is static and rebuilt on each decode call, and the setup methods must run in
 * the order decode calls them, since each one fills arrays that the previous one sized or created.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using ZXing;

namespace QRCode
{
    public static class multiDecoder
    {
        /// <summary>
        /// Its Count sizes every per-decoder array, so index i in the event, decoder and thread
        /// arrays always refers to _fmtList[i].
        /// </summary>
        private static List<BarcodeFormat> _fmtList;
        private static ManualResetEvent[] _emptyEvents;
        private static ManualResetEvent[] _resultEvents;
        private static ManualResetEvent[] _ThreadHandlersDoneEvents;
        private static Thread[] _myDecoderThreads;
        private static tDecoder[] _myDecoders;
        private static Thread[] _ThreadHandlers;
        private static DecoderThreadHandler _ResultHandler;
        private static DecoderThreadHandler _EmptyHandler;

        public static void GenFmtList()
        {
            _fmtList = new List<BarcodeFormat>();
            _fmtList.Add(BarcodeFormat.QR_CODE);
            _fmtList.Add(BarcodeFormat.CODE_128);
            _fmtList.Add(BarcodeFormat.CODE_39);
            _fmtList.Add(BarcodeFormat.DATA_MATRIX);
            _fmtList.Add(BarcodeFormat.EAN_13);
            _fmtList.Add(BarcodeFormat.EAN_8);
            _fmtList.Add(BarcodeFormat.ITF);
            _fmtList.Add(BarcodeFormat.PDF_417);
            _fmtList.Add(BarcodeFormat.UPC_A);
            _fmtList.Add(BarcodeFormat.UPC_E);
        }
        public static void initEvents()
        {
            // Only the arrays are allocated here; setupDecoders fills each slot, so it must run
            // afterwards.
            _emptyEvents = new ManualResetEvent[_fmtList.Count];
            _resultEvents = new ManualResetEvent[_fmtList.Count];
            // Slot 0 is set by the all-empty watcher and slot 1 by the any-result watcher, and
            // decode relies on this order when it checks the WaitAny result.
            _ThreadHandlersDoneEvents = new ManualResetEvent[2];
            _ThreadHandlersDoneEvents[0] = new ManualResetEvent(false);
            _ThreadHandlersDoneEvents[1] = new ManualResetEvent(false);
        }
        public static void startDecoderThreads()
        {
            for (int i = 0; i < _myDecoders.Length; i++)
            {
                _myDecoderThreads[i].Start();
            }
        }
        public static void setupDecoderThreads()
        {
            _myDecoderThreads = new Thread[_myDecoders.Length];
            for (int i = 0; i < _myDecoders.Length; i++)
            {
                // Threads are created here but not started, so the watchers can be running before
                // any decoder can set an event.
                _myDecoderThreads[i] = new Thread(_myDecoders[i].decode);
            }
        }
        public static void cleanupThreadHandlerThreads()
        {
            _ThreadHandlers[0].Abort();
            _ThreadHandlers[1].Abort();
            _ThreadHandlers[0] = null;
            _ThreadHandlers[1] = null;
        }
        public static void startThreadHandlerThreads()
        {
            _ThreadHandlers = new Thread[2];
            _EmptyHandler = new DecoderThreadHandler(_emptyEvents, _ThreadHandlersDoneEvents[0]);
            _ResultHandler = new DecoderThreadHandler(_resultEvents, _ThreadHandlersDoneEvents[1]);
            _ThreadHandlers[0] = new Thread(_EmptyHandler.WaitAllEvt);
            _ThreadHandlers[1] = new Thread(_ResultHandler.WaitAnyEvt);
            _ThreadHandlers[0].Start();
            _ThreadHandlers[1].Start();
        }
        public static void setupDecoders(Bitmap img)
        {
            _myDecoders = new tDecoder[_fmtList.Count];
            for (int i = 0; i < _fmtList.Count; i++)
            {
                _emptyEvents[i] = new ManualResetEvent(false);
                _resultEvents[i] = new ManualResetEvent(false);
                // Each decoder gets its own clone of the image, so the decoder threads do not
                // share one Bitmap.
                _myDecoders[i] = new tDecoder((Bitmap)img.Clone(), _fmtList[i], _emptyEvents[i], _resultEvents[i]);
            }
        }
        public static List<Result> getResult()
        {
            // Waits for the any-result watcher. ResultThreadIndex is the index of the decoder that
            // signalled; for example, 0 means the QR_CODE decoder found something.
            _ThreadHandlers[1].Join();
            int tindex = _ResultHandler.ResultThreadIndex;
            cleanupThreadHandlerThreads();
            for (int i = 0; i < _myDecoders.Length; i++)
            {
                if (i != tindex)
                    _myDecoderThreads[i].Abort();
            }
            // Waits for the winning thread to finish before its results list is copied.
            _myDecoderThreads[tindex].Join();

            tDecoder found = _myDecoders[tindex];

            List<Result> ftl= new List<Result>(found.results);

            _myDecoderThreads[tindex].Abort();
            return ftl;
        }
        public static List<Result> decode(Bitmap img)
        {
            GenFmtList();
            initEvents();
            setupDecoders(img);
            setupDecoderThreads();
            startThreadHandlerThreads();
            startDecoderThreads();

            // A return of 0 means every decoder reported nothing before any reported a result, so
            // all decoder threads have already ended and only the watchers need stopping.
            if (WaitHandle.WaitAny(_ThreadHandlersDoneEvents) == 0)
            {
                cleanupThreadHandlerThreads();
                return new List<Result>();
            }
            return getResult();
        }
    }
}
