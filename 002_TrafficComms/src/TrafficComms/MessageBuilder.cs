/*
 * Collects segments in the order added and serializes them into a Message. For each segment it
 * writes the identity, the data length and the data, the three fields that Message's iterator
 * expects in every header and body.
 */
using System;
using System.Collections;
using System.IO;

namespace TrafficComms
{
	public class MessageBuilder
	{
        private ArrayList m_arMsgs;

		public MessageBuilder()
		{
            m_arMsgs = new ArrayList();
		}
		
		public void WriteSegment(int segmentIdentity, Byte[] binary)
		{
            SegmentEntry msgObj = new SegmentEntry (segmentIdentity, binary);
            m_arMsgs.Add(msgObj);
		}
		
		public void WriteSegment(Segment segment)
		{
			// Takes the segment's bytes through getBytes, so a segment whose getBytes throws, such
			// as MessageSegment2, cannot be added this way.
			WriteSegment(segment.Identity,segment.getBytes());
		}
		
		public Message getMessage()
		{
			Message message = null;
			try
			{
                MemoryStream memoryStream = new MemoryStream();
                BigEndianBinaryWriter outputStream = new BigEndianBinaryWriter(memoryStream);
                try
				{
                    foreach(SegmentEntry msgObj in this.m_arMsgs)
                    {
                        int segmentIdentity = msgObj.m_segmentID;
                        Byte[] binary = msgObj.m_data;
                        outputStream.Write(segmentIdentity);
                        outputStream.Write(binary.Length);
                        outputStream.Write(binary);
                    }
                    // Built only after every entry is written; on an IOException the message stays
                    // null, so callers get null rather than a partial message.
                    message = new Message(memoryStream.ToArray());
				}
				catch (IOException)
				{
				}
                outputStream.Close();
			}
			catch (IOException)
			{
			}
			return message;
		}
	}
}
