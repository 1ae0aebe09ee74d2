/*
 * Turns a raw integer reading into a display value by one of two paths chosen from _iConvertInfo.
 * In pressure mode the reading plus a refrigerant-specific offset indexes a lookup table, and the
 * result is multiplied by 4 when the imperial flag is set. In temperature mode the reading is
 * returned as ℃, or converted to ℉. The static constructor builds both tables once, and each
 * instance reads the flags and refrigerant type again on every call. Foward(double) truncates and
 * delegates to the int overload, GetUnit labels the result from the same flags, and -100 means no
 * value.
 */
namespace InterfaceLib
{
    /// <summary>
    /// 压力和压力对应的饱和温度转换
    /// Pa取值有效范围-70到70
    /// </summary>
    public class CeVskPaConvertor : IXConvertorBase
    {
        /// <summary>
        /// Filled only by InitR22PresTable and read only in the R22 branch of Foward, where index 0
        /// stands for input -56.
        /// </summary>
        private static double[] _r22TempPresTable;
        /// <summary>
        /// Filled only by InitR410APresTable and read only in the R410A branch of Foward, where
        /// index 0 stands for input -70.
        /// </summary>
        private static double[] _r410ATempPresTable;

        /// <summary>
        /// Both tables are filled once, before any instance is used; their sizes set the valid
        /// input ranges in Foward.
        /// </summary>
        static CeVskPaConvertor()
        {
            // 127 entries for R22 cover inputs -56 to 70 via the offset of 56.
            _r22TempPresTable = new double[127];
            // 142 entries for R410A cover inputs -70 to 71 via the offset of 70.
            _r410ATempPresTable = new double[142];
            // Both init calls must come after the two array allocations above, because they write
            // straight into those arrays; run any earlier, the first assignment would hit a null
            // reference.
            InitR22PresTable();
            // The order of the two fills does not matter, since each touches only its own array.
            InitR410APresTable();
        }


        /// <summary>
        /// The static constructor is guaranteed to run before this constructor, so every instance
        /// finds both tables already filled.
        /// </summary>
        public CeVskPaConvertor(IConvertInfo iConvertInfo) : base(iConvertInfo)
        {

        }

