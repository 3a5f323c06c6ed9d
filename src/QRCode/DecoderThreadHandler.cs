/*
 * Turns a group of per-decoder events into one signal: one method waits for all of them, the other
 * for any one, and each then sets its done event.
 */
using System.Threading;

namespace QRCode
{
    public class DecoderThreadHandler
    {
        private ManualResetEvent _doneEvent;
        private ManualResetEvent[] _Events;
        public int ResultThreadIndex = -1;

        public DecoderThreadHandler(ManualResetEvent[] Events, ManualResetEvent doneEvent)
        {
            this._Events = Events;
            this._doneEvent = doneEvent;
        }

        public void WaitAllEvt()
        {
            WaitHandle.WaitAll(_Events);
            _doneEvent.Set();
        }

        public void WaitAnyEvt()
        {
            // WaitAny returns the array index of the event that fired, which matches the index of
            // the decoder that set it.
            ResultThreadIndex = WaitHandle.WaitAny(_Events);
            _doneEvent.Set();
        }
    }
}
