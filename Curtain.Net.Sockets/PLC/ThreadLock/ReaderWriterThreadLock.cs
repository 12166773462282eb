using System.Threading;

namespace Curtain.Net.Sockets.PLC.ThreadLock
{
    /// <summary>
    /// 多个线程可以同时拥有对资源的读取权限，只一个线程都可以拥有对资源的写入权限。同时多个线程读取时，其他线程也可以竞争对资源的读写。
    /// </summary>
    internal class ReaderWriterThreadLock : ReaderWriterLockSlim, IThreadLock
    {
        /// <summary>
        /// 标记当前是否已经锁过了
        /// </summary>
        public bool Locked { get; private set; }

        /// <summary>
        /// 设置锁，获取指定 System.Threading.ReaderWriterLockSlim 锁的写访问权限，使用指定的超时。
        /// </summary>
        /// <param name="timeout">等待获取写访问权限的时间（以毫秒为单位），或者值为 -1 (System.Threading.Timeout.Infinite)，表示无限期地等待。</param>
        /// <returns>如果线程已经获取写访问权限，则为 true；否则为 false。</returns>
        public bool Lock(int timeout = -1) => TryEnterWriteLock(timeout) ? Locked = true : false;

        /// <summary>
        /// 解锁
        /// </summary>
        public void Unlock()
        {
            ExitWriteLock();//释放之前用WriteLock占用的线程锁，以便后面的线程可以有机会也用WriteLock占用这个线程。
            Locked = false;
        }
    }
}
