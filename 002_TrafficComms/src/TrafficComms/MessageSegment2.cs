using System;
using System.Collections;
using Crypto;

namespace TrafficComms 
{
    public class MessageSegment2 : Segment
    {
        public const int nSEGMENT_IDENTITY = 103;
        ArrayList mItems = new ArrayList();
        Segment _basicSegment;
        Command _okCommand,_cancelCommand;
        string _title,_name;

        public MessageSegment2()
        {
        }

        ///////////start IEnumerator///////////////////
        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
        public ArrayList Items
        {
            get
            {
                return this.mItems;
            }
        }

        ///////////end IEnumerator/////////////////////

        public MessageResponseSegment2 GetResponse(int commandPressed)
        {
            MessageResponseSegment2 response = new MessageResponseSegment2(this._name,commandPressed);
            foreach(Item item in this.Items)
            {
                if(item is EditItem || item is SingleChoiceItem|| item is ChoiceItem)
                {
                    response.Add(item);
                }
            }
            return response;
        }

        public string Title
        {
            get
            {
                return _title;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }
        public Command OKCommand
        {
            get
            {
                return this._okCommand;
            }
        }

        public Command CancelCommand
        {
            get
            {
                return this._cancelCommand;
            }
        }

        public Item GetItem(int itemId)
        {
            foreach (Item i in this.Items)
            {
                if (i.ItemId == itemId)
                {
                    return i;
                }
            }
            return null;
        }

        public int Identity
        {
            get
            {
                return nSEGMENT_IDENTITY;
            }
        }
        public byte[] getBytes()
        {
            throw new Exception(ResourceStrings.UnsupportedOperationMessage());
        }

        public BigEndianBinaryReader openDataInputStream()
        {
            throw new Exception(ResourceStrings.UnsupportedOperationMessage());
        }
    }
}
