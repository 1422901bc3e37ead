/*
 * Defines an incident with an id, a position, an optional angle, a description and a type, filled
 * from a stream by Read.
 */
using System;

namespace TrafficComms.Incident
{
	public interface Incident
	{
        int Id { get; }
        short X { get; }
        short Y { get; }
        short Angle { get; }
        bool HasAngle { get; }
        string Description { get; }
        Byte Type { get; }
        void Read(BigEndianBinaryReader stream);
	}
}
