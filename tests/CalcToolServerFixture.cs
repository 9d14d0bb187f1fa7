using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CTNet;
using Newtonsoft.Json;
using Xunit;

// CTClient's socket and state are static and the forms share one display, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Runs the Calc Tool Server stand-in for a work file in a fresh folder, types lines into it and
    // reads back what it prints.
    public sealed class CalcToolServerFixture : IDisposable
    {
        public readonly string WorkFile;
        private readonly Process server;
        private readonly BlockingCollection<string> printed = new BlockingCollection<string>();
        private readonly BlockingCollection<string> messageBoxes = new BlockingCollection<string>();

        public CalcToolServerFixture()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "proj");
            Directory.CreateDirectory(folder);
            WorkFile = Path.Combine(folder, "work.txt");
            File.WriteAllText(WorkFile, "");

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalcToolServer.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\"", exe, WorkFile));
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            server = Process.Start(start);
            server.OutputDataReceived += (sender, e) => { if (e.Data != null) printed.Add(e.Data); };
            server.BeginOutputReadLine();
            Expect("Listening on");
            new Thread(CloseMessageBoxes) { IsBackground = true }.Start();
        }

        public void Type(string line)
        {
            server.StandardInput.WriteLine(line);
            server.StandardInput.Flush();
        }

        // Connects Calc Helper to the file, or disconnects it for null.
        public void ConnectHelper(string file)
        {
            Type(file == null ? "helper" : "helper " + file);
            Expect("Calc Helper");
        }

        // Waits for the server to print a line starting with the text, passing over the others.
        public string Expect(string start)
        {
            string line;
            while (printed.TryTake(out line, 10000))
            {
                if (line.StartsWith(start))
                    return line;
            }
            throw new TimeoutException("The server did not print: " + start);
        }

        public CTMessage Received(string command)
        {
            return JsonConvert.DeserializeObject<CTMessage>(Expect("received: {\"hWnd\":0,\"Id\":\"CBC\",\"Command\":\"" + command + "\"").Substring("received: ".Length));
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(WorkFile)), true);
        }

        // Closes every form that opens while this collection runs (CTClient's message boxes), so no
        // test hangs on one, and keeps its caption.
        private void CloseMessageBoxes()
        {
            HashSet<Form> closed = new HashSet<Form>();
            while (!server.HasExited)
            {
                try
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (closed.Add(box))
                        {
                            messageBoxes.Add(box.Text);
                            box.BeginInvoke(new MethodInvoker(box.Close));
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                    // OpenForms changed while it was read; read it again.
                }
                Thread.Sleep(100);
            }
        }

        // The caption of the next message box shown, or null when none is shown in 10 s.
        public string NextMessageBox()
        {
            string caption;
            messageBoxes.TryTake(out caption, 10000);
            return caption;
        }

        public void ForgetMessageBoxes()
        {
            string caption;
            while (messageBoxes.TryTake(out caption))
            {
            }
        }
    }

    [CollectionDefinition("CalcToolServer")]
    public class CalcToolServerCollection : ICollectionFixture<CalcToolServerFixture>
    {
    }
}
