/*
 * Opens IDUSettingsDlg modally, centred on the command's owner. It passes itself so the dialog can
 * give that same owner to the commands it launches.
 */
using System.Windows.Input;
using InterfaceLib;

namespace P7ELib
{
    public class IDUSettingsCmd : DeCommandBase
    {
        private IDUSettingsDlg _dlg;

        public IDUSettingsCmd(IDeCommandCallback deCmdCallback) : base(deCmdCallback)
        { }

        public override void Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this._dlg = new IDUSettingsDlg(this._deCmdCallback, this);
            this._dlg.Owner = this.Owner;
            this._dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this._dlg.ShowInTaskbar = false;
            this._dlg.ShowDialog();
            // Cleared after the dialog closes, so the next Execute builds a new one.
            this._dlg = null;
        }


    }//class
}//namespace
