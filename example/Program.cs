using System;
using BoxAddsDeletesProxy;
using CTNet;

namespace Example
{
    // Drives CTClient and CalcHelperBoxSelMsg with typed commands, as a Check Box Control would.
    static class Program
    {
        /// <summary>
        /// ShowDialog on the WinForms warning dialog needs a single-threaded apartment, which this
        /// attribute gives the main thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: Example <work file>");
                return;
            }

            VSCFileInfo vscFileInfo = new VSCFileInfo();
            // This is false when the work file's folder has no .calctools port file; portFileTmp
            // is still filled, so the message can name it.
            if (!vscFileInfo.GetPortFileInfo(args[0]))
            {
                Console.WriteLine("No port file {0}: start the Calc Tool Server for this file first.", vscFileInfo.portFileTmp);
                return;
            }

            CTClient ctClient = new CTClient(vscFileInfo);
            ctClient.CtClientEvent += (sender, e) => Console.WriteLine("event: {0} {1}", e.eventType, e.eventMsg);
            ctClient.StartClient();

            Console.WriteLine("Commands: sel, off, sets DATA, unsel DATA, report DATA, focus, warn, connected, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Splitting into at most two parts keeps any spaces inside the data. A bare
                // command gets an empty data string.
                string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
                string data = parts.Length > 1 ? parts[1] : "";

                switch (parts[0])
                {
                    case "sel": ctClient.BoxSelRequest(); break;
                    case "off": ctClient.BoxSelRequestOff(); break;
                    case "sets": ctClient.SendBoxSets(data); break;
                    case "unsel": ctClient.SendBoxUnSel(data); break;
                    case "report": ctClient.SendBoxAddDelReport(data); break;
                    case "focus": ctClient.SetVscodeFocus(); break;
                    case "warn":
                        using (CalcHelperBoxSelMsg warning = new CalcHelperBoxSelMsg())
                        {
                            Console.WriteLine(warning.ShowDialog());
                        }
                        break;
                    case "connected": Console.WriteLine(ctClient.IsConnected()); break;
                    // The client is stopped before returning, so the server sees the connection
                    // close.
                    case "quit": ctClient.StopClient(); return;
                    default: Console.WriteLine("Unknown command: {0}", parts[0]); break;
                }
            }
        }
    }
}
