/*
 * Builds dialog segments with DialogBytes. It checks that MessageSegment2 reads the title, name,
 * commands and items, and passes over an item with an unknown id. It checks that GetResponse
 * writes back only answerable items in a fixed layout. Last, it checks that a ConvertingStream
 * reverses bytes only within the range actually read.
 */
using System.IO;
using TrafficComms;
using Xunit;

namespace Traffic.Tests
{
    public class MessageSegment2Tests
    {
        [Fact]
        public void ReadsTheDialogAndSkipsUnknownItems()
        {
            Segment segment = new DialogBytes()
                .Text(1, "Note", "Pick a city")
                .Item(99, w => w.Write(new byte[] { 1, 2, 3 }))
                .Single(2, "City", 1, "Springfield", "Rivertown")
                .Edit(3, "Email", "a@b.c")
                .Choice(4, "Extras", "One", "Two")
                .Segment("Change City", Message.MessageServiceMapResponse);

            MessageSegment2 dialog = new MessageSegment2(segment);

            Assert.Equal("Change City", dialog.Title);
            // The expected name comes from the response message type given to Segment, not from
            // the title.
            Assert.Equal("change-map", dialog.Name);
            Assert.Equal(Command.nOK, dialog.OKCommand.Id);
            Assert.Equal("Cancel", dialog.CancelCommand.Title);
            // Item 99 is skipped with its three bytes, so the five items written give four.
            Assert.Equal(4, dialog.Items.Count);
            Assert.Equal("Pick a city", ((TextItem)dialog.GetItem(1)).Text);
            SingleChoiceItem city = (SingleChoiceItem)dialog.GetItem(2);
            Assert.Equal(1, city.SelectedItem);
            Assert.Equal("Rivertown", ((Command)city.Options[1]).Title);
            Assert.IsType<EditItem>(dialog.GetItem(3));
            Assert.Equal(2, ((ChoiceItem)dialog.GetItem(4)).Options.Count);
        }

        [Fact]
        public void GetResponseWritesTheAnswersOfTheEditableItems()
        {
            MessageSegment2 dialog = new MessageSegment2(new DialogBytes()
                .Text(1, "Note", "text is not answered")
                .Single(2, "City", 0, "Springfield", "Rivertown")
                .Edit(3, "Email", "")
                .Segment("Register", Message.MessageServiceRegisterResponse));
            ((SingleChoiceItem)dialog.GetItem(2)).SelectedItem = 1;
            ((EditItem)dialog.GetItem(3)).Text = "me@example.org";

            // The expected layout is the name, true, and an answer count of 2. Then the choice:
            // type byte 2, id 2, and two ints holding 1. Then the edit: type byte 1, id 3 and its
            // text. The text item adds nothing.
            MessageResponseSegment2 response = dialog.GetResponse(Command.nOK);

            Assert.Equal(MessageResponseSegment2.nSEGMENT_IDENTITY, response.Identity);
            BigEndianBinaryReader r = new BigEndianBinaryReader(new MemoryStream(response.getBytes()));
            Assert.Equal("change-register", r.ReadUTF());
            Assert.True(r.ReadBoolean());
            Assert.Equal(2, r.ReadInt32());
            Assert.Equal(2, r.ReadByte());
            Assert.Equal(2, r.ReadInt32());
            Assert.Equal(1, r.ReadInt32());
            Assert.Equal(1, r.ReadInt32());
            Assert.Equal(1, r.ReadByte());
            Assert.Equal(3, r.ReadInt32());
            Assert.Equal("me@example.org", r.ReadUTF());
            // Position equal to length proves nothing is written after the last answer.
            Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
        }

        [Fact]
        public void TheReaderConvertsOnlyTheBytesReadWhereTheyWereRead()
        {
            // Four bytes asked for at offset 2; the stream holds only two.
            ConvertingStream stream = new BigEndianBinaryReader(new MemoryStream(new byte[] { 1, 2 })).ConvertingStream;
            stream.ConversionOn = true;
            byte[] buffer = { 9, 9, 0, 0, 0, 0 };
            // Only two bytes exist, so Read returns 2; those two land reversed at offsets 2 and 3,
            // and the bytes around them stay as they were.
            Assert.Equal(2, stream.Read(buffer, 2, 4));
            Assert.Equal(new byte[] { 9, 9, 2, 1, 0, 0 }, buffer);

            stream = new BigEndianBinaryReader(new MemoryStream(new byte[] { 1, 2, 3, 4 })).ConvertingStream;
            stream.ConversionOn = true;
            buffer = new byte[4];
            // The asynchronous BeginRead and EndRead path converts too: 1,2,3,4 comes back as
            // 4,3,2,1.
            Assert.Equal(4, stream.EndRead(stream.BeginRead(buffer, 0, 4, null, null)));
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, buffer);
        }
    }
}
