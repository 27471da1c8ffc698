using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using ANT_Managed_Library;
using Ixtezo.Sycle;

namespace Ixtezo.Components.SycleLib
{
    /// <summary>
    /// Records every ANT message sent to and received from the stick while the equipment is
    /// connected outside simulation; Save writes the recording to a .log file, which simulation
    /// replays. The file is plain text, one message a line:
    ///     seconds since Connect, S (sent to the stick), C (received on a channel) or D (received
    ///     by the stick outside a channel), the ANT message id and its contents in hexadecimal,
    /// e.g. "12.250 C 4E 00 19 2A 5A 10 27 C8 00 30": channel 0 received data page 25. Channel
    /// messages start with their channel number. Lines starting with # are comments.
    /// </summary>
    public class AntLogger
    {
        private static readonly object mCreateLock = new object();
        private static AntLogger mLogger;

        private readonly object mLock = new object();
        private readonly List<string> mLines = new List<string>();
        private bool mRecording;
        private DateTime mStart;

        public static AntLogger GetLogger()
        {
            lock (mCreateLock)
            {
                if (mLogger == null)
                {
                    mLogger = new AntLogger();
                }
                return mLogger;
            }
        }

        /// <summary>
        /// Starts a new recording.
        /// </summary>
        internal void Start()
        {
            lock (mLock)
            {
                mLines.Clear();
                mStart = DateTime.Now;
                mRecording = true;
            }
        }

        internal void Stop()
        {
            lock (mLock)
            {
                mRecording = false;
            }
        }

        internal void Sent(ANT_ReferenceLibrary.ANTMessageID id, params byte[] contents)
        {
            Add('S', (byte)id, contents);
        }

        internal void Received(ANT_Response response, bool channel)
        {
            Add(channel ? 'C' : 'D', response.responseID, response.messageContents);
        }

        private void Add(char kind, byte id, byte[] contents)
        {
            lock (mLock)
            {
                if (mRecording)
                {
                    mLines.Add(string.Format(CultureInfo.InvariantCulture, "{0:0.000} {1} {2:X2} {3}",
                        (DateTime.Now - mStart).TotalSeconds, kind, id, BitConverter.ToString(contents).Replace('-', ' ')));
                }
            }
        }

        /// <summary>
        /// Writes the last recording to "Sycle yyyy-MM-dd HH-mm-ss.log" (its start) in the log folder.
        /// </summary>
        public void Save()
        {
            string[] lines;
            lock (mLock)
            {
                lines = new[] { "# Sycle ANT log: seconds, S(ent)/C(hannel)/D(evice), message id, contents" }.Concat(mLines).ToArray();
            }
            File.WriteAllLines(Path.Combine(Utils.GetLastSavedLogFileLocation(), "Sycle " + mStart.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture) + ".log"), lines);
        }

        /// <summary>
        /// The messages received on channels in logFile: seconds, message id, contents.
        /// </summary>
        internal static List<Tuple<double, byte, byte[]>> ReadChannelMessages(string logFile)
        {
            var messages = new List<Tuple<double, byte, byte[]>>();
            foreach (string line in File.ReadAllLines(logFile))
            {
                string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length > 3 && !line.StartsWith("#") && fields[1] == "C")
                {
                    messages.Add(Tuple.Create(double.Parse(fields[0], CultureInfo.InvariantCulture), Convert.ToByte(fields[2], 16),
                        fields.Skip(3).Select(b => Convert.ToByte(b, 16)).ToArray()));
                }
            }
            return messages;
        }
    }
}
