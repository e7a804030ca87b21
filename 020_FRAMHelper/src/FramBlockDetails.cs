/*
 * Dictionary key for one decoded group, compared by reference, not contents.
 */
using AppFrameWork;
using System;

namespace FRAMHelper
{
    public class FramBlockDetails
    {
        public string ID { get; set; }
        public int Index { get; set; }
    }
}
