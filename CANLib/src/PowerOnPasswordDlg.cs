namespace CANLib
{
    /// <summary>
    /// State of the power-on password decryption; the Decrypt button of the system settings
    /// dialog clears it.
    /// </summary>
    public class PowerOnPasswordDlg
    {
        public static bool isDecrypting = false;
    }
}
