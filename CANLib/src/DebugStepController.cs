/*
 * Runs a fixed, numbered sequence of commissioning steps, each a DebugStep (or subclass) bound to
 * one DebugStepUI and stored in a sorted table keyed by step number. Initialize or InitializeSK6
 * fills the table once, with keys 0 to 18 and a null at key 0. AutoTrigger or AutoTriggerSK6 is
 * then called with incoming step numbers to move the current step. A move marks earlier steps
 * passed on the first trigger, then either finishes the old step when going forward or resets the
 * steps in between when going back, and then starts the new step. Unknown numbers raise
 * UnexceptedStepFound instead.
 */
using System;
using System.Collections.Generic;
using static CANLib.CAN;
using InterfaceLib;
using System.Windows;
using System.Windows.Media;

namespace CANLib
{
    public class DebugStepController
    {
        /// <summary>
        /// Resource keys for the descriptions of steps 13 to 17 in the standard sequence;
        /// AutoTrigger reads only the entries for 15, 16 and 17, fetching the text again every time
        /// one of those steps becomes current.
        /// </summary>
        private Dictionary<int, string> _prefusionDesc = new Dictionary<int, string>
        {
            {13,"AutoRefregantCooling"},
            {14,"AutoRefregantHeating"},
            {15,"ManualRefregantCooling"},
            {16,"ManualRefregantHeating"},
            {17,"ManualRefregantFH"},

        };
        /// <summary>
        /// Single-entry counterpart used by AutoTriggerSK6, which refreshes the description of step
        /// 13 from it whenever that step becomes current.
        /// </summary>
        private Dictionary<int, string> _prefusionDescSK6 = new Dictionary<int, string>
        {
            {13,"Refregant"},              
        };

        /// <summary>
        /// Step number to step object. Both Initialize methods give each non-null entry a StepIndex
        /// equal to its key, which the rollback loops rely on when they index _steps with StepIndex
        /// values. Being sorted, the table also lets ResetUIContent walk steps in ascending order.
        /// </summary>
        private SortedDictionary<int, DebugStep> _steps = new SortedDictionary<int, DebugStep>();

        /// <summary>
        /// Step currently in progress; null after construction and after Reset, and that null state
        /// is what enables the bulk pass-marking in AutoTrigger.
        /// </summary>
        private DebugStep _current=null;
        /// <summary>
        /// Raised when a trigger names a step number absent from the table, which includes every
        /// trigger made before an Initialize method has run.
        /// </summary>
        public event EventHandler UnexceptedStepFound;
        /// <summary>
        /// Raises UnexceptedStepFound with this controller as sender and an empty EventArgs; the
        /// null check covers the case of no subscribers, where the event field is null.
        /// </summary>
        private void OnErrorFound()
        {
            if (UnexceptedStepFound != null)
            {
                UnexceptedStepFound(this,new EventArgs());
            }
        }

        /// <summary>
        /// The setter swaps the pointer without sending any status or resetting anything, so the
        /// next AutoTrigger finishes or rolls back relative to whatever step was assigned here.
        /// </summary>
        public DebugStep Current
        {
            get { return _current; }
            set { _current = value; }
        }

