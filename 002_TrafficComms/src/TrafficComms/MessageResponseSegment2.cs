/*
 * Builds the response segment, identity 104, that answers a server dialog; it holds the dialog
 * name, the pressed command and the items whose values are returned. getBytes serializes these
 * once and caches the result, so items added or changed after the first call are not included.
 * openDataInputStream is not supported and throws.
 */
using System;
using System.IO;
using System.Collections;
using Crypto;


namespace TrafficComms 
{
    public class MessageResponseSegment2 : Segment
    {
        public const int nSEGMENT_IDENTITY = 104;
        ArrayList responseItems = new ArrayList();
        byte[] segmentBytes;
        string name ;
        int nCommand;

        public MessageResponseSegment2(string name,int command)
        {
            this.name = name;
            this.nCommand = command;
        }

        ////////////start IEnumerator//////////////
        public IEnumerator GetEnumerator()
        {
            return responseItems.GetEnumerator();
        }

        public void AddRange(ArrayList values)
        {
            this.responseItems.AddRange(values);
        }

        public void Add (Item item)
        {
            this.responseItems.Add(item);
        }
        ////////////end IEnumerator//////////////
        
        private void writeSegment()
        {
            // Once segmentBytes is set, later calls return at once. If an item's WriteResponse
            // throws, the field stays null and the next call starts over.
            if(segmentBytes!=null)
                return ;
            MemoryStream memoryStream = null;
            BigEndianBinaryWriter dataOutputStream = null;
            try 
            {
                memoryStream = new MemoryStream();                
                dataOutputStream = new BigEndianBinaryWriter(memoryStream);                
                dataOutputStream.Write(name);
                // Writes one byte: 1 when the command is 0, and 0 for any other command.
                dataOutputStream.Write(Convert.ToByte(0 == nCommand));
                // The count includes every added item, and each item then writes its own type byte
                // and fields.
                dataOutputStream.Write(responseItems.Count);
                foreach(Item item in responseItems)
                {
                    item.WriteResponse(dataOutputStream);
                }
                segmentBytes = memoryStream.ToArray();
            } 
            finally 
            {
                if (memoryStream != null) 
                {
                    memoryStream.Close();
                }
                if (dataOutputStream != null) 
                {
                    dataOutputStream.Close();
                }
            }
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
            writeSegment();
            return this.segmentBytes;
        }

        public BigEndianBinaryReader openDataInputStream()
        {
            throw new Exception(ResourceStrings.UnsupportedOperationMessage());
        }
    }
}
