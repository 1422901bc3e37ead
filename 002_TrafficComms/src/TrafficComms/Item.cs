/*
 * Defines the members that each dialog item implements: reading its body, writing a response, an
 * id and a type.
 */
using System;

namespace TrafficComms
{
	public interface Item
	{
        void Read(BigEndianBinaryReader stream);
        void WriteResponse(BigEndianBinaryWriter stream);
		int ItemId
		{
			get;
		}
		Byte ItemType
		{
			get;
		}
	}
}
