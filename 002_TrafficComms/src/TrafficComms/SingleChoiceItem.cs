/*
 * Holds a dialog item whose options are a list of Command objects, one of them selected, and
 * exposes that list for data binding through IListSource. Read fills the item from the dialog
 * segment, the SelectedItem setter records the user's choice, and WriteResponse sends the chosen
 * option's id back. Option is a separate value type holding an id, a title and a selection flag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Crypto;

namespace TrafficComms
{
	public class SingleChoiceItem:IListSource,Item
	{
		public const Byte nTYPE = 2;
		private const byte nRESPONSETYPE = 2;
		int mItemId;
		string mTitle;
        bool mSelectItem = false;
		int mSelectedItem;
        ArrayList mOptions = new ArrayList();

		public SingleChoiceItem()
		{
		}
		public void Read(BigEndianBinaryReader stream)
		{
			this.mItemId = stream.ReadInt32();
			this.mTitle = stream.ReadUTF();
			// A flag says whether a selected option id follows. Without it no id is read, and
			// mSelectedItem keeps its default of 0.
			this.mSelectItem = stream.ReadBoolean();
			if (this.mSelectItem)
			{
				this.mSelectedItem = stream.ReadInt32();
			}
			int nTotalOptions = stream.ReadInt32();
			for (int nLoop = 0; nLoop < nTotalOptions;)
			{
				int optionId = stream.ReadInt32();
				string title = stream.ReadUTF();
				AppendOption(optionId, title, this.mSelectItem && optionId == this.mSelectedItem);
				nLoop++;
			}
		}
		
		public void WriteResponse(BigEndianBinaryWriter stream)
		{
			stream.Write(SingleChoiceItem.nRESPONSETYPE);
			stream.Write(this.mItemId);
            stream.Write(1); //has only 1 selected item
            // Writes type 2, the item id, a count of 1 and the Id of the Command at position
            // mSelectedItem in the options list.
            stream.Write(((Command)this.mOptions[this.mSelectedItem]).Id);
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
				return SingleChoiceItem.nTYPE;
			}
		}
		public string Title
		{
			get
			{
				return this.mTitle;
			}
		}
		public ArrayList Options
		{
			get
			{
				return this.mOptions;
			}
		}
		public int SelectedItem
		{
			get
			{
				return this.mSelectedItem;
			}
			set
			{
				// Only values at or above the option count are rejected; an accepted value also
				// sets the selection flag.
				if (value >= this.mOptions.Count)
				{
					throw new ApplicationException(ResourceStrings.SelectionOutOfRangeMessage());
				}
				this.mSelectItem = true;
				this.mSelectedItem = value;
			}
		}
		private void AppendOption(int nOptionId, string OptionText,bool bSelected)
		{
			this.mSelectItem = true;
			if(bSelected)
			{
				this.mSelectedItem = nOptionId;
			}
			this.mOptions.Add(new Command(nOptionId, OptionText));
		}
		
		public bool ContainsListCollection
		{
			get
			{
				return false;
			}
		}

        public IList GetList()
		{
            return this.mOptions;
		}

	}
	/// <summary>
	/// Because Option is a struct, it is copied on assignment, so setting Selected on a copy leaves
	/// the original unchanged.
	/// </summary>
	public struct Option
	{
		int mId;
		string mTitle;
		bool mSelected;
		public int Id
		{
			get
			{
				return this.mId;
			}
		}
		public string Title
		{
			get
			{
				return this.mTitle;
			}
		}
		public bool Selected
		{
			get
			{
				return this.mSelected;
			}
			set
			{
				this.mSelected = value;
			}
		}
		public Option(int optionId, string title, bool selected)
		{
			this.mId = optionId;
			this.mTitle = title;
			this.mSelected = selected;
		}
	}
}
