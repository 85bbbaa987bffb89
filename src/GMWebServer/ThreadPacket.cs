using System.Windows.Forms;

namespace GMWebServer
{
	// describes the connection between the Form and yyWebServer
	internal class ThreadPacket
	{
		public eThreadCMD CMD;

		public string ip;
		public string Text;
		public double Completed;

		public long ID;
	}
}
