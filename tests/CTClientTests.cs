using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using CTNet;
using WindowsUtilities;
using Xunit;

namespace Tests
{
    // Each test connects a CTClient made from GetPortFileInfo of the server's work file.
    [Collection("CalcToolServer")]
    public class CTClientTests : IDisposable
    {
        private readonly CalcToolServerFixture server;
        private readonly CTClient client;
        /// <summary>
        /// Events are queued here so each test can wait for the next one with a timeout.
        /// </summary>
        private readonly BlockingCollection<CtClientArgs> events = new BlockingCollection<CtClientArgs>();

        public CTClientTests(CalcToolServerFixture server)
        {
            this.server = server;
            // The fixture is shared across the collection, so each test first drops earlier
            // message boxes and points the helper back at the work file.
            server.ForgetMessageBoxes();
            server.ConnectHelper(server.WorkFile);

            VSCFileInfo info = new VSCFileInfo();
            Assert.True(info.GetPortFileInfo(server.WorkFile));
            client = new CTClient(info);
            // The handler is attached before StartClient so the connected event cannot be missed.
            client.CtClientEvent += (sender, e) => events.Add(e);
            client.StartClient();
            // The test body starts only after the server has the client's Connect message.
            server.Received("Connect");
        }

        public void Dispose()
        {
            client.StopClient();
            server.Expect("Client closed");
        }

        private CtClientArgs NextEvent()
        {
            CtClientArgs e;
            // This waits up to 10 seconds and fails with a message rather than blocking forever.
            Assert.True(events.TryTake(out e, 10000), "no CtClientEvent");
            return e;
        }

        [Fact]
        public void StartClientConnectsAndStopClientCloses()
        {
            // This connected event comes from the StartClient call in the constructor.
            Assert.Equal(ctEvent.connected, NextEvent().eventType);
            Assert.True(client.IsConnected());

            client.StopClient();
            Assert.False(client.IsConnected());
        }

        // Asks for box selections and takes the connected and boxSelAck events.
        private void StartBoxSelections()
        {
            Assert.Equal(ctEvent.connected, NextEvent().eventType);
            client.BoxSelRequest();
            // The request names the client's work file; the path is compared ignoring case.
            Assert.Equal(server.WorkFile, server.Received("CBCBoxSel").FileName, StringComparer.OrdinalIgnoreCase);
            Assert.Equal(ctEvent.boxSelAck, NextEvent().eventType);
        }

        [Fact]
        public void BoxSelectionsOfTheClientsFileRaiseBoxSel()
        {
            StartBoxSelections();
            // A second request finds the first one's read still armed.
            client.BoxSelRequest();
            Assert.Equal(ctEvent.boxSelAck, NextEvent().eventType);

            server.Type("BoxSelCBC 3,5");
            CtClientArgs boxSel = NextEvent();
            Assert.Equal(ctEvent.boxSel, boxSel.eventType);
            Assert.Equal("3,5", boxSel.eventMsg);
        }

        [Fact]
        public void BoxSelectionsOfAnotherFileAreSentBack()
        {
            StartBoxSelections();

            // With the helper on another file, the selection is refused with an error box and its
            // data is returned as CBCBoxUnSel.
            server.ConnectHelper(server.WorkFile + ".other");
            server.Type("BoxSelCBC 7,9");
            Assert.Equal("Calc Helper Check Box Selection Error:", server.NextMessageBox());
            Assert.Equal("7,9", server.Received("CBCBoxUnSel").Data);
        }

        [Theory]
        [InlineData("CHBoxSelOffCBC")]
        [InlineData("Disconnect-CH")]
        public void BoxSelectionsOffReachTheServerAndTheClient(string offCommand)
        {
            // Both the server's off command and a helper disconnect must end selections with
            // boxSelOff.
            StartBoxSelections();

            client.BoxSelRequestOff();
            server.Received("CBCBoxSelOff");
            server.Type(offCommand);
            Assert.Equal(ctEvent.boxSelOff, NextEvent().eventType);
        }

        [Fact]
        public void BoxSetsAndUnselectionsReachTheServer()
        {
            client.SendBoxSets("1,2;3,4");
            CTMessage sets = server.Received("CBCBoxSets");
            Assert.Equal(server.WorkFile, sets.FileName, StringComparer.OrdinalIgnoreCase);
            Assert.Equal("1,2;3,4", sets.Data);

            client.SendBoxUnSel("5,6");
            Assert.Equal("5,6", server.Received("CBCBoxUnSel").Data);
        }

        [Theory]
        [InlineData(true, "BAD CTClient-ProcessMessage():")]
        [InlineData(false, "Calc Helper Connection Error:")]
        public void BoxAddDelReportIsAnswered(bool helperConnected, string caption)
        {
            // A null file disconnects the helper, so the report is answered with a connection
            // error instead.
            if (!helperConnected)
                server.ConnectHelper(null);
            client.SendBoxAddDelReport("add 1,2");
            Assert.Equal("add 1,2", server.Received("BoxAddDel").Data);
            Assert.Equal(caption, server.NextMessageBox());
        }

