/*
 * Connects over TCP to a server on this machine, using a port read from a file, and exchanges JSON
 * messages to request, receive and clear check box selections and to report box adds and deletes.
 * On the wire, each message is a 4-byte length from BitConverter followed by that many ASCII bytes
 * of a serialized CTMessage. Sends and receives are asynchronous. Callers block on static
 * ManualResetEvents, with 5 second timeouts, that SendCallback and ProcessMessage set. A received
 * frame passes through InitAsyncReadCallback for the length, AsyncReadCallback for the body, then
 * ProcessMessage, which raises CtClientEvent or shows message boxes. The socket, port, folder and
 * file names and the events are static, so every instance shares one connection, and the send
 * methods do nothing until StartClient has connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using System.IO;
using System.Windows.Forms;
using WindowsUtilities;

namespace CTNet
{
    /// <summary>
    /// Event data for CtClientEvent: the kind of event and, for boxSel and boxSelOff, the Data text
    /// of the received message; for other kinds eventMsg stays null.
    /// </summary>
    public class CtClientArgs : EventArgs
    {
        private ctEvent ctEvent;
        private string ctMsg;

        public ctEvent eventType
        {
            get { return ctEvent; }
            set { ctEvent = value; }
        }

        public string eventMsg
        {
            get { return ctMsg; }
            set { ctMsg = value; }
        }
    }

    /// <summary>
    /// Every field but the two vscFile fields is static, so a second instance reads and replaces
    /// the same socket, paths and signals as the first.
    /// </summary>
    public class CTClient
    {
        private static bool bExiting = false;
        private static bool bConnected = false;
        /// <summary>
        /// Filled by ReadPortNumber from the port file; it stays 0 until a successful parse and is
        /// reset to 0 by a failed one.
        /// </summary>
        private static int port = 0;
        private static Socket client = null;
        private static string workFile = null;
        private static string workFolder = null;
        private static string portFile = null;
        private static IntPtr _hWnd = IntPtr.Zero;
        /// <summary>
        /// Shared holder for the last Pong command; ProcessMessage sets msgDone from it.
        /// </summary>
        private static CTMessage gMsg = new CTMessage();
        // The socket with a framed read armed, or null.
        private static Socket receiveSkt = null;

        /// <summary>
        /// Absolute, lowercased path of this instance's file, so ProcessMessage can compare it with
        /// an incoming FileName normalized the same way.
        /// </summary>
        public string vscFile = null;
        public string vscFileNameNoExt = null;

        // ManualResetEvent instances signal completion.  
        private static ManualResetEvent allDone = new ManualResetEvent(false);
        /// <summary>
        /// Set when a Pong arrives; nothing in this class resets it, so once set it stays set.
        /// </summary>
        private static ManualResetEvent msgDone = new ManualResetEvent(false);
        /// <summary>
        /// Set by SendCallback after each completed send; callers reset it right before sending so
        /// that their wait refers to their own send.
        /// </summary>
        private static ManualResetEvent sendMsgDone = new ManualResetEvent(false);
        /// <summary>
        /// Set by ProcessMessage when an ack or nack arrives, and by StopClient to release any
        /// thread waiting for a reply.
        /// </summary>
        private static ManualResetEvent receiveMsgDone = new ManualResetEvent(false);
        private static ManualResetEvent sendDone = new ManualResetEvent(false);
        /// <summary>
        /// Set by ConnectCallback whether the connect succeeded or failed.
        /// </summary>
        private static ManualResetEvent connectDone = new ManualResetEvent(false);
        private static ManualResetEvent connectAckDone = new ManualResetEvent(false);

        /// <summary>
        /// Copies the paths from vscFileInfo; the file path is made absolute and lowercased, and
        /// the folder, work file and port file names go into static fields shared by all instances.
        /// A null vscFileTmp makes Path.GetFullPath throw here.
        /// </summary>
        public CTClient(VSCFileInfo vscFileInfo)
        {
            vscFile = Path.GetFullPath(vscFileInfo.vscFileTmp).ToLower();
            workFolder = vscFileInfo.workFolderTmp;
            workFile = vscFileInfo.workFileTmp;
            portFile = vscFileInfo.portFileTmp;
        }

        public event EventHandler<CtClientArgs> CtClientEvent;

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed on another thread between
        /// the null check and the call cannot cause a NullReferenceException. Handlers run on the
        /// calling thread, which for ProcessMessage is a socket callback thread.
        /// </summary>
        protected virtual void OnCtClientEvent(CtClientArgs e)
        {
            EventHandler<CtClientArgs> handler = CtClientEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Socket.Connected reflects the last I/O operation, so this can stay true after the peer
        /// has gone, until a send or receive fails.
        /// </summary>
        public bool IsConnected()
        {
            bool bRetVal = false;

            if (client != null && client.Connected)
            {
                bRetVal = true;
            }
            return (bRetVal);
        }

        /// <summary>
        /// Sets receiveMsgDone first so that any thread blocked waiting for a reply is released,
        /// then shuts the socket down and closes it; shutdown errors are ignored.
        /// </summary>
        public void StopClient()
        {
            bExiting = true;
            receiveMsgDone.Set();

            if (client != null)
            {
                if (client.Connected)
                {
                    try
                    {
                        client.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                    }
                }
                // Closed even when Shutdown threw or the socket was no longer connected.
                client.Close();
            }
        }

        public void StartClient()
        {
            CtClientArgs ctEvtArgs = new CtClientArgs();

            // Fails when the port file cannot be read or its text is not a single integer.
            if (!ReadPortNumber())
            {
                MessageBox.Show("  Could not read .calctool port number file.\n\n  This is required for commuication with\n  the Calc Helper tool.\n\n  Aborting Calc Tool Server Connection Attempt.",
                    "Calc Tool Server Connection Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);

                ctEvtArgs.eventType = ctEvent.connectFail;
            }
            else
            {
                try
                {
                    IPAddress ipAddress = IPAddress.Loopback;
                    IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);

                    client = new Socket(ipAddress.AddressFamily,
                        SocketType.Stream, ProtocolType.Tcp);

                    // Reset so signals left from an earlier connection cannot end the waits below.
                    connectDone.Reset();
                    sendMsgDone.Reset();

                    client.BeginConnect(remoteEP,
                        new AsyncCallback(ConnectCallback), client);

                    // ConnectCallback sets connectDone on failure too; the Connect send then
                    // times out below.
                    connectDone.WaitOne();

                    // Send Connect Message.
                    SendConnectMsg();

                    // Wait for send.
                    if (sendMsgDone.WaitOne(5000))
                    {
                        // Reset just before arming the read, so that only a reply arriving from
                        // here on can end the wait below.
                        receiveMsgDone.Reset();
                        // Recieve "ConnectAck".
                        ReceiveAsync(client);
                        // Success means receiveMsgDone was set within 5 seconds; ProcessMessage
                        // sets it for ConnectAck and for the other ack and nack replies it
                        // handles.
                        if (receiveMsgDone.WaitOne(5000))
                        {
                            ctEvtArgs.eventType = ctEvent.connected;
                        }
                        else
                        {
                            MessageBox.Show("  Timed out connecting to Calc Tool Server.\n\n  This is required for commuication with\n  the Calc Helper tool.\n\n  Aborting Calc Tool Server Connection Attempt.",
                                "Calc Tool Server Connection Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            ctEvtArgs.eventType = ctEvent.connectFail;
                        }
                    }
                    else
                    {
                        MessageBox.Show("  Timed out connecting to Calc Tool Server.\n\n  This is required for commuication with\n  the Calc Helper tool.\n\n  Aborting Calc Tool Server Connection Attempt.",
                            "Calc Tool Server Connection Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ctEvtArgs.eventType = ctEvent.connectFail;
                    }
                }
                catch (Exception e)
                {
                    // Catches errors from creating the socket or starting the connect; the
                    // connectFail event is still raised below.
                    MessageBox.Show(e.ToString(), "Calc Tool Server Connection Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ctEvtArgs.eventType = ctEvent.connectFail;
                }
            }

            // Reached on every path, so each StartClient call raises exactly one event, on the
            // calling thread.
            OnCtClientEvent(ctEvtArgs);
        }

        /// <summary>
        /// Builds the title that Visual Studio Code shows for the work file in its folder and
        /// brings the first window with that text to the foreground. Example: folder C:\work\calc
        /// and file a.txt give "a.txt - calc - Visual Studio Code". If workFolder has no separator,
        /// LastIndexOf gives -1, the +1 makes 0, and the whole folder string is used.
        /// </summary>
        public void SetVscodeFocus()
        {
            // Get window title we are looking for.
            string vscodeName = workFolder.Substring(workFolder.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            string vscodeTitle = string.Format("{0} - {1} - Visual Studio Code", workFile, vscodeName);

            try
            {
                IEnumerable<IntPtr> hWnds = WinUtils.FindWindowsWithText(vscodeTitle);
                if (hWnds.Count() > 0)
                {
                    // When several windows carry the title, only the first one found is focused.
                    WinUtils.SetForegroundWindow(hWnds.ElementAt(0));
                }
                else
                {
                    MessageBox.Show(string.Format("  Could not set Visual Studio Code Focus for:\n\n  {0}" +
                        "\n\n  You will need to manually mouse click the\n  Visual Studio Code window to give it focus.",
                        vscodeTitle), "SetVscodeFocus() Error:", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "CTClient-SetVscodeFocus():", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fire and forget: sends CBCBoxSelOff without resetting or waiting on sendMsgDone and
        /// without arming a read.
        /// </summary>
        public void BoxSelRequestOff()
        {
            if (client != null && client.Connected)
            {
                // Turn Off Calc Helper Check Box Interception.
                CTMessage boxSelOffMsg = new CTMessage();
                boxSelOffMsg.Command = "CBCBoxSelOff";
                SendAsync(boxSelOffMsg);
            }
        }

        /// <summary>
        /// Sends the box sets text tagged with this instance's file path; it does not wait for the
        /// send or for any reply.
        /// </summary>
        public void SendBoxSets(string boxSetsStr)
        {
            if (client != null && client.Connected)
            {
                CTMessage sendBoxSets = new CTMessage();
                sendBoxSets.Command = "CBCBoxSets";
                sendBoxSets.FileName = vscFile;
                sendBoxSets.Data = boxSetsStr;
                SendAsync(sendBoxSets);
            }
        }

        /// <summary>
        /// Sends boxes back as CBCBoxUnSel with no FileName; ProcessMessage uses it to return boxes
        /// that came from a different file.
        /// </summary>
        public void SendBoxUnSel(string boxUnSelStr)
        {
            if (client != null && client.Connected)
            {
                CTMessage boxSelNackMsg = new CTMessage();
                boxSelNackMsg.Command = "CBCBoxUnSel";
                boxSelNackMsg.Data = boxUnSelStr;
                SendAsync(boxSelNackMsg);
            }
        }

        /// <summary>
        /// Sends CBCBoxSel for this file, waits up to 5 seconds for the send and up to 5 more for
        /// an ack or nack, and shows two message boxes if either wait times out. The boxes
        /// themselves arrive later as BoxSelCBC and reach handlers through CtClientEvent as boxSel.
        /// </summary>
        public void BoxSelRequest()
        {
            string timeoutMsg = "";
            bool bException = false;

            if (client != null && client.Connected)
            {
                CTMessage boxSelMsg = new CTMessage();
                boxSelMsg.Command = "CBCBoxSel";
                boxSelMsg.FileName = vscFile;

                sendMsgDone.Reset();
                SendAsync(boxSelMsg);
                if (sendMsgDone.WaitOne(5000))
                {
                    receiveMsgDone.Reset();
                    // If the reply is CBCBoxSelAck, ProcessMessage arms another read for the
                    // BoxSelCBC message that follows.
                    ReceiveAsync(client);
                    if (!receiveMsgDone.WaitOne(5000))
                    {
                        bException = true;
                        timeoutMsg = "receiveMsgDone timeout";
                    }
                }
                else
                {
                    bException = true;
                    timeoutMsg = "sendMsgDone timeout";
                }

                if (bException)
                {
                    MessageBox.Show("  The message asking Calc Helper for check box selections\n  has timed out.\n\n  Make sure Calc Helper is running and the Visual Studio\n  Code icon is colored GREEN.",
                        "Box Selection Request Timeout Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // The second box names which of the two waits ran out.
                    MessageBox.Show(string.Format("Timeout manual reset: {0}", timeoutMsg),
                        "Message Timeout Error:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Sends the report through SendMessage, then waits up to 5 seconds for the send and up to
        /// 5 more for BoxAddDelAck or BoxAddDelNack, both of which set receiveMsgDone. A timeout at
        /// either step shows a single error box.
        /// </summary>
        public void SendBoxAddDelReport(string boxesAddDel)
        {
            bool bException = false;

            // Reset so a signal left from an earlier send cannot pass the wait below; if the
            // client is not connected nothing is sent and the wait times out.
            sendMsgDone.Reset();
            SendMessage(boxesAddDel);
            if (sendMsgDone.WaitOne(5000))
            {
                receiveMsgDone.Reset();
                // A read already armed by a box selection takes the reply instead.
                ReceiveAsync(client);

                // Nothing to do on success; ProcessMessage has already shown the reply.
                if (receiveMsgDone.WaitOne(5000))
                {
                }
                else
                {
                    bException = true;
                }
            }
            else
            {
                bException = true;
            }
            if (bException)
            {
                MessageBox.Show("  Timed out sending Box Adds/Deletes report to Calc Helper.",
                    "Message Timeout Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Wraps the text as a BoxAddDel message; when not connected it sends nothing, and
        /// sendMsgDone is left as it was.
        /// </summary>
        public void SendMessage(string boxesAddDel)
        {
            if (client != null && client.Connected)
            {
                CTMessage ctMsg = new CTMessage();
                ctMsg.Command = "BoxAddDel";
                ctMsg.Data = boxesAddDel;
                SendAsync(ctMsg);
            }
        }

        /// <summary>
        /// Has no connection check of its own; the check in SendAsync drops the message when the
        /// connect failed.
        /// </summary>
        public void SendConnectMsg()
        {
            CTMessage ctMsg = new CTMessage();
            ctMsg.Command = "Connect";
            SendAsync(ctMsg);
        }

        /// <summary>
        /// Frames msg as a 4-byte length followed by its JSON, then starts an asynchronous send;
        /// SendCallback sets sendMsgDone when it completes. Example: a 57-byte JSON body gives a
        /// 61-byte buffer whose first 4 bytes hold 57 in the machine's byte order.
        /// </summary>
        public void SendAsync(CTMessage msg)
        {
            if (client != null && client.Connected)
            {
                // Every outgoing message is stamped CBC; ProcessMessage acts on most replies only
                // when their Id starts with VSC.
                msg.Id = "CBC";

                // Serialize CTMessage into a JSON string.
                string jsonMsg = JsonConvert.SerializeObject(msg);
                // Convert the string to a byte array using ASCII encoding
                byte[] message = System.Text.Encoding.ASCII.GetBytes(jsonMsg);
                // Get the length of the message as a byte array using BitConverter
                byte[] messageLen = BitConverter.GetBytes(message.Length);
                // Create a byte array that will hold both the length and message
                byte[] buffer = new byte[message.Length + messageLen.Length];
                // Copy the message length first then immediately after copy the message
                messageLen.CopyTo(buffer, 0);
                // ASCII encoding turns any non-ASCII character in any field into '?', so one
                // character is always one byte and the length prefix matches the byte count.
                message.CopyTo(buffer, messageLen.Length);

                client.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(SendCallback), client);
            }
        }

        /// <summary>
        /// If EndSend fails, sendMsgDone stays unset and the waiting caller runs into its 5 second
        /// timeout; the error is only written to the console.
        /// </summary>
        public void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.  
                Socket client = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.  
                int bytesSent = client.EndSend(ar);
                Console.WriteLine("Sent {0} bytes to server.", bytesSent);

                sendMsgDone.Set();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Parses the whole file as one int. int.TryParse accepts surrounding whitespace, so a
        /// trailing newline still works, but any other text fails without a message box here, and
        /// StartClient then shows its own.
        /// </summary>
        private static bool ReadPortNumber()
        {
            bool bRetVal = false;

            try
            {
                // Read Port Number in File.
                string contents = File.ReadAllText(portFile, System.Text.Encoding.UTF8);

                bRetVal = int.TryParse(contents, out port);
            }
            catch (Exception e)
            {
                bRetVal = false;

                MessageBox.Show(e.ToString(), "CTClient-ReadPortNumber():", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return (bRetVal);
        }

        /// <summary>
        /// Sets connectDone on success and on failure, so the wait in StartClient, which has no
        /// timeout, ends either way; a failure also shows the exception.
        /// </summary>
        public void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.  
                Socket client = (Socket)ar.AsyncState;

                // Complete the connection.  
                client.EndConnect(ar);

                connectDone.Set();
            }
            catch (Exception e)
            {
                connectDone.Set();
                MessageBox.Show(e.ToString(), "CTClient-ConnectCallback():", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Arms a two-stage framed read: first the 4 length bytes into an InitStateObject, then the
        /// body. Interlocked.Exchange stores skt in receiveSkt and returns the previous value, so
        /// if the same socket is already recorded, nothing new is started.
        /// </summary>
        public void ReceiveAsync(Socket skt)
        {
            // A read already armed on this socket takes the next message; a second read would
            // split the stream's bytes between the two.
            if (skt != null && skt.Connected && Interlocked.Exchange(ref receiveSkt, skt) != skt)
            {
                InitStateObject state = new InitStateObject();
                state.workSocket = skt;

                try
                {
                    skt.BeginReceive(state.LenBuffer, 0, state.LenBuffer.Length, SocketFlags.None, new AsyncCallback(InitAsyncReadCallback), state);
                }
                catch
                {
                    // BeginReceive threw, so no read is armed; the marker is cleared so that a
                    // later call can try again.
                    Interlocked.CompareExchange(ref receiveSkt, null, skt);
                }
            }
        }

        /// <summary>
        /// Collects the 4-byte length prefix and re-arms itself until all 4 bytes are in. It then
        /// allocates a StateObject for that many bytes and starts reading the body.
        /// </summary>
        public void InitAsyncReadCallback(IAsyncResult ar)
        {
            try
            {
                InitStateObject lenState = (InitStateObject)ar.AsyncState;
                Socket client = lenState.workSocket;

                // Read first 4 bytes of buffer to protocol
                int read = client.EndReceive(ar);
                // The 4 length bytes may come in more than one read; a read of 0 means the peer
                // closed. Errors here drop the frame silently and no further receive is posted.
                lenState.lenRead += read;
                if (read > 0 && lenState.lenRead < lenState.LenBuffer.Length)
                {
                    client.BeginReceive(lenState.LenBuffer, lenState.lenRead, lenState.LenBuffer.Length - lenState.lenRead, SocketFlags.None, new AsyncCallback(InitAsyncReadCallback), lenState);
                    return;
                }
                // Fewer than 4 bytes here means a read returned 0 before the prefix was complete.
                if (lenState.lenRead != lenState.LenBuffer.Length)
                    throw new Exception();

                // Get length of buffer to read
                int length = BitConverter.ToInt32(lenState.LenBuffer, 0);
                // A length of zero or less cannot describe a body and ends the read.
                if (length <= 0)
                    throw new Exception();

                // Create state object.
                StateObject state = new StateObject(length);
                state.workSocket = client;
                state.toReceive = length;

                // Create callbacks to read the message, but do NOT read the length.
                client.BeginReceive(state.buffer, 0, state.buffer.Length, SocketFlags.None, new AsyncCallback(AsyncReadCallback), state);
            }
            catch
            {
                // Clears the marker only if it still names this socket, so a read armed meanwhile
                // on a different socket stays recorded.
                Interlocked.CompareExchange(ref receiveSkt, null, ((InitStateObject)ar.AsyncState).workSocket);
            }
        }

        /// <summary>
        /// Appends each chunk to BufStream until toReceive reaches 0, then decodes the ASCII JSON
        /// into a CTMessage and hands it to ProcessMessage. Example: a 20000-byte body arrives in
        /// reads of at most 8192, 8192 and 3616 bytes.
        /// </summary>
        public void AsyncReadCallback(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            Socket client = state.workSocket;

            try
            {
                int read = client.EndReceive(ar);
                // A read of 0 bytes means the peer closed the connection; no further read is
                // posted.
                if (read > 0)
                {
                    state.BufStream.Write(state.buffer, 0, read);

                    state.toReceive -= read;
                    if (state.toReceive > 0)
                    {
                        // Since we are reading into "buffer" we need to clear the old data.
                        Array.Clear(state.buffer, 0, state.buffer.Length);

                        // Not all of the message has been read, get more.
                        client.BeginReceive(state.buffer, 0, Math.Min(state.buffer.Length, state.toReceive), SocketFlags.None, new AsyncCallback(AsyncReadCallback), state);
                    }
                    else
                    {
                        // Move back to start (beginning) of memory stream.
                        state.BufStream.Position = 0;

                        // Get the data and convert to byte array.
                        byte[] jsonMsg = state.BufStream.ToArray();

                        // Convert to ASCII encoded string.
                        string jsonMsgStr = System.Text.Encoding.ASCII.GetString(jsonMsg);

                        state.BufStream.Close();

                        // DeSerialize JSON into CTMessage.
                        state.message = JsonConvert.DeserializeObject<CTMessage>(jsonMsgStr);

                        // Runs on the socket callback thread, so message boxes and events raised from
                        // here do not run on the UI thread. The read has ended, so it may arm the next.
                        Interlocked.CompareExchange(ref receiveSkt, null, client);
                        // Exceptions thrown by ProcessMessage or by event handlers land in the
                        // catch below and are only written to the console.
                        ProcessMessage(client, state.message);
                    }
                }
            }
            catch (Exception e)
            {
                // A reset connection or a bad message ends this read without ending the program.
                Interlocked.CompareExchange(ref receiveSkt, null, client);
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Dispatches on Command. Every handled command except OpenDoc, CloseDoc and Pong acts only
        /// when Id starts with VSC; unknown commands are ignored. Acks and nacks set receiveMsgDone
        /// to end the caller's wait. Only CBCBoxSelAck and BoxSelCBC arm the next read; after any
        /// other message, no read is pending until a caller calls ReceiveAsync.
        /// </summary>
        public void ProcessMessage(Socket client, CTMessage message)
        {
            if (message.Command == "ConnectAck")
            {
                if (message.Id.StartsWith("VSC"))
                {
                    receiveMsgDone.Set();
                    bConnected = true;
                }
            }
            else if (message.Command == "CBCBoxSelAck")
            {
                if (message.Id.StartsWith("VSC"))
                {
                    // Ends the reply wait in BoxSelRequest before the event is raised.
                    receiveMsgDone.Set();

                    // Tell Check Box Controller (CBC) that the Calc Helper is ready to send back check boxes.
                    CtClientArgs ctEvtArgs = new CtClientArgs();
                    ctEvtArgs.eventType = ctEvent.boxSelAck;
                    OnCtClientEvent(ctEvtArgs);

                    // Start receiving asynchronous messages in anticipation of checkbox message incoming.
                    ReceiveAsync(client);
                }
            }
            else if (message.Command == "BoxSelCBC")
            {
                if (message.Id.StartsWith("VSC"))
                {
                    // Normalized the same way as vscFile in the constructor, so differences in
                    // letter case or relative form do not stop a match.
                    string testName = Path.GetFullPath(message.FileName).ToLower();

                    if (testName == vscFile)
                    {
                        CtClientArgs ctEvtArgs = new CtClientArgs();
                        ctEvtArgs.eventType = ctEvent.boxSel;
                        ctEvtArgs.eventMsg = message.Data;
                        OnCtClientEvent(ctEvtArgs);
                    }
                    else
                    {
                        MessageBox.Show(string.Format("  Check Box Control has received check boxes\n" +
                            "  from Calc Helper but they are from a different file name:" +
                            "\n\n  Calc Helper is connected to file: {0}" +
                            "\n\n  Check Box Control is connected to file: {1}" +
                            "\n\n  Boxes will be ignored.",
                            testName, vscFile),
                            "Calc Helper Check Box Selection Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);

                        // Unselect Calc Helper check boxes.
                        SendBoxUnSel(message.Data);
                    }

                    // Ready to process more messages.
                    ReceiveAsync(client);
                }
            }
            else if (message.Command == "CBCBoxSelFileNack")
            {
                if (message.Id.StartsWith("VSC"))
                {
                    receiveMsgDone.Set();

                    MessageBox.Show(string.Format("  Calc Helper has rejected the request for\n" +
                        "  check box selections due to a difference in connected files:" +
                        "\n\n  Calc Helper is connected to file: {0}" +
                        "\n\n  Check Box Control is connected to file: {1}" +
                        "\n\n  Aborting request.",
                        message.FileName, vscFile),
                        "Check Box Control Box Selection Request Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (message.Command == "CBCBoxSelNack")
            {
                if (message.Id.StartsWith("VSC"))
                {
                    receiveMsgDone.Set();

                    MessageBox.Show("  Calc Helper is not connected to the Visual Studio Code\n" +
                        "  Calc Tool Server.\n\n" +
                        "  Start Calc Helper from Visual Studio Code and try again.",
                        "Calc Helper Box Selection Request Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (message.Command == "Disconnect-CH")
            {
                if (message.Id.StartsWith("VSC"))
                {
                    // Disconnect-CH and CHBoxSelOffCBC both reach handlers as boxSelOff, carrying
                    // the message Data.
                    CtClientArgs ctEvtArgs = new CtClientArgs();
                    ctEvtArgs.eventType = ctEvent.boxSelOff;
                    ctEvtArgs.eventMsg = message.Data;
                    OnCtClientEvent(ctEvtArgs);
                }
            }
            else if (message.Command == "CHBoxSelOffCBC")
            {
                if (message.Id.StartsWith("VSC"))
                {
                    CtClientArgs ctEvtArgs = new CtClientArgs();
                    ctEvtArgs.eventType = ctEvent.boxSelOff;
                    ctEvtArgs.eventMsg = message.Data;
                    OnCtClientEvent(ctEvtArgs);
                }
            }
            else if (message.Command == "BoxAddDelAck")
            {
                if (message.Id.StartsWith("VSC"))
                {
                    // Ends the wait in SendBoxAddDelReport before the box is shown, so the caller
                    // can return while this box is still open.
                    receiveMsgDone.Set();

                    MessageBox.Show("CH has acknowledged the Box Add/Del Report!",
                        "BAD CTClient-ProcessMessage():", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else if (message.Command == "BoxAddDelNack")
            {
                if (message.Id.StartsWith("VSC"))
                {
                    receiveMsgDone.Set();

                    MessageBox.Show("  Calc Helper is not connected to Calc Tool Server.\n\n" +
                        "  Try restarting Calc Helper if already running\n" +
                        "  or start Calc Helper if not currently running.",
                        "Calc Helper Connection Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (message.Command == "OpenDoc")
            {
                MessageBox.Show(string.Format("Text Document Opened In Visual Studio Code:\n\n  {0}", message.FileName),
                    "CTClient-AsyncReadCallback():", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (message.Command == "CloseDoc")
            {
                MessageBox.Show(string.Format("Text Document Closed In Visual Studio Code:\n\n  {0}", message.FileName),
                    "CTClient-AsyncReadCallback():", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (message.Command == "Pong")
            {
                Console.WriteLine("Pong");

                // Only the command is copied into the shared gMsg; the rest of the message is
                // dropped.
                gMsg.Command = message.Command;

                if (gMsg.Command == "Pong")
                    msgDone.Set();
            }
            else if (message.Command == "QueryDocDirty")
            {
            }
            else if (message.Command == "QueryAnyDocDirty")
            {
            }
            else if (message.Command == "Disconnecting")
            {
            }
            else if (message.Command == "SaveDoc")
            {
            }
        }
    }
}
