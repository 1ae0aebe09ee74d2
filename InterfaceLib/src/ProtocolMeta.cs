/*
 * Describes one protocol's parameters as a 128 by 256 table of IRawDataCodec entries addressed by
 * data type (dt) and position. A ushort parameter index carries dt in its high byte and position
 * in its low byte. Every lookup clears the position's low nibble, so one codec covers sixteen
 * positions. For the bit and composite data types listed in P7EFrameHelper, the low nibble selects
 * a sub-field of that codec's metadata. Label and unit lookups let a convertor's non-empty unit
 * replace the stored unit.
 */
using System;
using System.Linq;

namespace InterfaceLib
{
    /// <summary>
    /// Value type returned by GetParamLabelInfo; its fields stay null when no codec or sub-field
    /// matches.
    /// </summary>
    public struct ParamLabelInfo
    {
        public string Name { get; set; }
        public string Unit { get; set; }
        public IXConvertorBase IXConvertor { get; set; }
        public string RefrenceName { get; set; }
    }

    public class ProtocolMeta
    {
        public string Catagory { get; set; }

        public string Id { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Joins the three fields with underscores, e.g. "X", "1", "2" gives "X_1_2"; GetId builds
        /// its key through ProtUtil instead.
        /// </summary>
        public string Key { get { return string.Format("{0}_{1}_{2}", Catagory, Id, Version); } }

        public ProtocolMeta()
        {

        }

        /// <summary>
        /// Rows are dt 0 to 127 and columns positions 0 to 255, so a dt of 128 or more lies outside
        /// the table. The static sizes are set before this instance initializer runs.
        /// </summary>
        private IRawDataCodec[,] _paramItems = new IRawDataCodec[_dtCount, _dtItemCount];

        private static int _dtCount = 128; //128

        private static int _dtItemCount = 256; //256

        public ParamItemMeta GetParamItemMeta(byte dt, byte pos)
        {
            byte newPos = (byte)(pos & 0xF0);
            IRawDataCodec iRawData = _paramItems[dt, newPos];

            if (iRawData != null)
            {
                return iRawData.ItemMeta;
            }

            return null;
        }

        /// <summary>
        /// Example: index 0x1234 gives dt 0x12, position 0x34, column 0x30, offset 4 and comDt
        /// 0x123. For a bit or composite comDt, the parameter exists only if offset 4 is a key of
        /// the first ValueFields map; otherwise any codec in the slot suffices.
        /// </summary>
        public bool IsParamExisting(ushort index)
        {
            byte dt = (byte)((index >> 8) & 0xFF);
            byte dtPos = (byte)(index & 0xFF);
            IRawDataCodec iRawData;

            int comDt = (index >> 4) & 0xFFF;
            byte newPos = (byte)(dtPos & 0xF0);
            if (P7EFrameHelper.BitsDT.Contains(comDt) || P7EFrameHelper.CompDT.Contains(comDt))
            {

                byte offset = (byte)(dtPos & 0x0F);
                iRawData = _paramItems[dt, newPos];

                if (iRawData != null)
                {
                    if (iRawData.ItemMeta.ValueFields[0].ContainsKey(offset))
                    {
                        return true;
                    }
                }
            }
            else
            {
                iRawData = _paramItems[dt, newPos];
                if (iRawData != null)
                {
                    return true;
                }
            }

            return false;
        }

        public ParamItemMeta GetParamItemMeta(ushort index)
        {
            byte dt = (byte)((index >> 8) & 0xFF);
            byte dtPos = (byte)(index & 0xFF);
            byte newPos = (byte)(dtPos & 0xF0);
            IRawDataCodec iRawData;

            iRawData = _paramItems[dt, newPos];

            if (iRawData != null)
            {
                return iRawData.ItemMeta;
            }

            return null;
        }

        /// <summary>
        /// For bit and composite types, the name and reference name come from the sub-field at the
        /// offset, otherwise from the item. Only composite types read CompUnit and CompConvertor by
        /// the low nibble; bit types use the item's Unit and IXConvertor. With no codec, every
        /// field is null.
        /// </summary>
        public ParamLabelInfo GetParamLabelInfo(ushort index)
        {
            byte dt = (byte)((index >> 8) & 0xFF);
            byte dtPos = (byte)(index & 0xFF);
            IRawDataCodec iRawData = null;
            ParamLabelInfo paramLabelInfo = new ParamLabelInfo();

            int comDt = (index >> 4) & 0xFFF;
            byte newPos = (byte)(dtPos & 0xF0);
            if (P7EFrameHelper.BitsDT.Contains(comDt) || P7EFrameHelper.CompDT.Contains(comDt))
            {
                iRawData = _paramItems[dt, newPos];

                if (iRawData != null)
                {
                    byte offset = (byte)(dtPos & 0x0F);
                    if (iRawData.ItemMeta.ValueFields[0].ContainsKey(offset))
                    {
                        paramLabelInfo.Name = iRawData.ItemMeta.ValueFields[0][offset];

                        paramLabelInfo.RefrenceName = iRawData.ItemMeta.RefrenceValueFields[offset];
                    }
                }
            }
            else
            {
                iRawData = _paramItems[dt, newPos];
                if (iRawData != null)
                {
                    paramLabelInfo.Name = iRawData.ItemMeta.Name;

                    paramLabelInfo.RefrenceName = iRawData.ItemMeta.RefrenceName;
                }
            }

            if (iRawData != null)
            {
                if (P7EFrameHelper.CompDT.Contains(comDt))
                {
                    if (iRawData.ItemMeta.CompUnit.ContainsKey(index & 0x0F))
                    {
                        paramLabelInfo.Unit = iRawData.ItemMeta.CompUnit[index & 0x0F];
                    }

                    if (iRawData.ItemMeta.CompConvertor.ContainsKey(index & 0x0F))
                    {
                        paramLabelInfo.IXConvertor = iRawData.ItemMeta.CompConvertor[index & 0x0F];
                    }

                    if (paramLabelInfo.IXConvertor != null)
                    {
                        string tmpUnit = paramLabelInfo.IXConvertor.GetUnit();
                        if (tmpUnit != string.Empty)
                        {
                            paramLabelInfo.Unit = tmpUnit;
                        }
                    }
                }
                else
                {
                    paramLabelInfo.Unit = iRawData.ItemMeta.Unit;
                    paramLabelInfo.IXConvertor = iRawData.ItemMeta.IXConvertor;
                    if (paramLabelInfo.IXConvertor != null)
                    {
                        string tmpUnit = paramLabelInfo.IXConvertor.GetUnit();
                        if (tmpUnit != string.Empty)
                        {
                            paramLabelInfo.Unit = tmpUnit;
                        }
                    }
                }
            }

            return paramLabelInfo;
        }

        /// <summary>
        /// Ignores sub-fields and composite units and reads only the slot codec's item-level unit.
        /// If the slot is empty, it returns an empty string.
        /// </summary>
        public string GetUnitName(ushort index)
        {
            byte dt = (byte)((index >> 8) & 0xFF);
            byte dtPos = (byte)(index & 0xFF);
            IRawDataCodec iRawData = null;
            string unitName = String.Empty;

            byte newPos = (byte)(dtPos & 0xF0);
            iRawData = _paramItems[dt, newPos];

            if (iRawData != null)
            {
                unitName = iRawData.ItemMeta.Unit;

                IXConvertorBase convertor = iRawData.ItemMeta.IXConvertor;

                if (convertor != null)
                {
                    string tmpUnit = convertor.GetUnit();
                    if (tmpUnit != string.Empty)
                    {
                        unitName = tmpUnit;
                    }
                }
            }

            return unitName;
        }

        public IRawDataCodec GetIRawDataCodec(byte dt, byte pos)
        {
            byte newPos = (byte)(pos & 0xF0);

            return _paramItems[dt, newPos];
        }

        /// <summary>
        /// Stores at pos unmasked, while every getter clears the low nibble, so a codec is found
        /// only if registered at a multiple of 16.
        /// </summary>
        public void SetIRawDataCodec(byte dt, byte pos, IRawDataCodec codec)
        {
            _paramItems[dt, pos] = codec;
        }

        /// <summary>
        /// Uses the same ProtUtil key builder as ProtocolMetas, so this id matches its registry
        /// keys.
        /// </summary>
        public string GetId()
        {
            return ProtUtil.GetKeyByProtTypeDevIdAndVersion(Catagory, Id, Version);
        }
    }
}
