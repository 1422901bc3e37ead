/*
 * A choice question that is read from a server message and answered back. Read fills the id, title
 * and option list, and the options are exposed as a data-bindable list for the UI to toggle.
 * WriteResponse then sends back the ids of the options marked selected.
 */
using System;
using System.Collections;

namespace TrafficComms
{
    /// <summary>
    /// Summary description for ChoiceItem.
    /// </summary>
    public class ChoiceItem : System.ComponentModel.IListSource, Item
    {
        public const byte nTYPE = 5;
        private const byte nRESPONSETYPE = 2; 
        
        private int mItemId;
        private string mTitle;

        ArrayList mOptions = new ArrayList();


        public ChoiceItem()
        {
        }

        /// <summary>
        /// Layout: Int32 item id, UTF title, Int32 option count, then for each option an Int32 id,
        /// a boolean selected flag and a UTF text; a count of zero or less yields no options.
        /// </summary>
        public void Read(BigEndianBinaryReader stream)
        {
            mItemId = stream.ReadInt32();
            mTitle = stream.ReadUTF();
            int numOptions = stream.ReadInt32();
            for (int i=0;i<numOptions;i++)
            {
                int optId = stream.ReadInt32();
                bool sel = stream.ReadBoolean();
                string optText = stream.ReadUTF();
                AppendOption(optId, optText, sel);
            }
        }

        /// <summary>
        /// Sends a one-byte response type, the Int32 item id, the Int32 number of selected options
        /// and then their ids in list order. Example: with options 4 and 9 selected it writes 2,
        /// the id, 2, 4, 9.
        /// </summary>
        public void WriteResponse(BigEndianBinaryWriter stream)
        {
            stream.Write(nRESPONSETYPE);
            stream.Write(mItemId);
            ArrayList selectedOptions = new ArrayList();
            foreach (Option o in mOptions)
            {
                if (o.Selected)
                {
                    selectedOptions.Add(o);
                }
            }
            stream.Write(selectedOptions.Count);
            foreach (Option o in selectedOptions)
            {
                stream.Write(o.Id);
            }
            
        }

        public int ItemId { get { return mItemId; } }
        public byte ItemType { get { return nTYPE; } }
        public ArrayList Options { get { return mOptions; } }

        private void AppendOption(int nOptionId, string OptionText, bool bSelected)
        {
            mOptions.Add(new Option(nOptionId, OptionText, bSelected));
        }

        /// <summary>
        /// False tells data binding that GetList returns the option list itself rather than a list
        /// of lists.
        /// </summary>
        public bool ContainsListCollection { get { return false; } }
        public IList GetList()
        {
            return mOptions;
        }

    }
}