        /// <summary>
        /// Makes stepId the current step. Repeating the current step number changes nothing. Key 0
        /// is in the table with a null value, so triggering 0 neither changes state nor raises the
        /// error event.
        /// </summary>
        public void AutoTrigger(int stepId)
        {
            if (_steps.ContainsKey(stepId))
            {
                DebugStep current = _steps[stepId];
                // Only the first trigger after construction or Reset marks earlier steps. Example:
                // a first trigger of 5 sends Success to steps 1 to 4 and flags them passed; a
                // first trigger of 1 or 18 marks nothing; any of 13 to 17 marks steps 1 to 12.
                // Steps already flagged as passed are skipped, so Success is not sent to them
                // twice.
                if (current != null && _current==null)
                {
                    //把之前的步骤设置为PASS
                    if (!(stepId == 1 || stepId > 12))
                    {
                        // For ids 2 to 12 the loop covers steps 1 to stepId - 1.
                        for (int i = 1; i < stepId; i++)
                        {
                            if (!_steps[i].IsPassed)
                            {
                                _steps[i].Transmit(DebugStepStatus.Success);
                                _steps[i].SetPassed(true);
                            }
                        }
                    }
                    else if (stepId >12 && stepId<18)
                    { 
                        // The run steps 13 to 17 count only the twelve setup steps as done, not
                        // each other.
                        for (int i = 1; i < 13; i++)
                        {
                            if (!_steps[i].IsPassed)
                            {
                                _steps[i].Transmit(DebugStepStatus.Success);
                                _steps[i].SetPassed(true);
                            }
                        }
                    }
                }

                 // Reached on every trigger of a known, non-null step that differs from the
                 // current one; when _current is still null, neither branch below runs and the new
                 // step simply starts.
                 if (current != null && current!=_current)
                {
                    //上一个步骤先设置为成功完成状态 
                    if (_current != null && current.StepIndex > _current.StepIndex)
                    {
                        // Going forward finishes only the step that was current, and steps skipped
                        // over keep their state. Example: with current 3, a trigger of 6 sends
                        // Success to step 3 and calls its ChangeStep, while steps 4 and 5 are left
                        // as they were.
                        _current.Transmit(DebugStepStatus.Success);
                        _current.ChangeStep();                        
                    }
                    //后退到之前的步骤
                    else if (_current !=null && _current.StepIndex>current.StepIndex)
                    {
                        // Going back resets from the old current down to the step just above the
                        // target. Example: with current 9, a trigger of 6 resets 9, 8 and 7; step
                        // 6 is not reset but is restarted below with WaitingForProcess.
                        for (int i = _current.StepIndex; i > current.StepIndex; i--)
                        {
                            _steps[i].Reset();
                        }
                    }
                    // Every branch selects the same step as _steps[stepId]. The only difference is
                    // that 15, 16 and 17 reload their description from _prefusionDesc, while other
                    // steps keep the text set during initialization.
                    if (stepId == 15)
                    {
                        _current = _steps[15];
                        _current.Desc = DevCmdCallback.FindResource(_prefusionDesc[stepId]);
                    }
                    else if (stepId == 16)
                    {
                        _current = _steps[16] ;
                        _current.Desc = DevCmdCallback.FindResource(_prefusionDesc[stepId]);
                    }
                    else if (stepId == 17)
                    {
                        _current = _steps[17];
                        _current.Desc = DevCmdCallback.FindResource(_prefusionDesc[stepId]);
                    }
                    else
                    {
                         _current = _steps[stepId];
                    }
                    //开始这个步骤
                    _current.Transmit(DebugStepStatus.WaitingForProcess);
                }
            }
            else
            {
                // Any number not in the table, such as 19 or a negative value, ends here without
                // touching _current.
                OnErrorFound();
            }            
        }
        
        /// <summary>
        /// Same flow as AutoTrigger, with identical pass-marking ranges and the same forward and
        /// back handling; only step 13 reloads its description, from _prefusionDescSK6.
        /// </summary>
        public void AutoTriggerSK6(int stepId)
        {
            if (_steps.ContainsKey(stepId))
            {
                DebugStep current = _steps[stepId];
                if (current != null && _current == null)
                {
                    //把之前的步骤设置为PASS
                    if (!(stepId == 1 || stepId > 12))
                    {
                        for (int i = 1; i < stepId; i++)
                        {
                            if (!_steps[i].IsPassed)
                            {
                                _steps[i].Transmit(DebugStepStatus.Success);
                                _steps[i].SetPassed(true);
                            }
                        }
                    }
                    else if (stepId >12 && stepId<18)
                    { 
                        for (int i = 1; i < 13; i++)
                        {
                            if (!_steps[i].IsPassed)
                            {
                                _steps[i].Transmit(DebugStepStatus.Success);
                                _steps[i].SetPassed(true);
                            }
                        }
                    }
                }

                if (current != null && current != _current)
                {
                    //上一个步骤先设置为成功完成状态 
                    if (_current != null && current.StepIndex > _current.StepIndex)
                    {
                        _current.Transmit(DebugStepStatus.Success);
                        _current.ChangeStep();
                    }
                    //后退到之前的步骤
                    else if (_current != null && _current.StepIndex > current.StepIndex)
                    {
                        for (int i = _current.StepIndex; i > current.StepIndex; i--)
                        {
                            _steps[i].Reset();
                        }
                    }
                    // Activating step 13 replaces the text InitializeSK6 gave it, which carried a
                    // "13 " prefix, with the bare resource string.
                    if (stepId == 13)
                    {
                        _current = _steps[13];
                        _current.Desc = DevCmdCallback.FindResource(_prefusionDescSK6[stepId]);
                    }
                    else
                    {
                        _current = _steps[stepId];
                    }
                    //开始这个步骤
                    _current.Transmit(DebugStepStatus.WaitingForProcess);
                }
            }
            else
            {
                OnErrorFound();
            }
        }