        /// <summary>
        /// Index i holds the R22 value for input i - 56; entries must stay increasing for the
        /// lookup to be meaningful.
        /// </summary>
        protected static void InitR22PresTable()
        {
            // Lowest R22 entry, returned for input -56; anything lower fails the bound check in
            // Foward and gives -100.
            _r22TempPresTable[0] = 45.86;
            _r22TempPresTable[1] = 49.47;
            _r22TempPresTable[2] = 52.20;
            _r22TempPresTable[3] = 55.06;
            _r22TempPresTable[4] = 58.04;
            _r22TempPresTable[5] = 61.15;
            _r22TempPresTable[6] = 64.39;
            _r22TempPresTable[7] = 67.76;
            _r22TempPresTable[8] = 71.28;
            _r22TempPresTable[9] = 74.94;
            _r22TempPresTable[10] = 78.74;
            _r22TempPresTable[11] = 82.70;
            _r22TempPresTable[12] = 86.82;
            _r22TempPresTable[13] = 91.10;
            _r22TempPresTable[14] = 95.54;
            _r22TempPresTable[15] = 100.16;
            _r22TempPresTable[16] = 104.95;
            _r22TempPresTable[17] = 109.92;
            _r22TempPresTable[18] = 115.07;
            _r22TempPresTable[19] = 120.41;
            _r22TempPresTable[20] = 125.94;
            _r22TempPresTable[21] = 131.68;
            _r22TempPresTable[22] = 137.61;
            _r22TempPresTable[23] = 143.75;
            _r22TempPresTable[24] = 150.11;
            _r22TempPresTable[25] = 156.68;
            _r22TempPresTable[26] = 163.48;
            _r22TempPresTable[27] = 170.50;
            _r22TempPresTable[28] = 177.76;
            _r22TempPresTable[29] = 185.25;
            _r22TempPresTable[30] = 192.99;
            _r22TempPresTable[31] = 200.98;
            _r22TempPresTable[32] = 209.22;
            _r22TempPresTable[33] = 217.72;
            _r22TempPresTable[34] = 226.48;
            _r22TempPresTable[35] = 235.52;
            _r22TempPresTable[36] = 244.83;
            _r22TempPresTable[37] = 254.42;
            _r22TempPresTable[38] = 264.29;
            _r22TempPresTable[39] = 274.46;
            _r22TempPresTable[40] = 284.93;
            _r22TempPresTable[41] = 295.70;
            _r22TempPresTable[42] = 306.78;
            _r22TempPresTable[43] = 318.17;
            _r22TempPresTable[44] = 329.89;
            _r22TempPresTable[45] = 341.93;
            _r22TempPresTable[46] = 354.3;
            _r22TempPresTable[47] = 367.01;
            _r22TempPresTable[48] = 380.06;
            _r22TempPresTable[49] = 393.47;
            _r22TempPresTable[50] = 407.23;
            _r22TempPresTable[51] = 421.35;
            _r22TempPresTable[52] = 435.84;
            _r22TempPresTable[53] = 450.7;
            _r22TempPresTable[54] = 465.94;
            _r22TempPresTable[55] = 481.57;
            // Index 56 is where input 0 lands for R22, so Foward(0) in metric pressure mode
            // returns 497.59.
            _r22TempPresTable[56] = 497.59;
            _r22TempPresTable[57] = 514.01;
            _r22TempPresTable[58] = 530.83;
            _r22TempPresTable[59] = 548.06;
            _r22TempPresTable[60] = 565.71;
            _r22TempPresTable[61] = 583.78;
            _r22TempPresTable[62] = 602.28;
            _r22TempPresTable[63] = 621.22;
            _r22TempPresTable[64] = 640.59;
            _r22TempPresTable[65] = 660.42;
            _r22TempPresTable[66] = 680.7;
            _r22TempPresTable[67] = 701.44;
            _r22TempPresTable[68] = 722.65;
            _r22TempPresTable[69] = 744.33;
            _r22TempPresTable[70] = 766.50;
            _r22TempPresTable[71] = 789.15;
            _r22TempPresTable[72] = 812.29;
            _r22TempPresTable[73] = 835.93;
            _r22TempPresTable[74] = 860.08;
            _r22TempPresTable[75] = 884.75;
            _r22TempPresTable[76] = 909.93;
            _r22TempPresTable[77] = 935.64;
            _r22TempPresTable[78] = 961.89;
            _r22TempPresTable[79] = 988.67;
            _r22TempPresTable[80] = 1016;
            _r22TempPresTable[81] = 1043.9;
            _r22TempPresTable[82] = 1072.3;
            _r22TempPresTable[83] = 1101.4;
            _r22TempPresTable[84] = 1130.9;
            _r22TempPresTable[85] = 1161.1;
            _r22TempPresTable[86] = 1191.9;
            _r22TempPresTable[87] = 1223.2;
            _r22TempPresTable[88] = 1255.2;
            _r22TempPresTable[89] = 1287.8;
            _r22TempPresTable[90] = 1321;
            _r22TempPresTable[91] = 1354.8;
            _r22TempPresTable[92] = 1389;
            _r22TempPresTable[93] = 1424.3;
            _r22TempPresTable[94] = 1460.1;
            _r22TempPresTable[95] = 1496.5;
            _r22TempPresTable[96] = 1533.5;
            _r22TempPresTable[97] = 1571.2;
            _r22TempPresTable[98] = 1609.6;
            _r22TempPresTable[99] = 1648.7;
            _r22TempPresTable[100] = 1688.5;
            _r22TempPresTable[101] = 1729;
            _r22TempPresTable[102] = 1770.2;
            _r22TempPresTable[103] = 1812.1;
            _r22TempPresTable[104] = 1854.8;
            _r22TempPresTable[105] = 1898.2;
            _r22TempPresTable[106] = 1942.3;
            _r22TempPresTable[107] = 1987.55;
            _r22TempPresTable[108] = 2032.8;
            _r22TempPresTable[109] = 2079.65;
            _r22TempPresTable[110] = 2126.5;
            _r22TempPresTable[111] = 2174.85;
            _r22TempPresTable[112] = 2223.2;
            _r22TempPresTable[113] = 2273.2;
            _r22TempPresTable[114] = 2323.2;
            _r22TempPresTable[115] = 2374.90;
            _r22TempPresTable[116] = 2426.60;
            _r22TempPresTable[117] = 2479.95;
            _r22TempPresTable[118] = 2533.30;
            _r22TempPresTable[119] = 2588.40;
            _r22TempPresTable[120] = 2643.50;
            _r22TempPresTable[121] = 2700.40;
            _r22TempPresTable[122] = 2757.30;
            _r22TempPresTable[123] = 2816;
            _r22TempPresTable[124] = 2874.70;
            _r22TempPresTable[125] = 2935.30;
            // Highest R22 entry, index 126, reached by input 70; the table length of 127 is what
            // the R22 bound check compares against.
            _r22TempPresTable[126] = 2995.90;
        }

