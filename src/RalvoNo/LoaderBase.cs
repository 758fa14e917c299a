/*
 * Opening calls PosponedOpening at once only when GetWaitingTime, which is zero unless overridden,
 * is zero; any nonzero wait, even a negative one, makes Opening return without calling it.
 */
using System;

namespace RalvoNo
    {
    public abstract class LoaderBase : Section {
        protected sealed override void Opening() {
            if(Math.Abs(GetWaitingTime().TotalMilliseconds) > 0) {
                return;	
            }
            PosponedOpening();
        }
        protected abstract void PosponedOpening();
        protected virtual TimeSpan GetWaitingTime() {
            return new TimeSpan(0, 0, 0, 0, 0);
        }
    }
}
