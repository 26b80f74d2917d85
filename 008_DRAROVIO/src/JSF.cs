/*
 * Groups fixed values for a sonar data format: a sample buffer size and numeric codes for sonar,
 * subbottom, side-scan and serial data, together with a struct that mirrors a message header field
 * by field.
 */
using System;
using System.IO.MemoryMappedFiles;

namespace DRAROVIO
{
    class JSF
    {
        public const int SAMPLE_BUFFER_SIZE = 500000;

        public const int JSF_SONAR_DATA     = 0x50; // 0x50 Sonar related messages
        public const int JSF_SUBBOTTOM_DATA = 0x00; // DRAROVIO related message

        public const int JSF_SIDESCAN_LOW = 0x14;
        public const int JSF_SIDESCAN_HI  = 0x15;

        public const int JSF_RAW_SERIAL    = 0x64; // Nav data strings
        public const int JSF_PARSED_SERIAL = 0x65;

        public JSF()
        {
        }

        /// <summary>
        /// The field widths total 16 bytes in declaration order, and every field sits on its
        /// natural alignment, so the default sequential layout adds no padding.
        /// </summary>
        public struct SSHeaderStruct
        {
            public Int16 m_Marker;
            public byte m_VersionNumber;
            public byte m_SessionId;
            public Int16 m_MessageType;
            public byte m_CommandType;
            public byte m_Subsystem;
            public byte m_Channel;
            public byte m_Sequence;
            public Int16 m_Reserved;
            public UInt32 m_MsgSize;
        }
    }
}
