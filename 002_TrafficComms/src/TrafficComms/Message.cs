/*
 * Wraps the bytes of one protocol message as a sequence of segments. Each segment is an 8-byte
 * header holding an identity and a data length, both big-endian 32-bit integers, followed by that
 * many data bytes. MessageSegmentIterator is both the iterator and the segment it returns, so
 * every next() call moves the same object on and a returned segment is valid only until the next
 * call. getSegment walks that iterator and returns the first segment with the wanted identity, or
 * null.
 */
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

        private Byte[] messageBytes;

        public Message(Byte[] message)
		{
            messageBytes = message;
		}

        /// <summary>
        /// Returns the stored array itself, not a copy; the constructor likewise keeps the caller's
        /// array.
        /// </summary>
        public Byte[] toBytes()
        {
            return messageBytes;
        }

        public SegmentIterator getSegmentIterator()
		{
			return new MessageSegmentIterator(messageBytes);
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
			// Each message keeps its own bytes, so a message built while another is read does not
			// change what the other's iterator reads.
			private Byte[] messageBytes;

			public MessageSegmentIterator(Byte[] messageBytes)
			{
				this.messageBytes = messageBytes;
				current = 0;
			}
			
			public Segment next()
			{
				Segment segment = null;
				if (messageBytes != null && current < messageBytes.Length)
					{
						try
						{
							if (messageBytes.Length - current < 8)
							{
								throw new IOException();
							}
							idIndex = current + 8;
                            // Decodes the length from header bytes 4 to 7, most significant first:
                            // 00 00 00 02 gives 2, and a first byte of 0x80 or more gives a
                            // negative number.
                            nByteCount = (messageBytes[current + 4] & 0xFF) << 24 | (messageBytes[current + 5] & 0xFF) << 16 | (messageBytes[current + 6] & 0xFF) << 8 | messageBytes[current + 7] & 0xFF;
							// Rejects negative lengths and any length that runs past the array;
							// with 10 bytes and current at 0, the limit is 2.
							if (nByteCount < 0 || nByteCount > messageBytes.Length - current - 8)
							{
								throw new IOException();
							}
							segment = this;
							current += 8 + nByteCount;
						}
						catch (IOException)
						{
							// A malformed header ends the iteration: current jumps to the end, so
							// this call and every later call return null.
							current = messageBytes.Length;
						}
					}
				return segment;
			}
			
			public int Identity2
			{
				get
				{
					return (messageBytes[idIndex - 8] & 0xFF) << 24 | (messageBytes[idIndex - 7] & 0xFF) << 16 | (messageBytes[idIndex - 6] & 0xFF) << 8 | messageBytes[idIndex - 5] & 0xFF;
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
                Array.Copy(messageBytes, idIndex, segmentData, 0, nByteCount);
				return segmentData;
			}

            public BigEndianBinaryReader openDataInputStream()
			{
                MemoryStream stream = new MemoryStream(messageBytes, idIndex, nByteCount);
                return new BigEndianBinaryReader(stream);
			}
		}
	}
}
