/*
 * Declares Lock, taking an excluded menu group name, a string list and a number, plus UnLock.
 */
using System;
using System.Collections.Generic;

namespace InterfaceLib
{
    public interface ILockUI
    {
        void Lock(String excludingMenuGroupName, List<string> listCount, int num);

        void UnLock();
    }
}
