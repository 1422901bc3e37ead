/*
 * Holds one image entry of a server dialog with its title and raw bytes. MessageSegment2 fills it
 * through Read, while its WriteResponse always throws, so image entries cannot be sent back in a
 * response.
 */
using System;
using System.IO;
using Crypto;

namespace TrafficComms
{
	public class ImageItem:Item
	{
		public const Byte nTYPE = 1	;
        int m_nItemId;
        byte[] m_Image;
        string m_Title;

        public ImageItem()
		{
		}

        public ImageItem(int nItemId, byte[] image, int nImageSize)
        {
            this.m_nItemId = nItemId;
            // Copies the whole image array, so later changes to the caller's array do not reach
            // this item. An item made with the parameterless constructor and filled by Read keeps
            // the id 0.
            this.m_Image = new Byte[image.Length];
            image.CopyTo(this.m_Image, 0);
        }

        public ImageItem(int nItemId, string strTitle, byte[] image, int nImageSize)
            : this(nItemId, image, nImageSize)
        {
            this.m_Title = strTitle;
        }

        public string Title
        {
            get
            {
                return this.m_Title;
            }
        }

        public void Read(BigEndianBinaryReader stream)
		{
            m_Title = stream.ReadUTF();
            int nImageSize = stream.ReadInt32();
            // A negative size is rejected with an IOException; otherwise exactly that many bytes
            // are read, one at a time.
            if (nImageSize < 0)
            {
                throw new IOException();
            }
            MemoryStream imageStream = new MemoryStream();
            for (int nLoop = 0; nLoop < nImageSize; nLoop++)
            {
                imageStream.WriteByte(stream.ReadByte());
            }
            m_Image = imageStream.ToArray();
		}
		
		public void WriteResponse(BigEndianBinaryWriter stream)
		{
			throw new ApplicationException(ResourceStrings.ResponseNotSupportedMessage());
		}
		public int ItemId
		{
			get
			{
				return this.m_nItemId;
			}
		}
		public Byte ItemType
		{
			get
			{
				return ImageItem.nTYPE;
			}
		}
	}
}
