/*
 * Modal options dialog that takes two binary-recording flags from its caller and presets the
 * converter check boxes from AppConfig.ConvertingInfo. OK and Cancel set DialogResult, which
 * closes a dialog shown with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;

using InterfaceLib;

namespace CentralACDebugger
{
	/// <summary>
	/// OtherSettingDlg.xaml 的交互逻辑
	/// </summary>
	public partial class OtherSettingDlg : Window
	{
		public bool? IsRecordUnFramedBinaryData
		{
			get;
			set;
		}

		public bool? IsRecordFramedBinaryData
		{
			get;
			set;
		}

		public OtherSettingDlg(bool isRecordUnFramedData, bool isRecordFramedData)
		{
			InitializeComponent();

			IsRecordUnFramedBinaryData = isRecordUnFramedData;
			IsRecordFramedBinaryData = isRecordFramedData;

            // The pressure box is checked when pressure and temperature AD values are converted,
            // and the temperature box otherwise.
            if (AppConfig.ConvertingInfo.HasPresTempADConverted())
            {
                presCheckBox.IsChecked = true;
            }
            else
            {
                tempCheckBox.IsChecked = true;
            }

            // Any refrigerant type other than R410A checks the R22 box.
            if (AppConfig.ConvertingInfo.GetRefrigerantType() == RefrigerantType.R410A)
            {
                R410ACheckBox.IsChecked = true;
            }
            else
            {
                R22CheckBox.IsChecked = true;
            }

		}

		private void cancelBtn_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void okBtn_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
	}
}
