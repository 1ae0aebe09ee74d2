using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace InterfaceLib
{
    /// <summary>
    /// 命令系统
    /// </summary>
    public class DeCommandBase
    {
        /// <summary>
        /// 禁用还是使能按钮
        /// </summary>
        protected CommandBinding _cmdBinding;
        /// <summary>
        /// 回调接口
        /// </summary>
        protected IDeCommandCallback _deCmdCallback;
        /// <summary>
        /// 回调接口
        /// </summary>
        protected IDeviceGroupCallback _iDeviceGroupCallback;

        /// <summary>
        /// 命令绑定
        /// </summary>
        public CommandBinding CmdBinding
        {
            get { return _cmdBinding; }
        }

        /// <summary>
        /// 命令按钮的拥有者
        /// </summary>
        public Window Owner
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="deCmdCallback"></param>
        public DeCommandBase(IDeCommandCallback deCmdCallback)
        {
            // Every instance binds the same static Click command, so which binding handles it
            // depends on where it is registered in the element tree.
            _cmdBinding = new CommandBinding(Click, Execute, CanExecute);
            this._deCmdCallback = deCmdCallback;
            // deCmdCallback must not be null, because it is used here to get the group callback.
            this._iDeviceGroupCallback = deCmdCallback.GetDeviceGroupCallback();
        }

        /// <summary>
        /// 执行接口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void Execute(object sender, ExecutedRoutedEventArgs e)
        { 
        }

        /// <summary>
        /// 不使用参数的虚接口，供外部调用
        /// </summary>
        public virtual void ExecuteEx()
        {
        }

        private List<int> _paramIndexsNeed = new List<int>();
        /// <summary>
        /// 需要的参数集合
        /// </summary>
        /// <value><c>ParamIndexsNeed</c>.</value>
        public List<int> ParamIndexsNeed
        {
            get { return _paramIndexsNeed; }
        }

        /// <summary>
        /// 是否可以执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Source != null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        /// 点击按钮使设备状态变化后，修改此设备的设备状态。
        /// 如果此设备状态受影响的话 
        /// </summary>
        /// <param name="devAddr"></param>      
        public virtual void UpdateValue<T>(int devAddr, int paramIndex, T val)
            where T : IConvertible
        { 
        }

        /// <summary>
        /// 点击
        /// </summary>
        public static RoutedCommand Click = new RoutedCommand();
    }

    
}
