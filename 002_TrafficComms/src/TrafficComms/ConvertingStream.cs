/*
 * Wraps another stream and can pass each byte block through a conversion delegate.
 * BigEndianBinaryReader and BigEndianBinaryWriter set this delegate to ByteReverser.ReverseBytes
 * and switch it on only around numeric reads and writes. Reads convert the bytes after the inner
 * stream returns them, writes convert them before handing them on, and all other members forward
 * straight to the inner stream. The asynchronous read path wraps the inner result so EndRead can
 * find the buffer to convert. ByteReverser, below, reverses a block in place only when its length
 * is 2, 4, 8 or 16.
 */
using System;
using System.IO;

using Crypto;

namespace TrafficComms
{
    public class ConvertingStream : Stream
    {
        /// <summary>
        /// A conversion works in place on the count bytes starting at offset.
        /// </summary>
        public delegate void Conversion(byte[] buffer, int offset, int count);

        private bool m_ConversionOn = false;
        private Stream m_Stream;

        private Conversion m_CurrentConversion = null;

        public ConvertingStream(Stream stream)
        {
            m_Stream = stream;
            m_ConversionOn = false;
            // Starts switched off with a do-nothing conversion, so until configured the stream
            // behaves like the inner one.
            m_CurrentConversion = new Conversion(IdentityTransform);
        }

        public void IdentityTransform(byte[] buffer, int offset, int count)
        {
        }

        public void Convert(byte[] buffer, int offset, int count)
        {
            if (ConversionOn)
            {
                CurrentConversion(buffer, offset, count);
            }
        }

        public bool ConversionOn
        {
            get { return m_ConversionOn; }
            set { m_ConversionOn = value; }
        }

        public Conversion CurrentConversion
        {
            get { return m_CurrentConversion; }
            set
            {
                // A null assignment is ignored and the previous conversion is kept, so Convert
                // never calls a null delegate.
                if (value != null)
                {
                    m_CurrentConversion = value;
                }
            }
        }

        public override bool CanRead
        {
            get { return m_Stream.CanRead; }
        }

        public override bool CanWrite
        {
            get { return m_Stream.CanWrite; }
        }

        public override bool CanSeek
        {
            get { return m_Stream.CanSeek; }
        }

        public override long Length
        {
            get { return m_Stream.Length; }
        }

        public override long Position
        {
            get { return m_Stream.Position; }
            set { m_Stream.Position = value; }
        }

        /// <summary>
        /// The inner result is wrapped together with the buffer and offset so EndRead can convert
        /// the bytes once they arrive; AsyncState on the wrapper still returns the caller's state.
        /// </summary>
        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count,
            AsyncCallback callback, object state)
        {
            IAsyncResult result = m_Stream.BeginRead(buffer, offset, count, callback, state);
            return new ConvertedAsyncResult(result, state, offset, count, buffer);
        }

        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count,
            AsyncCallback callback, object state)
        {
            // The caller's buffer is converted in place before the write starts, so it holds the
            // converted bytes afterwards. The inner result is returned unwrapped, which is why
            // EndWrite passes it straight through.
            Convert(buffer, offset, count);
            return m_Stream.BeginWrite(buffer, offset, count, callback, state);
        }

        public override void Close()
        {
            m_Stream.Close();
        }

        public override int EndRead(IAsyncResult ar)
        {
            // Accepts only the wrapper returned by BeginRead; any other IAsyncResult fails this
            // cast. Only the bytes actually read are converted.
            ConvertedAsyncResult converted = (ConvertedAsyncResult)ar;
            int result = m_Stream.EndRead(converted.InnerResult);
            Convert(converted.Buffer, converted.Offset, result);
            return result;
        }

        public override void EndWrite(IAsyncResult ar)
        {
            m_Stream.EndWrite(ar);
        }

        public override void Flush()
        {
            m_Stream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int result = m_Stream.Read(buffer, offset, count);
            // Converts only the count actually read, so with ByteReverser a short read, say 3 of 4
            // requested bytes, is left unreversed.
            Convert(buffer, offset, result);
            return result;
        }

        /// <summary>
        /// A single byte goes through a one-element buffer so the same conversion applies; the -1
        /// at end of stream is returned without conversion.
        /// </summary>
        public override int ReadByte()
        {
            int result = m_Stream.ReadByte();
            if (result >= 0)
            {
                byte[] buffer = new byte[1];
                buffer[0] = (byte)result;
                Convert(buffer, 0, 1);
                return buffer[0];
            }
            else
            {
                return result;
            }
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            return m_Stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            m_Stream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Converts the caller's array in place before writing it.
            Convert(buffer, offset, count);
            m_Stream.Write(buffer, offset, count);
        }

        public override void  WriteByte(byte value)
        {
            byte[] buffer = new byte[1];
            buffer[0] = value;
            Convert(buffer, 0, 1);
            m_Stream.WriteByte(buffer[0]);
        }

        /// <summary>
        /// Carries the caller's buffer, offset and state alongside the inner asynchronous result,
        /// and defers completion and waiting to the inner result.
        /// </summary>
        private class ConvertedAsyncResult : IAsyncResult
        {
            IAsyncResult m_AsyncResult;
            object m_ClientState;

            private int m_Offset;
            private int m_Count;
            private byte[] m_Buffer;

            public ConvertedAsyncResult(IAsyncResult ar, object clientState, int offset, int count, byte[] buffer)
            {
                m_AsyncResult = ar;
                m_ClientState = clientState;
                m_Offset = offset;
                m_Count = count;
                m_Buffer = buffer;
            }

            public int Offset
            {
                get { return m_Offset; }
            }

            public int Count
            {
                get { return m_Count; }
            }

            public byte[] Buffer
            {
                get { return m_Buffer; }
            }

            public IAsyncResult InnerResult
            {
                get { return m_AsyncResult; }
            }



            #region IAsyncResult Members

            bool IAsyncResult.IsCompleted
            {
                get { return m_AsyncResult.IsCompleted; }
            }

            System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle
            {
                get { return m_AsyncResult.AsyncWaitHandle; }
            }

            object IAsyncResult.AsyncState
            {
                get { return m_ClientState; }
            }

            bool IAsyncResult.CompletedSynchronously
            {
                get { return m_AsyncResult.CompletedSynchronously; }
            }

            #endregion
        }
    }
}
namespace Crypto
{
    internal class ByteReverser
    {
        /// <summary>
        /// Swaps bytes from both ends toward the middle, so 01 02 03 04 becomes 04 03 02 01. Any
        /// other length, including 1, leaves the buffer unchanged, which is why single bytes and
        /// booleans pass through intact even while conversion is on.
        /// </summary>
        public static void ReverseBytes(byte[] buffer, int offset, int count)
        {
            if (count == 16 || count == 8 || count == 4 || count == 2)
            {
                for (int i = offset, j = offset + count - 1; i < j; i++, j--)
                {
                    byte temp = buffer[j];
                    buffer[j] = buffer[i];
                    buffer[i] = temp;
                }
            }
        }
    }
}
