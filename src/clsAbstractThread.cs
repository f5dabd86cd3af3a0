/*
 * Base class for background jobs that report progress through start, status and end events, each
 * carrying a clsProgressEvent. A subclass puts its work in doRun and raises the events through the
 * protected On methods. The start and end raisers stamp StartTime and EndTime on the event and set
 * the shared IsEndThread and CancelFlg flags.
 */
using System;

namespace mm60PlgSv連合会取り込み
{
    internal abstract class clsAbstractThread
    {
        public delegate void StartEventHandler(object sender, clsProgressEvent e);
        private StartEventHandler processStartEvent;
        protected virtual void OnProcessStart(clsProgressEvent e)
        {
            // Flags are reset and StartTime is set only when at least one handler is subscribed;
            // with none subscribed, the call does nothing.
            if (processStartEvent != null)
            {
                CancelFlg = false;
                IsEndThread = false;
                e.StartTime = DateTime.Now;
                processStartEvent(this, e);
            }
        }
        public event StartEventHandler processStart
        {
            add { processStartEvent += value; }
            remove { processStartEvent -= value; }
        }

        //デリゲート定義（ハンドラの型を明示する）
        public delegate void StatusEventHandler(object sender, clsProgressEvent e);
        //イベントを定義する（発生する状況を説明する）
        private StatusEventHandler processStatusEvent;
        protected virtual void OnProcessStatus(clsProgressEvent e)
        {
            if (processStatusEvent != null)
            {
                processStatusEvent(this, e);
            }
        }
        public event StatusEventHandler processStatus
        {
            add { processStatusEvent += value; }
            remove { processStatusEvent -= value; }
        }

        public delegate void EndEventHandler(object sender, clsProgressEvent e);
        private EndEventHandler processEndEvent;
        protected virtual void OnProcessEnd(clsProgressEvent e)
        {
            // EndTime is stamped before the handlers run so they can read it, and IsEndThread
            // turns true only after every handler has returned.
            if (processEndEvent != null)
            {
                e.EndTime = DateTime.Now;
                processEndEvent(this, e);
                IsEndThread = true;
            }
        }
        public event EndEventHandler processEnd
        {
            add { processEndEvent += value; }
            remove { processEndEvent -= value; }
        }

        /// <summary>
        /// Starts true, so a job whose start event was never raised reads as ended.
        /// </summary>
        public bool IsEndThread = true;
        public bool CancelFlg = false;

        public abstract void doRun();

    }
}
