/*
 * Codec for one parameter item: decodes from a binary reader for a device, reporting values to an
 * IDataPeek, and encodes an int.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

namespace InterfaceLib
{
    public interface IRawDataCodec
    {
        ParamItemMeta ItemMeta { get; set; }

        IJConverter XConverter { get; set; }

        /// <summary>
        /// pos is passed by ref, so the codec can advance the caller's read position.
        /// </summary>
        int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime, IDataPeek peeker);

        void EnCode(BinaryWriter writer, int data);
    }
}
