/*
 * Turns a raw HiQnet byte list of a given serial type into a list of packets.
 */
using Foundation.Enumerations;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IHiQnetStringAnalyzer
    {
        List<ITPCBytePacket> AnalyzeHiQnetString(List<byte> hiQnetString, SerialType stringType);
    }
}
