/*
 * Marks a packet handler class with the packet type it handles, so HandlerRegistry can map that
 * type to the class.
 */
using System;

namespace NetworkShared.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HandlerRegisterAttribute : System.Attribute
    {
        public HandlerRegisterAttribute(PacketType packetType)
        {
            PacketType = packetType;
        }

        public PacketType PacketType { get; set; }
    }
}
