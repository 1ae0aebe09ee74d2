using System.Collections.Generic;
using System.Windows;

namespace InterfaceLib
{
    /// <summary>
    /// Result state passed between debug wizard steps.
    /// </summary>
    public enum DebugStepStatus
    {
        Debugging,
        Success,
        Failure,
        // Names the CAN debug steps use for the same three states; WaitingForProcess marks a step
        // just started, before the device reports its state.
        DSS_RUNNING = Debugging,
        DSS_SUCCESS = Success,
        DSS_ERROR = Failure,
        WaitingForProcess
    }

    public interface IDebugStep
    {
        void ChangeStep();

        void Transmit(DebugStepStatus dstepSta);
    }

    /// <summary>
    /// Wizard navigation state bound by the debug page.
    /// </summary>
    public interface IDebugStepCallback
    {
        bool CanForword { get; set; }

        bool CanBack { get; set; }

        Visibility IsForwordVisible { get; set; }

        Visibility IsBackVisible { get; set; }

        string Desc { get; set; }

        Visibility IsProcessbarVisible { get; set; }

        string NextBtnContent { get; set; }

        void Back();

        void Forward();

        List<string> Summary();

        void Reset();

        void SetProccessBarValue(int val);
    }
}
