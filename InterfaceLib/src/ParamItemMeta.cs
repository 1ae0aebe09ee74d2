/*
 * Describes one protocol parameter item: kind flags, names, value tables and converters. It also
 * turns an index plus a raw value into display text or a database parameter name. For bit and
 * combine items a single item covers several values. The position within the item is the low byte
 * of the index modulo 8, and it selects the entry in ValueFields[0], RefrenceValueFields,
 * BoolDispContents or CompDispContents. Other items use Name and RefrenceName directly.
 * UnitDatabaseTableMeta calls GetDBParamName to name insert parameters and reads IsBits and IsEnum
 * to pick column types.
 */
using System;
using System.Collections.Generic;

namespace InterfaceLib
{
    /// <summary>
    /// 协议元数据
    /// </summary>
    public class ParamItemMeta
    {
        #region Members

        private bool _isBits;
        private bool _isCombine;
        private bool _isCombineData;
        private bool _isEnum;
        private bool _isString;
        private bool _isMultiValueCollection;
        private bool _isLanguageNeutral;
        #endregion

        #region Properties

        /// <summary>
        /// 比特数据（每个比特有0和1两种状态）
        /// </summary>
        public bool IsBits
        {
            get { return _isBits; }
            set { _isBits = value; }
        }
        /// <summary>
        /// 组合数据发送，回送6位，发送8位
        /// 一个数据项将Bits,Combine,MultiValue各业务恰好
        /// 分割为低中高三个部分，其余值均不发生
        /// </summary>
        public bool IsCombine
        {
            get { return _isCombine; }
            set { _isCombine = value; }
        }

        /// <summary>
        /// 组合数据监测，发送回送都是6位
        /// </summary>
        public bool IsCombineData
        {
            get { return _isCombineData; }
            set { _isCombineData = value; }
        }
        /// <summary>
        /// 枚举，使用此对象从ValueFields找到对应的显示内容
        /// </summary>
        public bool IsEnum
        {
            get { return _isEnum; }
            set { _isEnum = value; }
        }

        public bool IsString
        {
            get { return _isString; }
            set { _isString = value; }
        }
        /// <summary>
        /// 一个对象内部多个值
        /// </summary>
        public bool IsMultiValueCollection
        {
            get { return _isMultiValueCollection; }
            set { _isMultiValueCollection = value; }
        }
        /// <summary>
        /// 数据型别
        /// </summary>
        public byte DTNO { get; set; }
        /// <summary>
        /// 数据项序号
        /// </summary>
        public byte Index { get; set; }
        /// <summary>
        /// 匿名数据项的起止序号
        /// </summary>
        public byte BeginIndex { get; set; }
        public byte EndIndex { get; set; }
        /// <summary>
        /// DB参考名称
        /// </summary>
        public string RefrenceName { get; set; }
        /// <summary>
        /// 语言无关值项
        /// </summary>
        public Dictionary<int, string> RefrenceValueFields { get; set; }
        /// <summary>
        /// 数据项名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 数据项的值列表
        /// </summary>
        /// <value><c>ValueFields</c>.</value>
        public List<Dictionary<int, string>> ValueFields { get; set; }
        /// <summary>
        /// 布尔值显示的内容
        /// </summary>
        public Dictionary<int, string[]> BoolDispContents { get; set; }
        /// <summary>
        /// 组合值显示的值列表和单位
        /// </summary>
        public Dictionary<int, Tuple<int, Dictionary<int, string>>> CompDispContents { get; set; }
        /// <summary>
        /// 组合值的单位
        /// </summary>
        public Dictionary<int, string> CompUnit { get; set; }

        /// <summary>
        /// 组合值显示的内容
        /// </summary>
        public Dictionary<int, IXConvertorBase> CompConvertor
        {
            get;
            set;
        }
        /// <summary>
        /// 数据项的定义类型
        /// </summary>
        public string RawDataType { get; set; }
        /// <summary>
        /// 语言无关的标志
        /// </summary>
        public bool IsLanguageNeutral
        {
            get { return _isLanguageNeutral; }
            set { _isLanguageNeutral = value; }
        }
        /// <summary>
        /// 多项数据的翻译器
        /// </summary>
        public IXConvertorBase IXConvertor { get; set; }
        /// <summary>
        /// 多项数据模糊翻译器
        /// </summary>
        public IXConvertorBase BlurConvertor { get; set; }
        /// <summary>
        /// 实际值单位
        /// </summary>
        public string Unit { get; set; }
        #endregion

        /// <summary>
        /// 获取参数显示名称
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetDispName(ushort index)
        {
            // Example: index 0x010B gives 0x0B = 11, and 11 % 8 = 3. The high byte of the index
            // never affects the position.
            byte paramValueIndex = (byte)((index & 0xff) % 8);
            if (_isBits || _isCombine || _isCombineData)
            {
                // The name is read from the first value table at the position. A missing key
                // throws KeyNotFoundException, and an empty list throws
                // ArgumentOutOfRangeException.
                return ValueFields[0][paramValueIndex];
            }
            // Enum, string and plain items all use the single item Name, whatever the index.
            return Name;
        }
        /// <summary>
        /// 获取参数数据库对应参数名
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetDBParamName(ushort index)
        {
            byte paramValueIndex = (byte)((index & 0xff) % 8);
            if (_isBits || _isCombine || _isCombineData)
            {
                // RefrenceValueFields is keyed by the same 0 to 7 position as ValueFields[0].
                return RefrenceValueFields[paramValueIndex];
            }
            return RefrenceName;
        }
        /// <summary>
        /// 获取布尔参数的显示内容: the text of the bit (low byte of the index modulo 8) for val
        /// </summary>
        public string GetBoolDispContent(ushort index, bool val)
        {
            // There is no kind check here. BoolDispContents needs an entry for the position whose
            // array holds the false text at 0 and the true text at 1.
            return BoolDispContents[(index & 0xff) % 8][val ? 1 : 0];
        }
        /// <summary>
        /// 获取参数值的显示内容
        /// </summary>
        /// <param name="index"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public string GetDispValue(ushort index, double val)
        {
            byte paramValueIndex = (byte)((index & 0xff) % 8);
            // The branches are tested in order. A bits item with no text for this position falls
            // through to the enum test and then the combine test.
            if (_isBits && BoolDispContents.ContainsKey(paramValueIndex))
            {
                // Any nonzero value counts as true, including 0.5 and negative numbers.
                if (val !=0)
                {
                    return BoolDispContents[paramValueIndex][1].ToString();
                }
                else
                {
                    return BoolDispContents[paramValueIndex][0].ToString();
                }
            }
            else if (_isEnum)
            {
                // Convert.ToInt32 rounds halves to even, so 2.5 gives 2 and 3.5 gives 4. NaN or
                // values outside int range throw OverflowException.
                int inValue = (int)Convert.ToInt32(val);
                if (ValueFields[0].ContainsKey(inValue))
                {
                    return ValueFields[0][inValue];
                }
            }
            else if (_isCombine && CompDispContents.ContainsKey(paramValueIndex))
            {
                // Uses the same rounding as the enum branch. Only Item2, the value-to-text map, is
                // used here.
                int inValue = (int)Convert.ToInt32(val);
                if (CompDispContents[paramValueIndex].Item2.ContainsKey(inValue))
                {
                    return CompDispContents[paramValueIndex].Item2[inValue];
                }
            }
            // Falls back to the raw number through double.ToString in the current culture, so 21.5
            // may show as "21,5".
            return val.ToString();
        }
    }
}
