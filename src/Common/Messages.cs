using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TALTALOR.Common.Base.Messages
{
    public enum MessageType { DataCollection, PointAlignmentComplete }

    public abstract class BaseMessage
    {
        public MessageType ProcessType { get; set; }
    }

    public class SingleStressPointResultMessage : BaseMessage
    {
        public Dictionary<string, string> StressResult { get; set; }
    }

    public class SinglePointAlignmentCompleteMessage : BaseMessage
    {
        public bool IsPatterned { get; set; }
        public string PointSeq { get; set; }
        public bool MeasureSuccess { get; set; }
    }

    /// <summary>
    /// The messages that the components send to the user interface side, which takes them in the
    /// order they were added.
    /// </summary>
    public class MessageRespository
    {
        private static readonly MessageRespository mInstance = new MessageRespository();
        private readonly BlockingCollection<BaseMessage> mMessages = new BlockingCollection<BaseMessage>();

        public static MessageRespository Instance { get { return mInstance; } }

        public void Add(BaseMessage message)
        {
            mMessages.Add(message);
        }
        /// <summary>
        /// Takes the oldest message, waiting up to millisecondsTimeout for one to come.
        /// </summary>
        public bool TryTake(out BaseMessage message, int millisecondsTimeout)
        {
            return mMessages.TryTake(out message, millisecondsTimeout);
        }
    }
}