        /// <summary>
        /// Index i holds the R410A value for input i - 70; the array needs exactly 142 entries to
        /// match the bound check in Foward.
        /// </summary>
        protected static void InitR410APresTable()
        {
            // Lowest R410A entry, returned for input -70 and read in imperial mode as 36 * 4 =
            // 144.
            _r410ATempPresTable[0] = 36;
            _r410ATempPresTable[1] = 38;
            _r410ATempPresTable[2] = 40;
            _r410ATempPresTable[3] = 43;
            _r410ATempPresTable[4] = 46;
            _r410ATempPresTable[5] = 48;
            _r410ATempPresTable[6] = 51;
            _r410ATempPresTable[7] = 54;
            _r410ATempPresTable[8] = 57;
            _r410ATempPresTable[9] = 61;
            _r410ATempPresTable[10] = 64;
            _r410ATempPresTable[11] = 68;
            _r410ATempPresTable[12] = 72;
            _r410ATempPresTable[13] = 76;
            _r410ATempPresTable[14] = 80;
            _r410ATempPresTable[15] = 84;
            _r410ATempPresTable[16] = 89;
            _r410ATempPresTable[17] = 94;
            _r410ATempPresTable[18] = 99;
            _r410ATempPresTable[19] = 104;
            _r410ATempPresTable[20] = 109;
            _r410ATempPresTable[21] = 115;
            _r410ATempPresTable[22] = 121;
            _r410ATempPresTable[23] = 127;
            _r410ATempPresTable[24] = 133;
            _r410ATempPresTable[25] = 140;
            _r410ATempPresTable[26] = 146;
            _r410ATempPresTable[27] = 154;
            _r410ATempPresTable[28] = 161;
            _r410ATempPresTable[29] = 168;
            _r410ATempPresTable[30] = 176;
            _r410ATempPresTable[31] = 184;
            _r410ATempPresTable[32] = 193;
            _r410ATempPresTable[33] = 202;
            _r410ATempPresTable[34] = 211;
            _r410ATempPresTable[35] = 220;
            _r410ATempPresTable[36] = 230;
            _r410ATempPresTable[37] = 240;
            _r410ATempPresTable[38] = 250;
            _r410ATempPresTable[39] = 261;
            _r410ATempPresTable[40] = 272;
            _r410ATempPresTable[41] = 283;
            _r410ATempPresTable[42] = 295;
            _r410ATempPresTable[43] = 307;
            _r410ATempPresTable[44] = 319;
            _r410ATempPresTable[45] = 332;
            _r410ATempPresTable[46] = 345;
            _r410ATempPresTable[47] = 359;
            _r410ATempPresTable[48] = 373;
            _r410ATempPresTable[49] = 388;
            _r410ATempPresTable[50] = 403;
            _r410ATempPresTable[51] = 418;
            _r410ATempPresTable[52] = 434;
            _r410ATempPresTable[53] = 450;
            _r410ATempPresTable[54] = 467;
            _r410ATempPresTable[55] = 484;
            _r410ATempPresTable[56] = 502;
            _r410ATempPresTable[57] = 520;
            _r410ATempPresTable[58] = 538;
            _r410ATempPresTable[59] = 558;
            _r410ATempPresTable[60] = 577;
            _r410ATempPresTable[61] = 597;
            _r410ATempPresTable[62] = 618;
            _r410ATempPresTable[63] = 639;
            _r410ATempPresTable[64] = 661;
            _r410ATempPresTable[65] = 684;
            _r410ATempPresTable[66] = 707;
            _r410ATempPresTable[67] = 730;
            _r410ATempPresTable[68] = 754;
            _r410ATempPresTable[69] = 779;
            // Index 70 is input 0 for R410A, so Foward(0) gives 804 in metric and 3216 in imperial
            // pressure mode.
            _r410ATempPresTable[70] = 804;
            _r410ATempPresTable[71] = 830;
            _r410ATempPresTable[72] = 857;
            _r410ATempPresTable[73] = 884;
            _r410ATempPresTable[74] = 912;
            _r410ATempPresTable[75] = 940;
            _r410ATempPresTable[76] = 969;
            _r410ATempPresTable[77] = 999;
            _r410ATempPresTable[78] = 1030;
            _r410ATempPresTable[79] = 1061;
            _r410ATempPresTable[80] = 1096;
            _r410ATempPresTable[81] = 1125;
            _r410ATempPresTable[82] = 1159;
            _r410ATempPresTable[83] = 1193;
            _r410ATempPresTable[84] = 1228;
            _r410ATempPresTable[85] = 1263;
            _r410ATempPresTable[86] = 1300;
            _r410ATempPresTable[87] = 1337;
            _r410ATempPresTable[88] = 1375;
            _r410ATempPresTable[89] = 1413;
            _r410ATempPresTable[90] = 1453;
            _r410ATempPresTable[91] = 1493;
            _r410ATempPresTable[92] = 1535;
            _r410ATempPresTable[93] = 1577;
            _r410ATempPresTable[94] = 1620;
            _r410ATempPresTable[95] = 1664;
            _r410ATempPresTable[96] = 1708;
            _r410ATempPresTable[97] = 1754;
            _r410ATempPresTable[98] = 1801;
            _r410ATempPresTable[99] = 1848;
            _r410ATempPresTable[100] = 1897;
            _r410ATempPresTable[101] = 1946;
            _r410ATempPresTable[102] = 1996;
            _r410ATempPresTable[103] = 2048;
            _r410ATempPresTable[104] = 2100;
            _r410ATempPresTable[105] = 2153;
            _r410ATempPresTable[106] = 2208;
            _r410ATempPresTable[107] = 2263;
            _r410ATempPresTable[108] = 2320;
            _r410ATempPresTable[109] = 2377;
            _r410ATempPresTable[110] = 2439;
            _r410ATempPresTable[111] = 2495;
            _r410ATempPresTable[112] = 2556;
            _r410ATempPresTable[113] = 2618;
            _r410ATempPresTable[114] = 2681;
            _r410ATempPresTable[115] = 2745;
            _r410ATempPresTable[116] = 2810;
            _r410ATempPresTable[117] = 2876;
            _r410ATempPresTable[118] = 2944;
            _r410ATempPresTable[119] = 3013;
            _r410ATempPresTable[120] = 3083;
            _r410ATempPresTable[121] = 3154;
            _r410ATempPresTable[122] = 3226;
            _r410ATempPresTable[123] = 3300;
            _r410ATempPresTable[124] = 3374;
            _r410ATempPresTable[125] = 3450;
            _r410ATempPresTable[126] = 3528;
            _r410ATempPresTable[127] = 3606;
            _r410ATempPresTable[128] = 3686;
            _r410ATempPresTable[129] = 3767;
            _r410ATempPresTable[130] = 3849;
            _r410ATempPresTable[131] = 3932;
            _r410ATempPresTable[132] = 4017;
            _r410ATempPresTable[133] = 4103;
            _r410ATempPresTable[134] = 4190;
            _r410ATempPresTable[135] = 4278;
            _r410ATempPresTable[136] = 4367;
            _r410ATempPresTable[137] = 4457;
            _r410ATempPresTable[138] = 4548;
            _r410ATempPresTable[139] = 4639;
            _r410ATempPresTable[140] = 4731;
            // Index 141 is the last slot and the highest one Foward accepts, reached by input 71.
            _r410ATempPresTable[141] = 4893;
        }

