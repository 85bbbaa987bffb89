/*
 * Queues one log row and two progress updates on a ThreadPacketManager, then checks what
 * ProcessList writes into Program.Form's grid.
 */
using GMWebServer;
using Xunit;

namespace GMWebServer.Tests
{
    public class ServerFormTests
    {
        [Fact]
        public void ProcessListAddsRowsAndUpdatesTheirProgress()
        {
            // The rows are read back from Program.Form.LogWindow, so the form has to exist before
            // ProcessList runs.
            Program.Form = new ServerForm();
            ThreadPacketManager manager = new ThreadPacketManager();

            long id = manager.AddToQueue(eThreadCMD.AddToLogWindow, "127.0.0.9", "/page.html", 0);
            manager.AddToQueue(eThreadCMD.ProgressUpdate, null, null, 0.456, id);
            // An id matching no row adds nothing, so the count stays 1; 0.456 shows as 45%, so the
            // fraction is cut, not rounded.
            manager.AddToQueue(eThreadCMD.ProgressUpdate, null, null, 1.0, id + 100);
            manager.ProcessList();

            Assert.Equal(1, Program.Form.LogWindow.Rows.Count);
            Assert.Equal("127.0.0.9", Program.Form.LogWindow.Rows[0].Cells[0].Value);
            Assert.Equal("/page.html", Program.Form.LogWindow.Rows[0].Cells[1].Value);
            Assert.Equal("45%", Program.Form.LogWindow.Rows[0].Cells[2].Value);
        }
    }
}
