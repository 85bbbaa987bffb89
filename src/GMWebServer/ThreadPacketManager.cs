/*
 * Collects log and progress messages in a locked list from any thread and applies them to the main
 * form's log grid when ProcessList runs. AddToQueue hands out IDs. An AddToLogWindow message adds
 * a grid row and stores its percentage cell under that ID, and later ProgressUpdate messages with
 * the same ID rewrite that cell. ProcessList touches Windows Forms controls, so it belongs on the
 * thread that owns the form.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

namespace GMWebServer
{
    internal enum eThreadCMD
    {
        AddToLogWindow = 1,
        ProgressUpdate = 2,
    }

    class ThreadPacketManager
    {
        System.Threading.ReaderWriterLock mutex;

        List<ThreadPacket> Pending;
        long MsgHandle;

        Dictionary<long, DataGridViewCell> CellUpdate;

        public ThreadPacketManager()
        {
            mutex = new System.Threading.ReaderWriterLock();
            Pending = new List<ThreadPacket>();
            CellUpdate = new Dictionary<long, DataGridViewCell>();
            MsgHandle = 0;
        }

        /// <summary>
        /// An _ID below zero takes a fresh ID from an atomic counter that starts at 1; pass a
        /// returned ID back with ProgressUpdate to target that row. If the lock is not obtained
        /// within 10000 ms, the exception is swallowed and the packet is lost, but the ID is still
        /// returned.
        /// </summary>
        public long AddToQueue(eThreadCMD _cmd, string _ip, string _text, double _complete, long _ID)
        {
            long TheID = _ID;
            if (_ID < 0)
            {
                TheID = System.Threading.Interlocked.Increment(ref MsgHandle);
            }

            ThreadPacket packet = new ThreadPacket();
            packet.CMD = _cmd;
            packet.ip = _ip;
            packet.Text = _text;
            packet.Completed = _complete;
            packet.ID = TheID;

            try
            {
                mutex.AcquireWriterLock(10000);
                Pending.Add(packet);
                mutex.ReleaseWriterLock();
            }
            catch
            {
            }

            return TheID;
        }

        public long AddToQueue(eThreadCMD _cmd, string _ip, string _text, double _complete)
        {
            return AddToQueue(_cmd, _ip, _text, _complete, -1);
        }

        public void ProcessList()
        {
            try
            {
                mutex.AcquireWriterLock(10000);

                DataGridViewCell cell;
                foreach (ThreadPacket pkt in Pending)
                {
                    switch (pkt.CMD)
                    {
                        case eThreadCMD.AddToLogWindow:
                            // Completed is a fraction: 0.5 gives "50%", with the int cast
                            // truncating any remainder.
                            Program.Form.LogWindow.Rows.Add(pkt.ip, pkt.Text, string.Format("{0}%", (int)(pkt.Completed * 100)));

                            cell = Program.Form.LogWindow.Rows[Program.Form.LogWindow.Rows.Count - 1].Cells[0];
                            Program.Form.LogWindow.CurrentCell = cell;

                            cell = Program.Form.LogWindow.Rows[Program.Form.LogWindow.Rows.Count - 1].Cells[2];
                            // Dictionary.Add throws on an ID that is already present, so each
                            // logged row needs a new ID.
                            CellUpdate.Add(pkt.ID, cell);
                            break;

                        case eThreadCMD.ProgressUpdate:
                            DataGridViewCell upd = null;
                            // A ProgressUpdate whose row has not been logged yet finds no cell and
                            // has no effect.
                            if (CellUpdate.TryGetValue(pkt.ID, out upd))
                            {
                                upd.Value = string.Format("{0}%", (int)(pkt.Completed * 100));
                            }
                            break;
                    }
                }
                // Cleared under the same lock, so packets queued while the list is processed wait
                // for the next call.
                Pending.Clear();

                mutex.ReleaseWriterLock();
            }
            catch
            {
            }
        }
    }
}