        /// <summary>
        /// Returns -100 for an input outside the table or for a refrigerant with no table; -100 is
        /// also what callers get as the out-of-range marker.
        /// </summary>
        public override double Foward(int convertingData)
        {
            // Holds the looked-up table value; it stays 0.0 and is never returned when neither
            // refrigerant branch matches.
            double ret = 0.0;
            // Set only after an index passes its bound check, so the scaling step below never runs
            // on an unread value.
            bool valid = false;
            //压力
            if (_iConvertInfo.HasPresTempADConverted())
            {
                // The refrigerant type is asked for again in the else-if, so a type that is
                // neither R410A nor R22 skips both lookups.
                if (_iConvertInfo.GetRefrigerantType() == RefrigerantType.R410A)
                {
                    // Adding 70 moves the lowest accepted R410A input, -70, onto index 0; for
                    // example an input of -3 becomes index 67.
                    int index = convertingData + 70;
                    // Hard-coded 141 must match the R410A table length; input 71 is the highest
                    // accepted, -71 or below gives -100.
                    if (index < 0 || index > 141) return -100;
                    // Marks that ret now holds a real table value, so the unit scaling below
                    // applies to it.
                    valid = true;
                    // Uses the same sum as index, so an input of 10 reads slot 80 and returns 1096
                    // before any scaling.
                    ret = _r410ATempPresTable[convertingData + 70];
                }
                else if (_iConvertInfo.GetRefrigerantType() == RefrigerantType.R22)
                {
                    // The R22 offset is 56 rather than 70 because its table starts 14 steps
                    // higher; input -56 maps to index 0.
                    int index = convertingData + 56;
                    // Bound follows the table length, so R22 accepts -56 to 70 inclusive.
                    if (index < 0 || index >= _r22TempPresTable.Length) return -100;
                    // Marks that ret now holds a real table value, as in the R410A branch.
                    valid = true;
                    // Worked example: an input of 14 reads index 70, giving 766.50 in kPa, or 3066
                    // in imperial mode.
                    ret = _r22TempPresTable[convertingData + 56];
                }

                // valid is false here only when the refrigerant matched neither table, since an
                // out-of-range index has already returned.
                if (valid)
                {
                    // The imperial flag only scales the table value; the index and bound checks
                    // above stay the same for both unit systems.
                    if (_iConvertInfo.HasUIConverted())
                    {
                        // The imperial factor of 4 matches KPaVsInWGConvertor, so both give the
                        // same number for the same kPa value.
                        return ret * 4;
                    }
                    else
                    {
                        // Metric pressure is returned exactly as stored, which GetUnit labels kPa.
                        return ret;
                    }
                }
                // Reached only when the refrigerant is neither R410A nor R22.
                return -100;
            }
            else
            {
                //温度
                if (_iConvertInfo.HasUIConverted())
                {
                    // Divides by 5.0 so the result stays fractional: 21 gives 21 * 9 / 5.0 + 32 =
                    // 69.8.
                    return convertingData * 9 / 5.0 + 32;
                }
                else
                {
                    // Metric temperature needs no conversion, so the raw reading passes through,
                    // widened to double.
                    return convertingData;
                }
            }
        }

