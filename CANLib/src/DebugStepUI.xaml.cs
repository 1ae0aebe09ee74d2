/*
 * A user control showing one commissioning step, with back and next buttons and a progress bar.
 * Button clicks are passed to whatever IDebugStepCallback has been assigned to DebugStepCallBack
 * and are ignored while it is null. SetProccessBarValue writes straight to the bar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Ribbon;
using InterfaceLib;

namespace CANLib
{
    /// <summary>
    /// Interaction logic for DebugStepUI.xaml
    /// </summary>
    public partial class DebugStepUI : UserControl
    {
        public static RoutedCommand OpenInfoCmd = new RoutedCommand();
       
        /// <summary>
        /// Assigned from outside after construction; until then both buttons do nothing.
        /// </summary>
        public IDebugStepCallback DebugStepCallBack { get; set; }

        private NotifyDictionary<int, DebugInfoItem> _displayInfoItems = new NotifyDictionary<int, DebugInfoItem>();
       
        public DebugStepUI()
        {
            InitializeComponent();

            backButton.Click += new RoutedEventHandler(BackButton_Click);

            nextButton.Click += new RoutedEventHandler(NextButton_Click);

            // The image's Tag points back to this control so that code holding only the image can
            // reach it; clearing ContextMenu removes any menu the markup gave the image.
            debugStepStaImage.Tag = this;
            debugStepStaImage.ContextMenu = null;
        }        

        void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (DebugStepCallBack != null)
            {
                DebugStepCallBack.Forward();
            }
        }

        void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (DebugStepCallBack != null)
            {
                DebugStepCallBack.Back();
            }
        }

        /// <summary>
        /// 设置进度表值
        /// </summary>
        /// <param name="val"></param>
        public void SetProccessBarValue(int val)
        {
            // WPF coerces Value into the bar's Minimum to Maximum range, so out-of-range numbers
            // are clamped rather than rejected.
            progressBar.Value = val;
        }
    }
}
