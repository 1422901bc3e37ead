/*
 * Defines a segment's identity, bytes and data reader, and an iterator that returns null at the
 * end.
 */
using System;

namespace TrafficComms
{
    public interface Segment
    {
        int Identity { get; }
        Byte[] getBytes();
        BigEndianBinaryReader openDataInputStream();
    }

    public interface SegmentIterator
    {
        Segment next();
    }
}
