/*
 * Pairs a segment identity with its data array, kept by reference, for MessageBuilder to
 * serialize.
 */
namespace TrafficComms
{
    public class SegmentEntry
    {
        public int m_segmentID;
        public byte[] m_data;

        public SegmentEntry(int segmentID, byte[] data)
        {
            m_segmentID = segmentID;
            m_data = data;
        }
    }
}
