/*
 * Reads command-line options into static fields, shows the server window filled with them, creates
 * the shared message queue and the server, and starts the server. It then runs the Windows Forms
 * message loop until the window closes. The static fields are the shared access point for the
 * form, server and queue.
 */
using System;
using System.Windows.Forms;

using NDesk.Options;

namespace GMWebServer
{
    static class Program
    {
        public static ServerForm Form;
        public static yyWebServer Server;
        public static ThreadPacketManager MessageManager;

        public static string CIDRText = "";
        public static string WebRoot = "";
        /// <summary>
        /// Used unless -p supplies another value, which the option converts to int.
        /// </summary>
        public static int Port = 51268;
        public static bool DontMinimise = false;

        /// <summary>
        /// Prints every option's description and ends the process before any window is created.
        /// </summary>
        static void ShowHelp(OptionSet _options)
        {
            _options.WriteOptionDescriptions(Console.Out);
            Environment.Exit(0);
        }


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] _args)
        {
            CIDRText = "";
            WebRoot = "";

            // Assigned null first so that the help lambda can capture the variable before the
            // initializer completes.
            OptionSet theOptions = null;
            theOptions = new OptionSet() {
                { "?|help",  "display help usage", v => ShowHelp(theOptions) },
                { "c|cidr=", "IP allowed list in CIDR format", h => CIDRText = h },
                { "p|port=", "Port number to use (default=51268)", (int v) => Port = v },
                { "r|root=", "WebRoot (full path)", h => WebRoot = h },
                { "min",     "DONT minimse on startup", v => DontMinimise = true },
            };
            // Parse returns the arguments that match no option, and they are ignored here.
            theOptions.Parse(_args);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Form = new ServerForm();
            Form.SetCIDRText(CIDRText);
            Form.SetWebRoot(WebRoot);
            Form.PortTextBox.Text = Port.ToString();
            Form.Show();

            // Create Command Handler.
            MessageManager = new ThreadPacketManager();

            Server = new yyWebServer();
            Server.GenerateCIDRList(CIDRText, true);
            Server.DoServer();

            Application.Run(Form);
        }
    }
}
