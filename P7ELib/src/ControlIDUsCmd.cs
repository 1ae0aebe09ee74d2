/*
 * Opens the ControlIDUsDlg dialog as a modal child of the command's owner window. The dialog is
 * centred on that window and kept off the taskbar, and the call blocks until it closes.
 */
using System.Windows.Input;
using InterfaceLib;

namespace P7ELib
{
    public class ControlIDUsCmd : DeCommandBase
    {
        private ControlIDUsDlg _dlg;

        public ControlIDUsCmd(IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        { }

        public override void Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this._dlg = new ControlIDUsDlg(this._deCmdCallback);
            this._dlg.Owner = this.Owner;
            this._dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this._dlg.ShowInTaskbar = false;
            this._dlg.ShowDialog();
            // Cleared once ShowDialog returns, so each Execute builds a fresh dialog.
            this._dlg = null;
        }


    }//class
}//namespace
