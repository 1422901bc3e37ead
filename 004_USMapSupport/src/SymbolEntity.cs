/*
 * Point entity with a caption; after the header come a big-endian caption length, one byte per
 * character, and then PX and PY.
 */
using System.Text;

namespace USMapSupport
{
	public class SymbolEntity : Entity
	{
		short captionLength;
		string caption;
		byte px;
		byte py;

		public short CaptionLength { get { return captionLength; } }
		public string Caption { get { return caption; } }
		public byte PX { get { return px; } }
		public byte PY { get { return py; } }

		public override void Init(byte[] data, int offset)
		{
			base.Init(data, offset);

			BinaryUtil bu = new BinaryUtil(data, offset + 10);
			captionLength = bu.ReadBEInt16();
			
			StringBuilder sb = new StringBuilder();
			// Each byte becomes the char with that code, and a negative length gives an empty
			// caption.
			for (int i = 0; i < captionLength; i++)
				sb.Append((char)bu.ReadByte());

			caption = sb.ToString();
			px = bu.ReadByte();
			py = bu.ReadByte();
			
			// The box spans one unit on each side of (X, Y).
			boundaryRectangle.Set(Y + 1, X - 1, Y - 1, X + 1);
		}
	}
}
