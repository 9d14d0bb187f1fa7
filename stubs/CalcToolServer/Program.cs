// Stand-in for the Calc Tool Server that runs inside Visual Studio Code, and for the Calc Helper
// behind it, so that CTNet's CTClient has a peer on loopback. It is not the real server: typed
// lines stand for what a person does in Calc Helper or the editor.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CTNet;
using Newtonsoft.Json;

namespace CalcToolServer
{
    static class Program
    {
        private static readonly object sendLock = new object();
        // The latest client; typed lines go to it.
        private static volatile NetworkStream lastClient = null;
        // Calc Helper's file as a full path, or null while Calc Helper is not connected.
        private static string helperFile = null;

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: CalcToolServer <work file>");
                return;
            }

            string workFile = Path.GetFullPath(args[0]);
            string workFolder = Path.GetDirectoryName(workFile);
            helperFile = workFile;

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            File.WriteAllText(Path.Combine(workFolder, ".calctools"), port.ToString());
            Console.WriteLine("Listening on 127.0.0.1:{0}; Calc Helper connected to {1}", port, helperFile);

            new Thread(() => AcceptClients(listener)) { IsBackground = true }.Start();
            new Thread(ReadTypedLines) { IsBackground = true }.Start();

            // The editor window that CTClient.SetVscodeFocus looks for.
            Form editor = new Form();
            editor.Text = string.Format("{0} - {1} - Visual Studio Code", Path.GetFileName(workFile), Path.GetFileName(workFolder));
            Application.Run(editor);
        }

        private static void AcceptClients(TcpListener listener)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => ServeClient(client)) { IsBackground = true }.Start();
            }
        }

        private static void ServeClient(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            lastClient = stream;
            Console.WriteLine("Client connected");

            // BinaryReader reads the 4-byte length little-endian, as CTClient writes it.
            BinaryReader reader = new BinaryReader(stream);
            try
            {
                while (true)
                {
                    int length = reader.ReadInt32();
                    string json = Encoding.ASCII.GetString(reader.ReadBytes(length));
                    Console.WriteLine("received: {0}", json);
                    Answer(stream, JsonConvert.DeserializeObject<CTMessage>(json));
                }
            }
            catch (IOException)
            {
                // EndOfStreamException included: the client has closed.
            }
            Console.WriteLine("Client closed");
            client.Close();
        }

        private static void Answer(NetworkStream stream, CTMessage message)
        {
            string command = null;
            string helper = helperFile;

            if (message.Command == "Connect")
            {
                command = "ConnectAck";
            }
            else if (message.Command == "CBCBoxSel")
            {
                if (helper == null)
                    command = "CBCBoxSelNack";
                else if (!string.Equals(message.FileName, helper, StringComparison.OrdinalIgnoreCase))
                    command = "CBCBoxSelFileNack";
                else
                    command = "CBCBoxSelAck";
            }
            else if (message.Command == "BoxAddDel")
            {
                command = helper != null ? "BoxAddDelAck" : "BoxAddDelNack";
            }

            // CBCBoxSets, CBCBoxUnSel and CBCBoxSelOff get no answer.
            if (command != null)
            {
                Send(stream, command, helper, "");
            }
        }

        private static void ReadTypedLines()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
                string data = parts.Length > 1 ? parts[1] : "";

                if (parts[0] == "helper")
                {
                    helperFile = data.Length > 0 ? Path.GetFullPath(data) : null;
                    Console.WriteLine(helperFile != null ? "Calc Helper connected to " + helperFile : "Calc Helper disconnected");
                }
                else if (parts[0].Length > 0)
                {
                    Send(lastClient, parts[0], helperFile, data);
                }
            }
            // Standard input closed: nobody is left to type, so the server ends.
            Environment.Exit(0);
        }

        private static void Send(NetworkStream stream, string command, string fileName, string data)
        {
            CTMessage message = new CTMessage();
            message.Id = "VSC";
            message.Command = command;
            message.FileName = fileName ?? "";
            message.Data = data;
            byte[] body = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(message));

            lock (sendLock)
            {
                try
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    writer.Write(body.Length);
                    writer.Write(body);
                    writer.Flush();
                    Console.WriteLine("sent: {0}", command);
                }
                catch (Exception e)
                {
                    // No client yet (null stream) or the client has gone.
                    Console.WriteLine("not sent: {0} ({1})", command, e.Message);
                }
            }
        }
    }
}
