/*
 * Declares an empty internal class with no members and no behavior.
 */
using System.Windows;
using InterfaceLib;
using System.Windows.Controls;

namespace CANLib
{
    class HWPSterilizationStartTimeSettingCmd
    {
    }
}