        /// <summary>
        /// 控制步骤UI，使其相互联动
        /// </summary>
        public void Initialize(List<DebugStepUI> stepUIs)
        {
            // Requires at least 18 controls, and step n is bound to stepUIs[n - 1]. The same
            // opaque grey brush goes to controls 1, 3, 5, 7, 9, 11 and 16, which are steps 2, 4,
            // 6, 8, 10, 12 and 17. Call this once per instance, because SortedDictionary.Add
            // throws on a key that is already present.
            stepUIs[1].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC,0XBC));
            stepUIs[3].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC,0XBC));
            stepUIs[5].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC,0XBC));
            stepUIs[7].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC,0XBC));
            stepUIs[9].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC,0XBC));
            stepUIs[11].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC,0XBC));
            stepUIs[16].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC,0XBC));

            // Placeholder at key 0 so that keys line up with step numbers; ResetUIContent skips it
            // because it is null.
            _steps.Add(0, null);
            //发现主机
            DebugStep step = new DebugStep(stepUIs[0], this);
            step.Desc = DevCmdCallback.FindResource("MasterDetection");
            step.StepIndex = 1;
            _steps.Add(1, step);

            //系统地址分配确认
            DebugStep step1 = new DebugStep(stepUIs[1], this);
            step1.Desc = DevCmdCallback.FindResource("SysAddrAssignment");
            step1.StepIndex = 2;
            _steps.Add(2, step1);

            //ODU基础型号配置                    
            DebugStep step2 = new DebugStep(stepUIs[2], this);
            // Steps 3, 4 and 8 get a visible forward button together with the number box; steps 10
            // and 12 get the button without the box.
            step2.IsForwordVisible = Visibility.Visible;            
            step2.ShowNumberTb();
            step2.Desc = DevCmdCallback.FindResource("ODUBaseModulesDetection");
            step2.StepIndex = 3;
            // Each step's SampleData is filled with fixed numbers in the order listed; steps 1, 2,
            // 9 and 11 to 18 get none.
            step2.SampleData.Add(10320);
            //显示Info信息
            step2.ShowDebugStepInfoWnd = true;
            // Steps 3 to 8 are the only ones with ShowDebugStepInfoWnd set.
            _steps.Add(3, step2);

            //IDU型号配置
            DebugStep step3 = new DebugStep(stepUIs[3], this);
            step3.IsForwordVisible = Visibility.Visible;            
            step3.ShowNumberTb();
            step3.Desc = DevCmdCallback.FindResource("IDUQtyDetection");
            step3.StepIndex = 4;
            step3.SampleData.Add(10321);
            //显示Info信息
            step3.ShowDebugStepInfoWnd = true;
            _steps.Add(4, step3);

            //基础模块内机通讯验证
            DebugStep step4 = new DebugStep(stepUIs[4], this);
            step4.Desc = DevCmdCallback.FindResource("BaseModuInternalCommVerify");
            step4.StepIndex = 5;
            step4.SampleData.Add(7845);
            step4.SampleData.Add(7877);
            step4.SampleData.Add(7909);
            step4.SampleData.Add(7597);
            
            //显示Info信息
            step4.ShowDebugStepInfoWnd = true;
            _steps.Add(5, step4);


            //基础模块配置
            DebugStep step5 = new DebugStep(stepUIs[5], this);
            step5.Desc = DevCmdCallback.FindResource("BaseModuPartsDetection");
            step5.StepIndex = 6;
            step5.SampleData.Add(7792);
            step5.SampleData.Add(7794);
            step5.SampleData.Add(7798);
            step5.SampleData.Add(7784);
            step5.SampleData.Add(7785);
            step5.SampleData.Add(7802);
            step5.SampleData.Add(7803);
            step5.SampleData.Add(7797);
            step5.SampleData.Add(7796);
            step5.SampleData.Add(7640);
            step5.SampleData.Add(7569);
            step5.SampleData.Add(7570);
            step5.SampleData.Add(7793);
            step5.SampleData.Add(7795);

            //显示Info信息
            step5.ShowDebugStepInfoWnd = true;
            _steps.Add(6, step5);


            //IDU配置
            DebugStep step6 = new DebugStep(stepUIs[6], this);
            step6.Desc = DevCmdCallback.FindResource("IDUPartsDetection");
            step6.StepIndex = 7;
            step6.SampleData.Add(7692);
            step6.SampleData.Add(7693);
            step6.SampleData.Add(7694);
            step6.SampleData.Add(7691);
            //显示Info信息
            step6.ShowDebugStepInfoWnd = true;
            _steps.Add(7, step6);

            //压缩机供暖                  
 
            CompHeatingDebugStep step7 = new CompHeatingDebugStep(stepUIs[7], this);
            step7.IsForwordVisible = Visibility.Visible;            
            step7.ShowNumberTb();
            step7.Desc = DevCmdCallback.FindResource("CompressorWarmup"); 
            step7.StepIndex = 8;
            step7.SampleData.Add(10324);
            //显示Info信息
            step7.ShowDebugStepInfoWnd = true;
            _steps.Add(8, step7);

            //工作前制冷剂侦测           
            RefrigerantDetectionPreStartupStep step8 = new RefrigerantDetectionPreStartupStep(stepUIs[8], this);
            step8.Desc = DevCmdCallback.FindResource("RefregantDetectionBeforeStartup");
            step8.StepIndex = 9;
            _steps.Add(9, step8);


            //ODU阀件侦测                         
            SkipSelDebugStep step9 = new SkipSelDebugStep(stepUIs[9], this);
            step9.Desc = DevCmdCallback.FindResource("ODUValvesDetectionPreStartup");
            // Step 10 is the only step in this sequence with the back button visible.
            step9.IsBackVisible = Visibility.Visible;
            step9.IsForwordVisible = Visibility.Visible;           
            step9.StepIndex = 10;
            step9.SampleData.Add(8546);
            _steps.Add(10, step9);


            //冲灌方式选择           
            PerfusionMethodSelDebugStep step10 = new PerfusionMethodSelDebugStep(stepUIs[10], this);
            // In this sequence step 11 carries the "Reserved" description and no navigation
            // buttons, unlike in InitializeSK6.
            step10.Desc = DevCmdCallback.FindResource("Reserved");
            step10.StepIndex = 11;
            _steps.Add(11, step10);
            //开机确认(系统运转)          
            DebugStep step11 = new DebugStep(stepUIs[11], this);
            step11.IsForwordVisible = Visibility.Visible;
            step11.Desc = DevCmdCallback.FindResource("SysStartupConfirmation");
            step11.StepIndex = 12;
            _steps.Add(12, step11);

            //自动运转调试－制冷
            DebugStep step12 = new DebugStep(stepUIs[12], this);
            // Steps 13 to 17 start with the same resource keys that _prefusionDesc holds, so
            // AutoTrigger's reload for 15 to 17 fetches those same keys again.
            step12.Desc = DevCmdCallback.FindResource("AutoRefregantCooling");
            step12.StepIndex = 13;
            _steps.Add(13, step12);

            //自动运转调试－制热
            DebugStep step13 = new DebugStep(stepUIs[13], this);
            step13.Desc = DevCmdCallback.FindResource("AutoRefregantHeating");
            step13.StepIndex = 14;
            _steps.Add(14, step13);
            //手动运转调试－制冷
            DebugStep step14 = new DebugStep(stepUIs[14], this);
            step14.Desc = DevCmdCallback.FindResource("ManualRefregantCooling");
            step14.StepIndex = 15;
            _steps.Add(15, step14);

            //手动运转调试－制热
            DebugStep step15 = new DebugStep(stepUIs[15], this);
            step15.Desc = DevCmdCallback.FindResource("ManualRefregantHeating");
            step15.StepIndex = 16;
            _steps.Add(16, step15);

            //手动运转调试－FORCE HEATING
            DebugStep step16 = new DebugStep(stepUIs[16], this);
            step16.Desc = DevCmdCallback.FindResource("ManualRefregantFH");
            step16.StepIndex = 17;
            _steps.Add(17, step16);

            // Step 18 gets no description, and a first trigger of 18 marks no earlier steps as
            // passed.
            DebugStep step17 = new DebugStep(stepUIs[17], this);
            step17.StepIndex = 18;
            _steps.Add(18,  step17);
        }

        public void InitializeSK6(List<DebugStepUI> stepUIs)
        {
            // Builds the alternative sequence, in which steps 1 to 10 and 12 match Initialize. The
            // grey brush goes to control 13 (step 14) instead of 16, and the same
            // once-per-instance rule applies.
            stepUIs[1].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC, 0XBC));
            stepUIs[3].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC, 0XBC));
            stepUIs[5].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC, 0XBC));
            stepUIs[7].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC, 0XBC));
            stepUIs[9].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC, 0XBC));
            stepUIs[11].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC, 0XBC));
            stepUIs[13].Background = new SolidColorBrush(Color.FromArgb(0XFF, 0XBC, 0XBC, 0XBC));

            _steps.Add(0, null);
            //发现主机
            DebugStep step = new DebugStep(stepUIs[0], this);
            step.Desc = DevCmdCallback.FindResource("MasterDetection");
            step.StepIndex = 1;
            _steps.Add(1, step);

            //系统地址分配确认
            DebugStep step1 = new DebugStep(stepUIs[1], this);
            step1.Desc = DevCmdCallback.FindResource("SysAddrAssignment");
            step1.StepIndex = 2;
            _steps.Add(2, step1);

            //ODU基础型号配置                    
            DebugStep step2 = new DebugStep(stepUIs[2], this);
            step2.IsForwordVisible = Visibility.Visible;
            step2.ShowNumberTb();
            step2.Desc = DevCmdCallback.FindResource("ODUBaseModulesDetection");
            step2.StepIndex = 3;
            step2.SampleData.Add(10320);
            //显示Info信息
            step2.ShowDebugStepInfoWnd = true;
            _steps.Add(3, step2);

            //IDU型号配置
            DebugStep step3 = new DebugStep(stepUIs[3], this);
            step3.IsForwordVisible = Visibility.Visible;
            step3.ShowNumberTb();
            step3.Desc = DevCmdCallback.FindResource("IDUQtyDetection");
            step3.StepIndex = 4;
            step3.SampleData.Add(10321);
            //显示Info信息
            step3.ShowDebugStepInfoWnd = true;
            _steps.Add(4, step3);
            //基础模块内机通讯验证
            DebugStep step4 = new DebugStep(stepUIs[4], this);
            step4.Desc = DevCmdCallback.FindResource("BaseModuInternalCommVerify");
            step4.StepIndex = 5;
            step4.SampleData.Add(7845);
            step4.SampleData.Add(7877);
            step4.SampleData.Add(7909);
            step4.SampleData.Add(7597);

            //显示Info信息
            step4.ShowDebugStepInfoWnd = true;
            _steps.Add(5, step4);


            //基础模块配置
            DebugStep step5 = new DebugStep(stepUIs[5], this);
            step5.Desc = DevCmdCallback.FindResource("BaseModuPartsDetection");
            step5.StepIndex = 6;
            step5.SampleData.Add(7792);
            step5.SampleData.Add(7794);
            step5.SampleData.Add(7798);
            step5.SampleData.Add(7784);
            step5.SampleData.Add(7785);
            step5.SampleData.Add(7802);
            step5.SampleData.Add(7803);
            step5.SampleData.Add(7797);
            step5.SampleData.Add(7796);
            step5.SampleData.Add(7640);
            step5.SampleData.Add(7569);
            step5.SampleData.Add(7570);
            step5.SampleData.Add(7793);
            step5.SampleData.Add(7795);

            //显示Info信息
            step5.ShowDebugStepInfoWnd = true;
            _steps.Add(6, step5);


            //IDU配置
            DebugStep step6 = new DebugStep(stepUIs[6], this);
            step6.Desc = DevCmdCallback.FindResource("IDUPartsDetection");
            step6.StepIndex = 7;
            step6.SampleData.Add(7692);
            step6.SampleData.Add(7693);
            step6.SampleData.Add(7694);
            step6.SampleData.Add(7691);
            //显示Info信息
            step6.ShowDebugStepInfoWnd = true;
            _steps.Add(7, step6);

            //压缩机供暖                  

            CompHeatingDebugStep step7 = new CompHeatingDebugStep(stepUIs[7], this);
            step7.IsForwordVisible = Visibility.Visible;
            step7.ShowNumberTb();
            step7.Desc = DevCmdCallback.FindResource("CompressorWarmup");
            step7.StepIndex = 8;
            step7.SampleData.Add(10324);
            //显示Info信息
            step7.ShowDebugStepInfoWnd = true;
            _steps.Add(8, step7);

            //工作前制冷剂侦测           
            RefrigerantDetectionPreStartupStep step8 = new RefrigerantDetectionPreStartupStep(stepUIs[8], this);
            step8.Desc = DevCmdCallback.FindResource("RefregantDetectionBeforeStartup");
            step8.StepIndex = 9;
            _steps.Add(9, step8);


            //ODU阀件侦测                         
            SkipSelDebugStep step9 = new SkipSelDebugStep(stepUIs[9], this);
            step9.Desc = DevCmdCallback.FindResource("ODUValvesDetectionPreStartup");
            step9.IsBackVisible = Visibility.Visible;
            step9.IsForwordVisible = Visibility.Visible;
            step9.StepIndex = 10;
            step9.SampleData.Add(8546);
            _steps.Add(10, step9);


            //冲灌方式选择           
            PerfusionMethodSelDebugStep step10 = new PerfusionMethodSelDebugStep(stepUIs[10], this);
            // Here step 11 has a real description and both navigation buttons.
            step10.Desc = DevCmdCallback.FindResource("RefregantChargeMethodSel");
            step10.IsBackVisible = Visibility.Visible;
            step10.IsForwordVisible = Visibility.Visible;
            step10.StepIndex = 11;
            _steps.Add(11, step10);
            //开机确认(系统运转)          
            DebugStep step11 = new DebugStep(stepUIs[11], this);
            step11.IsForwordVisible = Visibility.Visible;
            step11.Desc = DevCmdCallback.FindResource("SysStartupConfirmation");
            step11.StepIndex = 12;
            _steps.Add(12, step11);

            DebugStep step12=new DebugStep(stepUIs[12],this);
            // Step 13's text is prefixed with "13 " until AutoTriggerSK6 makes the step current
            // and overwrites it.
            step12.Desc = "13 " + DevCmdCallback.FindResource("Refregant");
            step12.StepIndex = 13;
            _steps.Add(13, step12);

            DebugStep step13 = new DebugStep(stepUIs[13], this);
            // Steps 14 to 17 all carry the "Reserved" description in this sequence.
            step13.Desc = DevCmdCallback.FindResource("Reserved");
            step13.StepIndex = 14;
            _steps.Add(14, step13);

            DebugStep step14 = new DebugStep(stepUIs[14], this);
            step14.Desc = DevCmdCallback.FindResource("Reserved");
            step14.StepIndex = 15;
            _steps.Add(15, step14);

            DebugStep step15 = new DebugStep(stepUIs[15], this);
            step15.Desc = DevCmdCallback.FindResource("Reserved");
            step15.StepIndex = 16;
            _steps.Add(16, step15);

            DebugStep step16 = new DebugStep(stepUIs[16], this);
            step16.Desc = DevCmdCallback.FindResource("Reserved");
            step16.StepIndex = 17;
            _steps.Add(17, step16);
            DebugStep step17 = new DebugStep(stepUIs[17], this);
            step17.StepIndex = 18;
            _steps.Add(18, step17);
        }

        /// <summary>
        /// Resets only the current step and clears the pointer. Other steps keep their passed
        /// state, and the next trigger runs the bulk pass-marking again. Does nothing when no step
        /// is current.
        /// </summary>
        public void Reset()
        {
          if (_current!=null)
          {
              _current.Reset();
              _current = null;
          }
        }

        /// <summary>
        /// 将Display部分的内容刷新为初始状态，但是并不重新设置_current为null
        /// </summary>
        public void ResetUIContent()
        {
            if (_steps != null)
            {
                // Resets every step in ascending key order, skipping the null at key 0. Because
                // _current is kept, a later trigger of a different step still finishes or rolls
                // back relative to it.
                foreach (var step in _steps)
                {
                    if (step.Value!=null)
                    {
                        step.Value.Reset();
                    }
                }
            }
        }

        public void UpdateDebugProcess(bool isDebugFinished)
        {
            
        }        
    }
}
