/*
 * Provides mutual exclusion with a counter and an AutoResetEvent. Lock increments the counter; the
 * caller that raises it to one proceeds at once, and later callers wait on the event. Unlock
 * decrements the counter and, while others are still counted, sets the event to release exactly
 * one waiter.
 */
using System.Threading;

namespace Curtain.Net.Sockets.PLC.ThreadLock
{
    /// <summary>
    /// 自己实现的等待线程锁
    /// </summary>
    internal class WaiterThreadLock : IThreadLock
    {
        /// <summary>
        /// 线程同步事件
        /// </summary>
        private readonly AutoResetEvent _waiterLock = new AutoResetEvent(false);

        /// <summary>
        /// 线程占用次数
        /// </summary>
        private int _lockCount = 0;

        /// <summary>
        /// 标记当前是否已经锁过了
        /// </summary>
        public bool Locked { get; private set; }

        /// <summary>
        /// 检查是否有等候对象
        /// </summary>
        public bool HasWaiter => _lockCount != 0;

        public void Dispose() => _waiterLock?.Close();

        /// <summary>
        /// 设置锁，获取 WaiterThreadLock 锁的访问权限，使用指定的超时。
        /// </summary>
        /// <param name="timeout">等待获取写访问权限的时间（以毫秒为单位），或者值为 -1 (System.Threading.Timeout.Infinite)，表示无限期地等待。</param>
        /// <returns>如果线程已经获取写访问权限，则为 true；否则为 false。</returns>
        public bool Lock(int timeout = -1)
        {
            // For example, A locks (count 1, proceeds) and B locks (count 2, waits). When A
            // unlocks, the count drops to 1, which is not zero, so the event is set and lets B
            // through.
            if (Interlocked.Increment(ref _lockCount) == 1)
            {
                return Locked = true;
            }
            if (timeout < 0)
            {
                return Locked = _waiterLock.WaitOne();
            }
            else
            {
                return _waiterLock.WaitOne(timeout) ? Locked = true : false;
            }
        }

        /// <summary>
        /// 解锁
        /// </summary>
        public void Unlock()
        {
            if (Interlocked.Decrement(ref _lockCount) == 0)
            {
                Locked = false;
                return;
            }
            _waiterLock.Set();
            Locked = false;
        }
    }
}
