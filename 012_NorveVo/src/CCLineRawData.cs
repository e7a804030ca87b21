/*
 * Holds a private byte list and two public string fields; the constructor initializes none of
 * them.
 */
using System;
using System.Collections.Generic;

namespace NorveVo
{
    public class CCLineRawData
    {
        private List<Byte> Rawdata;

        public string packettype;

        public string packetdesc;

        public CCLineRawData()
        {

        }


    }
}
