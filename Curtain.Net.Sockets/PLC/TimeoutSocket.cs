/*
 * Adds a time-limited receive to Socket: an ordinary BeginReceive plus a one-shot thread-pool wait
 * on its wait handle that calls a separate timeout callback if the time runs out first. StateInfo
 * carries the result, registration and callbacks between the two.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace Curtain.Net.Sockets.PLC
{
    internal static class TimeoutSocket
    {
        /// <summary>
        /// The normal callback goes straight to BeginReceive, so a timeout does not cancel the
        /// receive; it only invokes timeoutCallback with the same IAsyncResult. Timeout is in
        /// milliseconds, and -1 waits without limit.
        /// </summary>
        public static IAsyncResult BeginReceiveByTimeout(this Socket socket,byte[] buffer,int offset,int size, SocketFlags socketFlags, AsyncCallback callback,AsyncCallback timeoutCallback, int timeout, Object state)
        {
            StateInfo stateInfo = new StateInfo(socket, callback, timeoutCallback, state);

            IAsyncResult result = socket.BeginReceive(buffer,offset,size,socketFlags, callback, state);
            stateInfo.Result = result;   // 传递异步结果信息  
            //注册异步超时操作  
            var registeredWaitHandle = ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, WatchTimeOut, stateInfo, timeout, true);
            stateInfo.RegisteredWaitHandle = registeredWaitHandle;//传递超时句柄 
            if (result.IsCompleted) registeredWaitHandle.Unregister(null);//已完成时监视可能先于句柄保存执行，在此释放

            return result;

        }

        /// <summary>
        /// Runs once on a thread-pool thread, when the receive completes or the limit passes; only
        /// the latter invokes the timeout callback.
        /// </summary>
        private static void WatchTimeOut(object state, bool timeout)
        {
            StateInfo stateInfo = state as StateInfo;
            if (stateInfo != null)
            {
                if (timeout)//超时未接收信息  
                {

                    stateInfo.SetTimeout();
                }
                RegisteredWaitHandle registeredWaitHandle = stateInfo.RegisteredWaitHandle;
                registeredWaitHandle?.Unregister(stateInfo.Result.AsyncWaitHandle);  // 不管超没超时，只要执行到这里，就释放比注册等待操作  
            }
        }
    }
    class StateInfo
    {
        public StateInfo(Socket socket, AsyncCallback cb, AsyncCallback tcb, Object state)
        {
            Callback = cb;
            TimeoutCallback = tcb;
            Socket = socket;
            State = state;
        }

        public Socket Socket { get; set; }
        public object State { get; set; }

        public AsyncCallback Callback { get; set; }
        public AsyncCallback TimeoutCallback { get; set; }
        public IAsyncResult Result { get; set; }

        public RegisteredWaitHandle RegisteredWaitHandle { get; set; }

        /// <summary>
        /// Passes the receive's IAsyncResult, so the callback gets the caller's state from
        /// AsyncState.
        /// </summary>
        public void SetTimeout()
        {
            TimeoutCallback?.Invoke(Result);
        }
    }
}
