/*
 * Builds a 62-byte broadcast frame from the last received template and writes it to the serial
 * port, with six fields the user can override from combo boxes. Every box is filled from a
 * dictionary whose first entry is "--" under key -1. Most option sets come from the newest P7E
 * protocol meta; the temperature list comes from a fixed range. On send, each selected index is
 * mapped back to a key by position, so box items and dictionary entries must keep the same order.
 * Key -1 leaves the copied template bits as they were.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using InterfaceLib;
using Buses;

namespace P7ELib
{
    public partial class ControlIDUsDlg : Window
    {
        protected IDeCommandCallback _deCmdCallback;
        /// <summary>
        /// T, F0 and F1 are parallel. A converted-display temperature found at some position in F0
        /// or F1 is sent as T at that position, and values taken from F1 also set bit 0x20 of byte
        /// 39. For example, 63 is only in F1, at position 1, so byte 30 gets 17 and the bit is set.
        /// </summary>
        public int[] T = new int[] {16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30};
        public int[] F1 = new int[] {61, 63, 65, 67, 68, 70, 72, 74, 76, 77, 79, 81, 83, 85, 86};
        public int[] F0 = new int[] {61, 62, 64, 66, 68, 69, 71, 73, 75, 77, 78, 80, 82, 84, 86};

        /// <summary>
        /// Slots are used per combo box: 0 power, 1 running mode, 2 fan speed, 3 temperature, 4
        /// vertical swing, 5 horizontal swing.
        /// </summary>
        Dictionary<int, string>[] options = new Dictionary<int, string>[40];

        //构造
        public ControlIDUsDlg(IDeCommandCallback deCmdCallback)
        {
            InitializeComponent();
            this._deCmdCallback = deCmdCallback;
            this.InitAllComboBox();

        }

        //找可能值
        private void findoptions(ushort index, int i)
        {
            // Rebuilt on each call. The "--" entry is added first, so box index 0 always means no
            // change.
            this.options[i] = new Dictionary<int, string>();
            this.options[i].Add(-1, "--");
            ParamItemMeta paramItemMeta = this._deCmdCallback.GetNewestProtocolMeta("P7E").GetParamItemMeta(index);
            // The low four bits of the parameter index pick the entry in BoolDispContents or
            // CompDispContents, for example 5652 & 15 = 4. Bit parameters get keys 0 and 1,
            // combined ones their own key map, and the rest the first value field. Add throws if
            // the meta also uses key -1.
            if (paramItemMeta.IsBits)
            {
                this.options[i].Add(0, paramItemMeta.BoolDispContents[index & 15][0]);
                this.options[i].Add(1, paramItemMeta.BoolDispContents[index & 15][1]);
                return;
            }
            if (paramItemMeta.IsCombine)
            {
                using (Dictionary<int, string>.Enumerator enumerator = paramItemMeta.CompDispContents[index & 15].Item2.GetEnumerator())
                {
                    while (enumerator.MoveNext())

                        this.options[i].Add(enumerator.Current.Key, enumerator.Current.Value);
                    return;
                }
            }
            using (Dictionary<int, string>.Enumerator enumerator = paramItemMeta.ValueFields[0].GetEnumerator())
            {
                while (enumerator.MoveNext())
                    this.options[i].Add(enumerator.Current.Key, enumerator.Current.Value);
                return;
            }
        }

        //加载可能
        private void InitAllComboBox()
        {
            this.findoptions(528, 0);
            this.PowerBtn.ItemsSource = this.options[0].Values;
            this.findoptions(4884, 1);
            this.RunningModeBtn.ItemsSource = this.options[1].Values;
            this.findoptions(5140, 2);
            this.FanSpeedBtn.ItemsSource = this.options[2].Values;
            this.options[3] = new Dictionary<int, string>();
            this.options[3].Add(-1, "--");
            // With UI conversion, keys 0..25 show 61..86; otherwise keys 0..14 show 16..30.
            // Button_Click reads back the key, not the shown text.
            if (this._deCmdCallback.HasUIConverted())
            {
                for (int i = 0; i < 26; ++i)
                    this.options[3].Add(i, (61 + i).ToString());
            }
            else
            {
                for (int i = 0; i < 15; ++i)
                    this.options[3].Add(i, (16 + i).ToString());
            }
            this.TemperatureSettingBtn.ItemsSource = this.options[3].Values;
            this.findoptions(5648, 4);
            this.VerticallySwingBtn.ItemsSource = this.options[4].Values;
            this.findoptions(5652, 5);
            this.HorizontallySwingBtn.ItemsSource = this.options[5].Values;
            // Each box starts on "--" (key -1), so a field left alone keeps its template value.
            this.PowerBtn.SelectedIndex = 0;
            this.RunningModeBtn.SelectedIndex = 0;
            this.FanSpeedBtn.SelectedIndex = 0;
            this.TemperatureSettingBtn.SelectedIndex = 0;
            this.VerticallySwingBtn.SelectedIndex = 0;
            this.HorizontallySwingBtn.SelectedIndex = 0;
        }

        //发送
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Starts as a copy of P7EFrameHelper.broadcastnum, then moves some bytes: byte 34
            // takes source byte 37, and bytes 54 to 58 take source bytes 34, 35, 54, 36 and 55.
            byte[] broadcast = new byte[62];
            for (int i = 0; i < P7EFrameHelper.broadcastnum.Length; i++)
            {
                broadcast[i] = P7EFrameHelper.broadcastnum[i];
            }
            broadcast[34] = P7EFrameHelper.broadcastnum[37];
            broadcast[38] = Convert.ToByte(broadcast[38] & 0x7F | P7EFrameHelper.broadcastnum[45] & 0x80);
            broadcast[54] = P7EFrameHelper.broadcastnum[34];
            broadcast[55] = P7EFrameHelper.broadcastnum[35];
            broadcast[56] = P7EFrameHelper.broadcastnum[54];
            broadcast[57] = P7EFrameHelper.broadcastnum[36];
            broadcast[58] = P7EFrameHelper.broadcastnum[55];

            broadcast[2] = 0xff;
            broadcast[3] = 0x00;
            broadcast[5] = 0x36;
            broadcast[8] = 0x83;
            broadcast[9] = 0x18;
            //开关机
            int k0 = this.options[0].ElementAtOrDefault<KeyValuePair<int, string>>(this.PowerBtn.SelectedIndex).Key;
            if (k0 >= 0)
            {
                broadcast[11] = (byte)k0;
            }
            //内支体制式
            int k1 = this.options[1].ElementAtOrDefault<KeyValuePair<int, string>>(this.RunningModeBtn.SelectedIndex).Key;
            if (k1 >= 0)
            {
                // Puts the mode key into bits 4-6 of byte 28; for example, key 3 gives 0x30 there.
                broadcast[28] = (byte)(((int)broadcast[28] & 0x8F) | k1 << 4);
            }
            //风速档位
            int k2 = this.options[2].ElementAtOrDefault<KeyValuePair<int, string>>(this.FanSpeedBtn.SelectedIndex).Key;
            if (k2 >= 0)
            {
                broadcast[29] = (byte)(((int)broadcast[29] & 0x8F) | k2 << 4);
            }
            //温降控制
            int k3 = this.options[3].ElementAtOrDefault<KeyValuePair<int, string>>(this.TemperatureSettingBtn.SelectedIndex).Key;
            if (k3 >= 0)
            {
                if (_deCmdCallback.HasUIConverted())
                {
                    // Converted keys are shifted back to 61..86. Values 61, 68, 77 and 86 appear
                    // in both tables and are found in F0 first, so the bit is cleared for them.
                    // Every value from 61 to 86 is in one of the tables.
                    int index = Array.IndexOf(F0, k3 + 61);
                    if (index == -1)
                    {
                        index = Array.IndexOf(F1, k3 + 61);
                        broadcast[39] = (byte)(((int)broadcast[39] & 0xDF) | 0x20);
                    }
                    else
                    {
                        broadcast[39] = (byte)(((int)broadcast[39] & 0xDF) | 0x00);
                    }
                    broadcast[30] = (byte)(((int)broadcast[30] & 0xE0) | T[index]);
                }
                else
                {
                    // An unconverted key 0..14 becomes 16..30 in the low five bits of byte 30.
                    broadcast[30] = (byte)(((int)broadcast[30] & 0xE0) | k3 + 16);
                }
            }
            //垂直摆风
            int k4 = this.options[4].ElementAtOrDefault<KeyValuePair<int, string>>(this.VerticallySwingBtn.SelectedIndex).Key;
            if (k4 >= 0)
            {
                // Vertical swing fills the low nibble of byte 31 and horizontal swing the high
                // nibble, each keeping the other half.
                broadcast[31] = (byte)(((int)broadcast[31] & 0xF0) | k4);
            }
            //水平摆风
            int k5 = this.options[5].ElementAtOrDefault<KeyValuePair<int, string>>(this.HorizontallySwingBtn.SelectedIndex).Key;
            if (k5 >= 0)
            {
                broadcast[31] = (byte)(((int)broadcast[31] & 0xF) | k5 << 4);
            }


            // These clears run after the user fields. Masking bytes 28 and 29 with 0x70 keeps only
            // the 3-bit mode and fan fields set above.
            broadcast[10] = 0x00;
            broadcast[14] = 0x00;
            broadcast[15] = 0x00;
            broadcast[25] = 0x00;
            broadcast[27] = (byte)(((int)broadcast[27] & 0xc0));
            broadcast[28] = (byte)(((int)broadcast[28] & 0x70));
            broadcast[29] = (byte)(((int)broadcast[29] & 0x70));
            broadcast[35] = 0x00;
            broadcast[36] = 0x00;
            broadcast[37] = 0x00;
            broadcast[43] = (byte)(((int)broadcast[43] & 0xf7));
            broadcast[45] = (byte)(((int)broadcast[45] & 0x7f));
            broadcast[53] = (byte)(((int)broadcast[53] & 0x9f));

            // When the mode field is 0x40 or 0x50, a fan field of 0x60 is lowered to 0x50. Bit 3
            // of byte 33 then follows whether the fan field is still 0x60.
            if (broadcast[28] == 0x40 || broadcast[28] == 0x50)
            {
                if (broadcast[29] == 0x60)
                {
                    broadcast[29] = 0x50;
                }
            }

            if (broadcast[29] == 0x60)
            {
                broadcast[33] = Convert.ToByte(broadcast[33] | 0x08);
            }
            else
            {
                broadcast[33] = Convert.ToByte(broadcast[33] & 0xf7);
            }


            //校验
            byte[] twocs = ProtUtil.CRC16(broadcast, 2, broadcast.Length - 4);
            broadcast[broadcast.Length - 3] = ProtUtil.CalXORChecksumMatch(broadcast, 2, broadcast.Length - 4);
            broadcast[broadcast.Length - 2] = twocs[1];
            broadcast[broadcast.Length - 1] = twocs[0];

            //发送
            try
            {
                // Written only if the shared port is already open. Exceptions are swallowed, so
                // the message below shows either way.
                if (SerialBus._comPort.IsOpen)
                {
                    SerialBus._comPort.Write(broadcast, 0, broadcast.Length);
                }
            }
            catch
            { }

            //CAO测试结束后回显示提示信息
            string str = "";
            // flag_hand is set by P7E.Dispatch on certain incoming frames and selects which
            // message is shown. Language id 0 picks the Chinese text.
            if (P7E.flag_hand == false)
            {
                if (P7E.DevCmdCallback.LanguageIDNum() == 0)
                { str = "调试完成后机组需重新上电"; }
                else
                { str = "After commissioning, the unit needs to be powered off."; }

            }
            else
            {
                if (P7E.DevCmdCallback.LanguageIDNum() == 0)
                { str = "命令下发成功"; }
                else
                { str = "Orders issued successfully"; }
            }
            InfoWindow win2 = new InfoWindow("", str, true, false);
            win2.ShowDialog();
        }
    }
}
