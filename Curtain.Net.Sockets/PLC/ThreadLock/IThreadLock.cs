using System;

namespace Curtain.Net.Sockets.PLC.ThreadLock
{
    /// <summary>
    /// 锁定的接口
    /// </summary>
    public interface IThreadLock : IDisposable
    {
        /// <summary>
        /// 获取是否已锁定
        /// </summary>
        bool Locked { get; }
        /// <summary>
        /// 锁定
        /// </summary>
        /// <param name="timeout">锁定时间</param>
        bool Lock(int timeout = -1);
        /// <summary>
        /// 撤销锁定
        /// </summary>
        void Unlock();
    }
}
