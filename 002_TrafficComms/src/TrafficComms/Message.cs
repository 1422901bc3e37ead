using System;
using System.IO;

namespace TrafficComms
{
	public class Message
	{
		public const String MessageServiceMapResponse = "change-map";
		public const String MessageServiceAccountResponse = "change-account";
		public const String MessageServiceRegisterResponse = "change-register";
        public const String MessageServiceSubscribeChangeResponse = "subscribe-change";
        public const String MessageServiceSubscribeNewResponse = "subscribe-new";
        public const String MessageServiceMap = "map";
        public const String MessageServiceAccount = "account";
        public const String MessageServiceRegister = "register";

        private static Byte[] messageBytes;

        public Message(Byte[] message)
		{
            messageBytes = message;
		}

        public Byte[] toBytes()
        {
            return messageBytes;
        }

        public SegmentIterator getSegmentIterator()
		{
			return new MessageSegmentIterator();
		}

        public Segment getSegment(int segmentIdentity)
		{
			SegmentIterator iterator = null;            
			Segment segment = null;
            
			iterator = this.getSegmentIterator();
			segment = iterator.next();
            while (segment != null && segment.Identity != segmentIdentity)
            {
                segment = iterator.next();
            }                
			return segment;
		}

		private class MessageSegmentIterator : Segment, SegmentIterator
		{
			private int current;
			private int nByteCount;
			private int idIndex;

			public MessageSegmentIterator()
			{
				current = 0;
			}
			
			public Segment next()
			{
				Segment segment = null;
				if (Message.messageBytes != null && current < Message.messageBytes.Length)
					{
						try
						{
							if (Message.messageBytes.Length - current < 8)
							{
								throw new IOException();
							}
							idIndex = current + 8;
                            nByteCount = (Message.messageBytes[current + 4] & 0xFF) << 24 | (Message.messageBytes[current + 5] & 0xFF) << 16 | (Message.messageBytes[current + 6] & 0xFF) << 8 | Message.messageBytes[current + 7] & 0xFF;
							if (nByteCount < 0 || nByteCount > Message.messageBytes.Length - current - 8)
							{
								throw new IOException();
							}
							segment = this;
							current += 8 + nByteCount;
						}
						catch (IOException)
						{
							current = Message.messageBytes.Length;
						}
					}
				return segment;
			}
			
			public int Identity2
			{
				get
				{
					return (Message.messageBytes[idIndex - 8] & 0xFF) << 24 | (Message.messageBytes[idIndex - 7] & 0xFF) << 16 | (Message.messageBytes[idIndex - 6] & 0xFF) << 8 | Message.messageBytes[idIndex - 5] & 0xFF;
				}
			}

			int Segment.Identity
			{
				get
				{
					return Identity2;
				}
			}
			
			public Byte[] getBytes()
			{
				Byte[] segmentData = new Byte[nByteCount];
                Array.Copy(Message.messageBytes, idIndex, segmentData, 0, nByteCount);
				return segmentData;
			}

            public BigEndianBinaryReader openDataInputStream()
			{
                MemoryStream stream = new MemoryStream(Message.messageBytes, idIndex, nByteCount);
                return new BigEndianBinaryReader(stream);
			}
		}
	}
}
