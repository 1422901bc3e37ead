/*
 * Parses a segment of traffic incidents. PalmIncidentDataSegment reads an incident count, then for
 * each incident a type byte and an Int32 payload length. Types 1 and 2 are read field by field by
 * MCSensorIncident and MCInfoIncident, and any other type is skipped by seeking past its payload.
 * Both incident classes read big-endian fields, with each optional part preceded by a boolean
 * flag, and their getters for optional values throw when that flag was false. The segment object
 * keeps only the parsed incidents.
 */
using System;
using System.Collections;
using System.IO;

using Crypto;

namespace TrafficComms.Incident
{
    public class MCSensorIncident : Incident
    {
        public const byte nType = 1;
        
        int id;
        int speed;
        Int16 x;
        Int16 y;
        Int16 angle;
        String description;
        bool hasAngle;
        bool hasDescription;
        
        public MCSensorIncident()
        {
        }

        public MCSensorIncident(int id, int speed, Int16 x, Int16 y, Int16 angle, bool hasAngle, String description)
        {
            this.id = id;
            this.speed = speed;
            this.x = x;
            this.y = y;
            this.angle = angle;
            this.hasAngle = hasAngle;
            this.description = description;           
        }

        public int Id
        {
            get { return id; }
        }

        public Int16 X
        {
            get { return x; }
        }

        public Int16 Y
        {
            get { return y; }
        }

        public Int16 Angle
        {
            get 
            {
                // Throws an ApplicationException unless HasAngle is true, so callers must check
                // HasAngle first.
                if (!HasAngle)
                {
                    throw new ApplicationException(ResourceStrings.ResourceTextAt406());
                }
                return angle; 
            }
        }

        public bool HasAngle
        {
            get { return hasAngle; }
        }

        public String Description
        {
            get { return description; }
        }

        public Byte Type
        {
            get { return nType; }
        }

        /// <summary>
        /// Layout: Int32 id, Int32 speed, Int16 x, Int16 y, boolean angle flag, Int16 angle only if
        /// flagged, boolean description flag, UTF description only if flagged. When a flag is
        /// false, nothing is consumed for that field and it keeps its previous value.
        /// </summary>
        public void Read(TrafficComms.BigEndianBinaryReader stream)
        {
            id = stream.ReadInt32();
            speed = stream.ReadInt32();
            x = stream.ReadInt16();
            y = stream.ReadInt16();
            hasAngle = stream.ReadBoolean();
            if (hasAngle)
            {
                angle = stream.ReadInt16();
            }
            hasDescription = stream.ReadBoolean();
            if (hasDescription)
            {
                description = stream.ReadUTF();
            }
        }

        public int Speed
        {
            get { return speed; }
        }

        public bool HasDescription
        {
            get { return hasDescription; }
        }
    }

    public class MCInfoIncident : Incident
    {
        public const byte nType = 2;
        int id;
        Int16 xPos;
        Int16 yPos;
        Int16 angle;
        String description;
        String intersection;
        String road;

        bool hasAngle;
        bool hasIntersection;

        public MCInfoIncident()
        {
        }

        public MCInfoIncident(int id, Int16 x, Int16 y, Int16 angle, bool hasAngle, String description)
        {
            this.id = id;
            this.xPos = x;
            this.yPos = y;
            this.angle = angle;
            this.hasAngle = hasAngle;
            this.description = description;
        }

        public int Id
        {
            get { return id; }
        }

        public Int16 X
        {
            get { return xPos; }
        }

        public Int16 Y
        {
            get { return yPos; }
        }

        public Int16 Angle
        {
            get
            {
                if (!HasAngle)
                {
                    throw new ApplicationException(ResourceStrings.ResourceTextAt406());
                }
                return angle;
            }
        }

        public bool HasAngle
        {
            get { return hasAngle; }
        }

        public String Description
        {
            get { return description; }
        }

        public Byte Type
        {
            get { return nType; }
        }

        /// <summary>
        /// Layout: Int32 id, Int16 x, Int16 y, boolean angle flag, optional Int16 angle, UTF
        /// description (always present), boolean intersection flag, optional UTF intersection, UTF
        /// road (always present).
        /// </summary>
        public void Read(BigEndianBinaryReader stream)
        {
            this.id = stream.ReadInt32();
            this.xPos = stream.ReadInt16();
            this.yPos = stream.ReadInt16();
            this.hasAngle = stream.ReadBoolean();
            if (hasAngle)
            {
                this.angle = stream.ReadInt16();
            }
            this.description = stream.ReadUTF();
            this.hasIntersection = stream.ReadBoolean();
            if (hasIntersection)
            {
                this.intersection = stream.ReadUTF();
            }
            this.road = stream.ReadUTF();
        }

        public String Interstate
        {
            // Returns the intersection text read by Read and throws an ApplicationException when
            // none was present; HasInterstate reports the same flag.
            get 
            {
                if (!hasIntersection)
                {
                    throw new ApplicationException(ResourceStrings.ResourceTextAt206());
                }
                return intersection;
            }
        }

        public bool HasInterstate
        {
            get { return hasIntersection; }
        }

        public String Road
        {
            get { return road; }
        }

    }

    public class PalmIncidentDataSegment : Segment
    {
        public const int nSEGMENT_IDENTITY = 102;

        ArrayList incidents = new ArrayList();

        /// <summary>
        /// Reads the whole segment during construction from the stream the given segment opens; a
        /// zero or negative count gives an empty list, and a read failure throws out of the
        /// constructor.
        /// </summary>
        public PalmIncidentDataSegment(Segment segment)
        {
            BigEndianBinaryReader din = segment.openDataInputStream();

            int incCount = din.ReadInt32();

            for (int i = 0; i < incCount; i++)
            {
                // Read as one raw byte, so byte reversal never touches it.
                Byte incType = din.ReadByte();
                int incLength = din.ReadInt32();
                // For known types the length is not checked; the incident's own Read decides how
                // many bytes it consumes.
                Incident newIncident = null;
                switch (incType)
                {
                    case MCSensorIncident.nType:
                        newIncident = new MCSensorIncident();
                        break;

                    case MCInfoIncident.nType:
                        newIncident = new MCInfoIncident();
                        break;

                }

                if (newIncident != null)
                {
                    newIncident.Read(din);                    
                    incidents.Add(newIncident);
                }
                else
                {
                    // Unknown types are skipped relative to the current position, so type 7 with
                    // length 12 moves 12 bytes on to the next type byte. This relies on the
                    // reader's base stream supporting Seek.
                    din.BaseStream.Seek(incLength, System.IO.SeekOrigin.Current);                                                                                            
                }
            }
        }

        /// <summary>
        /// Holds MCSensorIncident and MCInfoIncident objects in stream order.
        /// </summary>
        public ArrayList Incidents
        {
            get { return incidents; }
        }

        /// <summary>
        /// These Segment members are not available on the parsed view and always throw.
        /// </summary>
        public int Identity { get { throw new Exception(ResourceStrings.UnsupportedOperationMessage()); }  }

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