        /// <summary>
        /// The cast truncates toward zero, so -3.7 becomes -3 and reads the same table slot as
        /// -3.0, not -4.
        /// </summary>
        public override double Foward(double convertingData)
        {
            // The fractional part is dropped before the lookup, so 12.9 and 12.0 read the same
            // table entry.
            return Foward((int)convertingData);
        }

        /// <summary>
        /// The unit follows the same two flags as Foward, so it has to be read with the same
        /// conversion state.
        /// </summary>
        public override string GetUnit()
        {
            // Always replaced by one of the two branches below, so the method never returns the
            // empty string.
            string unit = string.Empty;
            // Same pressure-or-temperature flag as Foward, so the unit always matches the path
            // that produced the value.
            if (_iConvertInfo.HasPresTempADConverted())
            {
                // Pressure units: inWG goes with the ×4 scaling in Foward, kPa with the unscaled
                // table value.
                unit = _iConvertInfo.HasUIConverted() ? "inWG" : "kPa";
            }
            else
            {
                // Temperature units: ℉ goes with the *9/5.0+32 formula, ℃ with the raw reading.
                unit = _iConvertInfo.HasUIConverted() ? "℉" : "℃";
            }
            // Read before the flags change, this gives the unit of the most recent Foward result.
            return unit;
        }
    }
}
