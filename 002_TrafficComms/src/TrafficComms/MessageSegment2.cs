/*
 * Parses a server dialog segment, identity 103, into a title, a name, OK and cancel commands and a
 * list of typed items, and turns the user's answers into a MessageResponseSegment2. The
 * constructor reads everything at once from the source segment's stream, creating each item from
 * its type byte and letting the item read its own body. GetResponse collects the answerable items
 * by reference, so the values held by those objects when the response is built are the ones
 * serialized. getBytes and openDataInputStream throw, so this segment is read-only.
 */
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

        /// <summary>
        /// Reads a server dialog from the segment's data, every value big-endian:
        /// title (UTF), name (UTF), OK command id (int32) and title (UTF), cancel command id
        /// (int32) and title (UTF), item count (int32), then each item as its type byte, its body
        /// length (int32) and the body that the item's own Read takes. An item of an unknown type
        /// is skipped by its length.
        /// </summary>
        public MessageSegment2(Segment segment)
        {
            _basicSegment = segment;
            BigEndianBinaryReader din = segment.openDataInputStream();
            _title = din.ReadUTF();
            _name = din.ReadUTF();
            _okCommand = new Command(din.ReadInt32(), din.ReadUTF());
            _cancelCommand = new Command(din.ReadInt32(), din.ReadUTF());

            int itemCount = din.ReadInt32();
            for (int i = 0; i < itemCount; i++)
            {
                byte itemType = din.ReadByte();
                int itemLength = din.ReadInt32();
                Item item = null;
                // Type bytes 1, 2, 3 and 4 select image, single-choice, text and edit items, and
                // ChoiceItem's own type selects a ChoiceItem; any other value leaves item null.
                switch (itemType)
                {
                    case ImageItem.nTYPE:
                        item = new ImageItem();
                        break;
                    case SingleChoiceItem.nTYPE:
                        item = new SingleChoiceItem();
                        break;
                    case TextItem.nTYPE:
                        item = new TextItem();
                        break;
                    case EditItem.nTYPE:
                        item = new EditItem();
                        break;
                    case ChoiceItem.nTYPE:
                        item = new ChoiceItem();
                        break;
                }

                if (item != null)
                {
                    // The item's Read must consume exactly its body, because itemLength is used
                    // only to skip unknown types; a Read that takes more or fewer bytes shifts
                    // every later item.
                    item.Read(din);
                    mItems.Add(item);
                }
                else
                {
                    // Skips an unknown item by its declared length, so the next type byte is read
                    // from the right place.
                    din.BaseStream.Seek(itemLength, System.IO.SeekOrigin.Current);
                }
            }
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
                // Only items the user can answer go into the response. A plain TextItem and an
                // ImageItem are left out, while an EditItem passes even though it derives from
                // TextItem.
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

        /// <summary>
        /// Returns the first item with a matching id, or null if no item has it.
        /// </summary>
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
            // Because of this, a MessageSegment2 cannot be passed to
            // MessageBuilder.WriteSegment(Segment).
            throw new Exception(ResourceStrings.UnsupportedOperationMessage());
        }

        public BigEndianBinaryReader openDataInputStream()
        {
            throw new Exception(ResourceStrings.UnsupportedOperationMessage());
        }
    }
}
