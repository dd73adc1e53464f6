/*
 * Runs keystroke notifications one at a time on a single BackgroundWorker. HandleKeystroke starts
 * the worker with a (control id, start flag) pair when it is idle and queues the pair when it is
 * busy. When a run completes, the completion handler dequeues the next pair and starts the worker
 * again, so queued pairs run in arrival order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace TaltaRel
{
    public static class AnalyticsProcessor
    {
        static BackgroundWorker keyPressWorker;
        /// <summary>
        /// A worker assigned here does not get the DoWork and completion handlers that the static
        /// constructor attaches.
        /// </summary>
        public static BackgroundWorker KeyPressWorker
        {
            get { return keyPressWorker; }
            set { keyPressWorker = value; }
        }

        static Queue<Tuple<int, bool>> keystrokeQueue;
        public static Queue<Tuple<int, bool>> KeystrokeQueue
        {
            get { return keystrokeQueue; }
            set { keystrokeQueue = value; }
        }
        static AnalyticsProcessor()
        {
            keystrokeQueue = new Queue<Tuple<int, bool>>();
            keyPressWorker = new BackgroundWorker();
            keyPressWorker.WorkerSupportsCancellation = false;
            keyPressWorker.WorkerReportsProgress = false;
            keyPressWorker.DoWork += KeyPressWorker_DoWork;
            keyPressWorker.RunWorkerCompleted += KeyPressWorker_RunWorkerCompleted;
        }

        private static void KeyPressWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Dequeue throws on an empty queue, hence the count check.
            if (keystrokeQueue.Count > 0)
                keyPressWorker.RunWorkerAsync(keystrokeQueue.Dequeue());
         
        }

        private static void KeyPressWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Tuple<int, bool> tup = e.Argument as Tuple<int, bool>;
            int controlId = tup.Item1;
            bool isStart = tup.Item2;
            // Each run holds the worker busy for five seconds, so three calls in quick succession
            // run at about 0, 5 and 10 seconds.
            Thread.Sleep(5000);
        }

        /// <summary>
        /// A call made while the worker is idle starts it with this keystroke; calls arriving while
        /// IsBusy is true are queued.
        /// </summary>
        public static void HandleKeystroke(int controlID, bool isStart)
        {
            var tuple = new Tuple<int, bool>(controlID, isStart);
            if (keyPressWorker.IsBusy)
            {
                keystrokeQueue.Enqueue(tuple);
            }
            else
            {
                keyPressWorker.RunWorkerAsync(tuple);
            }
        }
    }

}
