/*
 * Dialog that checks an entered registration code and, when it is valid, marks the application
 * registered and stores the code in the app configuration.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using RegisterTool;

namespace CentralACDebugger
{
    /// <summary>
    /// RegisteredCodeInputWnd.xaml 的交互逻辑
    /// </summary>
    public partial class RegisteredCodeInputWnd : Window
    {
        public RegisteredCodeInputWnd()
        {
            InitializeComponent();
        }

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            // Empty input is ignored without any message.
            if (this.registerCodeTxtBox.Text == null || this.registerCodeTxtBox.Text == string.Empty || this.registerCodeTxtBox.Text =="")
            {
                return;
            }
            // The public key comes from the PublicKey.xml resource embedded in the CXRes assembly;
            // a missing assembly or resource makes this step throw.
            Stream s = Assembly.Load("CXRes").GetManifestResourceStream("CXRes.PublicKey.xml");
            XmlDocument pubkeyxmldoc = new XmlDocument();
            pubkeyxmldoc.Load(s);
            
            string xmlstrpubkey = pubkeyxmldoc.InnerXml;//保存公钥
            RSACryptoServiceProvider rsapubkey = new RSACryptoServiceProvider();
            rsapubkey.FromXmlString(xmlstrpubkey);
            // Passing false exports only the public exponent and modulus, which
            // RSAHelper.ComponentKey turns into the key used to decrypt the code.
            RSAParameters rsaparam = rsapubkey.ExportParameters(false);
            string componentKey = RSAHelper.ComponentKey(rsaparam.Exponent, rsaparam.Modulus);//公钥的RSA组件密钥
            // The decrypted text is parsed into key-value pairs. The code is accepted only when
            // its mac entry equals the Base64 of this machine's CPU id and CompareDate accepts its
            // enddate.
            Dictionary<string, string> d = RSAHelper.Dec(RSAHelper.DecryptString(this.registerCodeTxtBox.Text, componentKey));
            if (d != null && d["mac"] == RSAHelper.EncodeBase64("utf-8", RSAHelper.GetCpuID()) && RSAHelper.CompareDate(d["enddate"]))
            {
                this.successTxtBlock.Text = AppResourcesDic.TryFindResource("Success");
                App.DbgContext.IsRegistered = true;
                
                AppConfigHelper.Save(new Dictionary<string, string> { 
                    {"RegisterCode", this.registerCodeTxtBox.Text}
                });

                // The restart notice is shown modally before DialogResult true closes this dialog.
                InfoWindow iw = new InfoWindow(AppResourcesDic.TryFindResource("Warning"), AppResourcesDic.TryFindResource("RestartApplicationTip"), true, false);
                iw.ShowDialog();

                this.DialogResult = true;
            }
            else
            {
                this.successTxtBlock.Text = AppResourcesDic.TryFindResource("InvalidRegisterCode");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