        [Theory]
        [InlineData(".other", "Check Box Control Box Selection Request Error:")]
        [InlineData(null, "Calc Helper Box Selection Request Error:")]
        public void BoxSelectionRequestIsRefused(string otherFile, string caption)
        {
            // With the helper on another file the request is refused by the Check Box Control;
            // with none, by the Calc Helper.
            server.ConnectHelper(otherFile == null ? null : server.WorkFile + otherFile);
            client.BoxSelRequest();
            server.Received("CBCBoxSel");
            Assert.Equal(caption, server.NextMessageBox());
        }

        [Fact]
        public void OpenDocIsShown()
        {
            StartBoxSelections();

            server.Type("OpenDoc");
            Assert.Equal("CTClient-AsyncReadCallback():", server.NextMessageBox());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartClientFailsToConnect(bool portRefused)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // A port free a moment ago refuses the connect.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            listener.Stop();
            // "no port" is not a number, yet GetPortFileInfo only needs the file to exist. A
            // refused port adds a ConnectCallback box before the connection error.
            File.WriteAllText(Path.Combine(folder, ".calctools"), portRefused ? ((IPEndPoint)listener.LocalEndpoint).Port.ToString() : "no port");
            VSCFileInfo info = new VSCFileInfo();
            Assert.True(info.GetPortFileInfo(Path.Combine(folder, "a.txt")));
            CTClient failing = new CTClient(info);
            failing.CtClientEvent += (sender, e) => events.Add(e);
            // The constructor's connected event is taken first, so the failing client's events are
            // the next ones in the queue.
            Assert.Equal(ctEvent.connected, NextEvent().eventType);
            // Its socket replaces this test's connection, so that one is closed first.
            client.StopClient();

            // The connect runs on a background thread with a 20-second join, so a hang fails the
            // test without keeping the process alive.
            Thread start = new Thread(failing.StartClient) { IsBackground = true };
            start.Start();
            Assert.True(start.Join(20000));
            Directory.Delete(folder, true);
            if (portRefused)
                Assert.Equal("CTClient-ConnectCallback():", server.NextMessageBox());
            Assert.Equal("Calc Tool Server Connection Error:", server.NextMessageBox());
            Assert.Equal(ctEvent.connectFail, NextEvent().eventType);
        }

        [Fact]
        public void LargeBoxSelectionsArriveWhole()
        {
            StartBoxSelections();

            // At 20001 characters the data must still arrive as one boxSel event with nothing
            // lost.
            string data = new string('7', 20001);
            server.Type("BoxSelCBC " + data);
            Assert.Equal(data, NextEvent().eventMsg);
        }

        [Fact]
        public void SetVscodeFocusFocusesTheEditorWindow()
        {
            IntPtr editor = WinUtils.FindWindowsWithText("work.txt - proj - Visual Studio Code").Single();
            // No match on the shorter title shows that the search matches whole window texts, not
            // substrings.
            Assert.Empty(WinUtils.FindWindowsWithText("work.txt - proj"));
            // A zero name opens the display named by the DISPLAY environment variable.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            // Focus the root first, so the focus read back can only come from SetVscodeFocus.
            XSetInputFocus(display, PointerRoot, RevertToPointerRoot, IntPtr.Zero);
            // The sync makes sure the root focus is applied before SetVscodeFocus runs.
            XSync(display, false);

            client.SetVscodeFocus();
            IntPtr focus;
            int revertTo;
            XGetInputFocus(display, out focus, out revertTo);
            // The display is closed before the assert, so a failing assert does not leave it open.
            XCloseDisplay(display);
            Assert.Equal(editor, focus);
        }

        [Fact]
        public void SetVscodeFocusWarnsWithoutTheEditorWindow()
        {
            VSCFileInfo info = new VSCFileInfo();
            // The result is ignored; no editor window carries this file's title, so SetVscodeFocus
            // can only warn.
            info.GetPortFileInfo(Path.Combine(Path.GetTempPath(), "no-editor.txt"));
            new CTClient(info).SetVscodeFocus();
            Assert.Equal("SetVscodeFocus() Error:", server.NextMessageBox());
        }

        // Read back through X which window has the input focus.
        private static readonly IntPtr PointerRoot = new IntPtr(1);
        private const int RevertToPointerRoot = 1;

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11")]
        private static extern int XSetInputFocus(IntPtr display, IntPtr focus, int revertTo, IntPtr time);

        [DllImport("libX11")]
        private static extern int XGetInputFocus(IntPtr display, out IntPtr focus, out int revertTo);

        /// <summary>
        /// The bool is marshalled as a 4-byte value, matching Xlib's int-sized Bool.
        /// </summary>
        [DllImport("libX11")]
        private static extern int XSync(IntPtr display, bool discard);
    }
}
