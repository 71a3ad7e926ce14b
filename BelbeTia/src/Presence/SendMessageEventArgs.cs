using System;

namespace BelbeTia.Presence
{
    /// <summary>
    /// EventArgs with message and id (of recipient) for ProfileOperations.
    /// </summary>
    public class SendMessageEventArgs : EventArgs
    {

        /// <summary>
        /// Both values are fixed at construction; the class exposes no setters, so a handler cannot
        /// change the recipient or text.
        /// </summary>
        public SendMessageEventArgs(int id, string message)
        {
            _id = id;
            _message = message;
        }

        public int ID
        {
            get { return _id; }
        }
        public string Message
        {
            get { return _message; }
        }

        private int _id;
        private string _message;
    }
}
