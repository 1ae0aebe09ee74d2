/*
 * Creates a new T and returns it as a UserControl, or null when T is not a UserControl.
 */
using System.Windows.Controls;

namespace InterfaceLib
{
    public class UIPartCreator<T>
        where T : new()
    {
        /// <summary>
        /// 创造UserControl实例
        /// </summary>
        public UserControl CreateInstance()
        {
            return new T() as UserControl;
        }
    }
}
