/*
 * Runs a setting command for a P7E unit. ExecuteEx loads the newest P7E protocol metadata, asks
 * the subclass for its key-to-label choices through GetOptions, and opens a modal
 * QueryAndSettingDlg. When the dialog's setting button is clicked, it calls OnSettingHandler. That
 * handler reads the chosen key from the dialog kept in _queryAndSettingDlg and passes it to
 * OnSettingHandlerInternal, which subclasses override to build and send their frame.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using InterfaceLib;
using System.Diagnostics;
using System.IO.Ports;

namespace P7ELib
{
    // 基类
    public class P7EDeCommand : DeCommandBase
    {
        // 属性
        protected QueryAndSettingDlg _queryAndSettingDlg;

        // 构造函数
        public P7EDeCommand(IDeCommandCallback deCmdCallback) : base(deCmdCallback) { }

        // public 方法
        public override void ExecuteEx()
        {
            IDeviceGroupCallback iDeviceGroupCallback = _deCmdCallback.GetDeviceGroupCallback();
            _iDeviceGroupCallback = iDeviceGroupCallback;

            ProtocolMeta protMeta = _deCmdCallback.GetNewestProtocolMeta("P7E");

            Dictionary<int, string> options = GetOptions(protMeta);

            // The prompt stays empty in hand-debug mode. Language ID 0 selects the Chinese text
            // and any other value selects the English one.
            string str = "";
            // 只有P7不是手动调试才加这个提示
            if (P7E.flag_hand == false)
            {
                if (P7E.DevCmdCallback.LanguageIDNum() == 0)//中文
                {
                    str = "调试完成后机组需重新上电";
                }
                else
                {
                    str = "After commissioning, the unit needs to be powered off.";
                }
            }
           try
            {
                _queryAndSettingDlg = new QueryAndSettingDlg(str, options, OnSettingHandler);
                _queryAndSettingDlg.Owner = Owner;
                _queryAndSettingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _queryAndSettingDlg.ShowInTaskbar = false;
                // ShowDialog blocks until the window closes. The setting callback runs while the
                // window is still open, so it can still read the selection.
                _queryAndSettingDlg.ShowDialog();
            }
            catch (InvalidOperationException ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }


        // protected 方法
        protected virtual Dictionary<int, string> GetOptions(ProtocolMeta protMeta)
        {
            // A null list makes the dialog hide its combo box. GetSelectedValue then returns -1
            // and nothing is sent.
            return null;
        }

        protected virtual void OnSettingHandler(object sender, RoutedEventArgs e)
        {
            if (_queryAndSettingDlg != null)
            {
                int sel = _queryAndSettingDlg.GetSelectedValue();
                if (sel != -1)
                {
                    OnSettingHandlerInternal(sel);
                }
            }
        }

        protected virtual void OnSettingHandlerInternal(int sel)
        {

        }

    }
}
