/*
 * Accumulates encoded dialog items in a buffer. Build then puts a header in front of them, and
 * Segment packs the result into a message so tests get a Segment read back out of a built message.
 * Each item helper writes its fields through Item, which frames them and bumps the count that
 * Build writes before the items. Build does not clear the buffer, so calling it again repeats the
 * same items.
 */
using System;
using System.IO;
using TrafficComms;

namespace Traffic.Tests
{
    /// <summary>
    /// Writes a server dialog (segment 103) in the layout MessageSegment2 reads.
    /// </summary>
    public class DialogBytes
    {
        /// <summary>
        /// These are the framed items in the order added; count is how many there are.
        /// </summary>
        readonly MemoryStream items = new MemoryStream();
        int count;

        public DialogBytes Item(byte type, Action<BigEndianBinaryWriter> body)
        {
            MemoryStream b = new MemoryStream();
            body(new BigEndianBinaryWriter(b));
            BigEndianBinaryWriter w = new BigEndianBinaryWriter(items);
            // The body goes to its own stream first, so its byte length is known and can be
            // written between the type byte and the body.
            w.Write(type); w.Write((int)b.Length); w.Write(b.ToArray());
            count++;
            return this;
        }

        public DialogBytes Edit(int id, string title, string text)
        {
            return Item(EditItem.nTYPE, w => { w.Write(id); w.Write(title); w.Write(text); });
        }

        public DialogBytes Text(int id, string title, string text)
        {
            return Item(TextItem.nTYPE, w => { w.Write(id); w.Write(title); w.Write(text); });
        }

        public DialogBytes Single(int id, string title, int selected, params string[] options)
        {
            return Item(SingleChoiceItem.nTYPE, w =>
            {
                // The true flag precedes the selected option's id. Options are written as id and
                // text pairs with ids from 0, so selected 2 is the third option.
                w.Write(id); w.Write(title); w.Write(true); w.Write(selected); w.Write(options.Length);
                for (int i = 0; i < options.Length; i++) { w.Write(i); w.Write(options[i]); }
            });
        }

        public DialogBytes Choice(int id, string title, params string[] options)
        {
            return Item(ChoiceItem.nTYPE, w =>
            {
                w.Write(id); w.Write(title); w.Write(options.Length);
                // Each option is written as its id, a false flag, then its text.
                for (int i = 0; i < options.Length; i++) { w.Write(i); w.Write(false); w.Write(options[i]); }
            });
        }

        public byte[] Build(string title, string name)
        {
            MemoryStream m = new MemoryStream();
            BigEndianBinaryWriter w = new BigEndianBinaryWriter(m);
            w.Write(title); w.Write(name);
            // Two commands, OK and Cancel, each as code and label, come between the title and name
            // and the item count.
            w.Write(Command.nOK); w.Write("OK");
            w.Write(Command.nCANCEL); w.Write("Cancel");
            w.Write(count);
            w.Write(items.ToArray());
            return m.ToArray();
        }

        public Segment Segment(string title, string name)
        {
            MessageBuilder builder = new MessageBuilder();
            // The bytes make a round trip through MessageBuilder, so the segment comes back framed
            // as a message gives it.
            builder.WriteSegment(MessageSegment2.nSEGMENT_IDENTITY, Build(title, name));
            return builder.getMessage().getSegment(MessageSegment2.nSEGMENT_IDENTITY);
        }
    }
}
