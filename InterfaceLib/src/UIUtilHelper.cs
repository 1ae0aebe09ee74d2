/*
 * Turns a raw parameter value into display text using the parameter's metadata. The device
 * overload takes a per-device override for beginIndex, or else the template protocol's entry, and
 * passes it to the generic formatter. That formatter chooses by kind: bit, combined field,
 * enumeration, converter, or plain value. Missing metadata yields an empty string.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace InterfaceLib
{
    public class UIUtilHelper
    {
        public static string GetParamDispContent<T>(int devAddr, ushort beginIndex, T vals, Device dev) where T : IConvertible
        {
            ParamItemMeta item = null;
            // An override takes precedence over the template protocol's entry for the same index.
            if (dev.DevMeta.Overrides.ContainsKey(beginIndex))
            {
                item = dev.DevMeta.Overrides[beginIndex];
            }
            else
            {
                item = dev.DevMeta.TemplateProtocol.GetParamItemMeta(beginIndex);
            }

            return GetParamDispContent(devAddr, beginIndex, vals, item);
        }

        public static string GetParamDispContent<T>(int devAddr, ushort beginIndex, T vals, ParamItemMeta paramMeta)
            where T : IConvertible
        {
            string retContent = string.Empty;
            if (paramMeta != null)
            {
                if (paramMeta.IsBits)
                {
                    // Any nonzero numeric value converts to true.
                    bool val = Convert.ToBoolean(vals);
                    // The bit position is the index modulo 8; for example index 13 gives position
                    // 5.
                    byte pos = (byte)(beginIndex % 8);

                    if (paramMeta.BlurConvertor != null)
                    {
                        // With a BlurConvertor set, bit parameters show empty text.
                        retContent = "";
                    }
                    else if (paramMeta.BoolDispContents != null &&
                             paramMeta.BoolDispContents.ContainsKey(pos))
                    {
                        // The label pair holds the false text at [0] and the true text at [1].
                        retContent = val ? paramMeta.BoolDispContents[pos][1] : paramMeta.BoolDispContents[pos][0];
                    }
                    else
                    {
                        retContent = val.ToString();
                    }
                }
                else if (paramMeta.IsCombine || paramMeta.IsCombineData)//这两个是一样的
                {
                    byte pos = (byte)(beginIndex % 8);
                    // Convert.ToUInt16 throws OverflowException for negative values or values
                    // above 65535.
                    UInt16 val = Convert.ToUInt16(vals);

                    // A label is used only when ValueFields[0] lists the position and
                    // CompDispContents has text for this exact value.
                    if (paramMeta.ValueFields != null && paramMeta.ValueFields.Count != 0 && paramMeta.ValueFields[0].ContainsKey(pos) &&
                       paramMeta.CompDispContents.ContainsKey(pos) &&
                        paramMeta.CompDispContents[pos].Item2.ContainsKey(val)
                        )
                    {
                        val = Convert.ToUInt16(vals);
                        retContent = paramMeta.CompDispContents[pos].Item2[val];
                    }
                    else//打印数值
                    {
                        UInt16 tempVal = Convert.ToUInt16(val);
                        retContent = tempVal.ToString();
                    }

                    // A non-null converter for this position replaces any text chosen above;
                    // certain DTNO, Index and position pairs pass a flag, so DTNO 27, Index 1 and
                    // index 12 give position 4 and Flag_F5.
                    if (paramMeta.CompConvertor.ContainsKey(pos) == true && paramMeta.CompConvertor[pos] != null)
                    {
                        //机组数据
                        if ((21 == paramMeta.DTNO) && (1 == paramMeta.Index) && (0 == pos))
                        {
                            retContent = paramMeta.CompConvertor[pos].Foward(val, BitParam.Flag_F1).ToString();
                        }
                        //风机转速
                        else if ((27 == paramMeta.DTNO) && (1 == paramMeta.Index) && (0 == pos))
                        {
                            retContent = paramMeta.CompConvertor[pos].Foward(val, BitParam.Flag_F4).ToString();
                        }
                        else if ((27 == paramMeta.DTNO) && (1 == paramMeta.Index) && (4 == pos))
                        {
                            retContent = paramMeta.CompConvertor[pos].Foward(val, BitParam.Flag_F5).ToString();
                        }
                        //电脑板
                        //分离板
                        else if ((31 == paramMeta.DTNO) && (1 == paramMeta.Index) && (0 == pos))
                        {
                            retContent = paramMeta.CompConvertor[pos].Foward(val, BitParam.Flag_F2).ToString();
                        }
                        else if ((31 == paramMeta.DTNO) && (1 == paramMeta.Index) && (4 == pos))
                        {
                            retContent = paramMeta.CompConvertor[pos].Foward(val, BitParam.Flag_F3).ToString();
                        }
                        else
                        {
                            // Every other combination converts the value as a double without a
                            // flag.
                            retContent = paramMeta.CompConvertor[pos].Foward(Convert.ToDouble(val)).ToString();
                        }
                    }
                }
                else if (paramMeta.IsEnum)
                {
                    UInt16 val = Convert.ToUInt16(vals);
                    // Enum labels come from the first ValueFields map, keyed by the value; unknown
                    // values show as numbers.
                    if (paramMeta.ValueFields != null && paramMeta.ValueFields.Count != 0 && paramMeta.ValueFields[0].ContainsKey(val))
                    {
                        retContent = paramMeta.ValueFields[0][val];
                    }
                    else
                    {
                        retContent = val.ToString();
                    }
                }
                else if (paramMeta.IXConvertor != null)
                {
                    retContent = paramMeta.IXConvertor.Foward(Convert.ToDouble(vals)).ToString();
                }
                else
                {
                    // Values of no special kind use their own ToString.
                    retContent = vals.ToString();

                }
            }

            return retContent;
        }


        /// <summary>
        /// Leaves all formatting to the device itself.
        /// </summary>
        public static string GetParamDispContent(Device dev, ushort beginIndex)
        {
            return dev.GetParamDispValue(beginIndex);
        }
    }
}
