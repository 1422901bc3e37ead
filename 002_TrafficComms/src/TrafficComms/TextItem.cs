/*
 * Defines a read-only text item and an edit item that shares its layout. Both read an id, a title
 * and a text, and both answer with response type 1, the id and the current Text.
 */
using System;

namespace TrafficComms
{	
	public class TextItem: Item
	{
		public const Byte nTYPE = 3;
		private const Byte nRESPONSETYPE = 1;
		int mItemId;
		string mTitle;
		string mText;
		public string Title
		{
			get
			{
				return this.mTitle;
			}
		}
		public string Text 
		{
			get
			{
				return this.mText;
			}
			set
			{
				this.mText = value;
			}
		}
		public void Read(BigEndianBinaryReader stream)
		{
			this.mItemId = stream.ReadInt32();
			this.mTitle = stream.ReadUTF();
			this.mText = stream.ReadUTF();
		}
		
		public void WriteResponse(BigEndianBinaryWriter stream)
		{		
			stream.Write(TextItem.nRESPONSETYPE);// a text item
			stream.Write(this.mItemId);
			stream.Write(this.mText);            
		}
		public int ItemId
		{
			get
			{
				return this.mItemId;
			}
		}
		public Byte ItemType
		{
			get
			{
				return TextItem.nTYPE;
			}
		}
	}
	/// <summary>
	/// Listing Item again makes calls through Item use the hiding ItemType, which gives 4, while a
	/// TextItem reference still gives 3.
	/// </summary>
	public class EditItem:TextItem,Item
	{
		public new const Byte nTYPE = 4;
		public new Byte ItemType
		{
			get
			{
				return EditItem.nTYPE;
			}
		}
	}
}
