/*
 * Defines the client event kinds and the message object that is serialized to JSON for every
 * exchange with the server. A new CTMessage has every string field set to "" rather than null, so
 * a message built in code serializes each one as an empty string.
 */
using System.Xml.Serialization;

namespace CTNet
{
    public enum ctEvent
    {
        none,
        connected,
        connectFail,
        boxSelAck,
        boxSelFail,
        boxSel,
        boxSelOff
    }

    public class CTMessage
    {
        /// <summary>
        /// A public field, so Json.NET serializes it alongside the properties.
        /// </summary>
        public int hWnd = 0;

        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        private string command;
        public string Command
        {
            get { return command; }
            set { command = value; }
        }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        private string status;
        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        private string data;
        public string Data
        {
            get { return data; }
            set { data = value; }
        }

        public CTMessage()
        {
            Id = "";
            Command = "";
            FileName = "";
            Status = "";
            Data = "";
            hWnd = 0;
        }
    }
}
