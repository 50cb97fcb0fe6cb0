/*
 * Drives one Windows service through a held ServiceController: start, stop, pause, continue and
 * custom commands. Each state change follows the same order: Refresh so the cached status is
 * current, check the state the action needs and return false if it is absent, issue the request,
 * block in WaitForStatus for up to 30 seconds, then Refresh again and report whether the target
 * state was reached. The controller comes from a service name or is passed in, is exposed through
 * the ServiceController property and is released by Close. GetAllWinServices is static and needs
 * no instance.
 */
using System;
using System.ServiceProcess;

namespace DotNet.FrameWork.Common.Win
{
    /// <summary>
    /// Win服务控制的助手类
    /// </summary>
    public class WinServiceHelper
    {
        /// <summary>
        /// Set by either constructor and read by every instance method; a null passed to the second
        /// constructor makes those methods throw NullReferenceException.
        /// </summary>
        private ServiceController _sc = null;

        /// <summary>
        /// Win服务控制的助手类构造函数
        /// </summary>
        /// <param name="serviceName">服务名</param>
        public WinServiceHelper(string serviceName)
        {
            _sc = new ServiceController(serviceName);
        }

        /// <summary>
        /// Win服务控制的助手类构造函数
        /// </summary>
        /// <param name="serviceController">ServiceController类的实例</param>
        public WinServiceHelper(ServiceController serviceController)
        {
            // The passed controller is held, not copied, so its owner and this helper share one
            // object.
            _sc = serviceController;
        }

        /// <summary>
        /// 本地服务数组
        /// </summary>
        /// <returns>ServiceController的实例数组</returns>
        public static ServiceController[] GetAllWinServices()
        {
            // Lists services on the local machine; GetServices leaves out device driver services.
            return ServiceController.GetServices();
        }

        /// <summary>
        /// 开启Win服务,并等待30秒,如果在30秒内Win服
        /// 务开启失败,则返回False.
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            try
            {
                _sc.Refresh();
                // Only Stopped is accepted; a service already Running or still StartPending yields
                // false without any request, so a true result means this call issued the start.
                if (_sc.Status == ServiceControllerStatus.Stopped)
                {
                    _sc.Start();
                }
                else
                {
                    return false;
                }
                // TimeSpan(0, 0, 30) is 30 seconds; if Running is not reached in time,
                // WaitForStatus throws System.ServiceProcess.TimeoutException, and the catch
                // passes it on, so a timeout reaches the caller as that exception.
                _sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
                // WaitForStatus returns once it sees Running, but the status is read again after a
                // fresh Refresh, so a service that leaves Running at once gives false.
                _sc.Refresh();
                if (_sc.Status == ServiceControllerStatus.Running)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        /// <summary>
        /// 停止Win服务,并等待30秒,如果在30秒内Win服
        /// 务停止失败,则返回False.
        /// </summary>
        /// <returns></returns>
        public bool Stop()
        {
            try
            {
                // Refreshed first, so CanStop reflects the service as it is now.
                _sc.Refresh();
                if (!_sc.CanStop)
                {
                    return false;
                }
                // Paused counts as stoppable as well as Running; StopPending, Stopped or a pending
                // state returns false at once.
                if (_sc.Status == ServiceControllerStatus.Running || _sc.Status == ServiceControllerStatus.Paused)
                {
                    _sc.Stop();
                }
                else
                {
                    return false;
                }
                // This is the same 30-second wait as Start, here aimed at Stopped, with the same
                // timeout exception.
                _sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
                _sc.Refresh();
                if (_sc.Status == ServiceControllerStatus.Stopped)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Win服务暂停，并等待30秒,如果在30秒内Win服
        /// 务暂停失败,则返回False.
        /// </summary>
        /// <returns></returns>
        public bool Pause()
        {
            try
            {
                // Services that do not accept pause and continue return false before any state
                // check; the refresh comes first, so that answer is the current one.
                _sc.Refresh();
                if (!_sc.CanPauseAndContinue)
                {
                    return false;
                }
                // Only a Running service is paused; one already Paused or in any pending state
                // returns false.
                if (_sc.Status == ServiceControllerStatus.Running)
                {
                    _sc.Pause();
                }
                else
                {
                    return false;
                }
                _sc.WaitForStatus(ServiceControllerStatus.Paused, new TimeSpan(0, 0, 30));
                _sc.Refresh();
                if (_sc.Status == ServiceControllerStatus.Paused)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Win服务暂停后恢复运行，并等待30秒,如果在30秒
        /// 内Win服务恢复运行失败，则返回False.
        /// </summary>
        /// <returns></returns>
        public bool Continue()
        {
            try
            {
                _sc.Refresh();
                // Continue is gated by the same flag as Pause, read after a fresh Refresh.
                if (!_sc.CanPauseAndContinue)
                {
                    return false;
                }
                // Only Paused can be continued; a Running service returns false even though that
                // is the target state.
                if (_sc.Status == ServiceControllerStatus.Paused)
                {
                    _sc.Continue();
                }
                else
                {
                    return false;
                }
                _sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
                _sc.Refresh();
                if (_sc.Status == ServiceControllerStatus.Running)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 发送整型命令
        /// </summary>
        /// <param name="command">整型命令</param>
        public void SendCommand(int command)
        {
            try
            {
                // Custom commands run from 128 to 255; others are dropped silently, with no
                // exception and no signal to the caller.
                if (command < 128 || command > 255)
                {
                    return;
                }
                // The integer goes straight to ExecuteCommand, and the service receives it as a
                // custom command whose meaning its own handler decides.
                _sc.ExecuteCommand(command);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 内部可用的服务控制器
        /// </summary>
        public ServiceController ServiceController
        {
            get
            {
                // Returns the held controller itself, so changes a caller makes to it, or a Close
                // on it, affect this helper too.
                return _sc;
            }
        }

        /// <summary>
        /// 释放当前实例
        /// </summary>
        public void Close()
        {
            // Closes the controller's handle; no other method here calls it, so the caller decides
            // when the helper is finished.
            _sc.Close();
        }
    }
}
