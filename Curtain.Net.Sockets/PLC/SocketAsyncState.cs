using System.Threading;

namespace Curtain.Net.Sockets.PLC
{
    /// <summary>
    /// 异步收发状态信息
    /// </summary>
    internal class SocketAsyncState : EventWaitHandle
    {
        /// <summary>
        /// 创建SocketAsyncState实例
        /// </summary>
        public SocketAsyncState() : base(false, EventResetMode.ManualReset)
        {

        }

        /// <summary>
        /// 使用值指示是否将初始状态设置为终止,创建SocketAsyncState实例
        /// </summary>
        /// <param name="initialState"></param>
        public SocketAsyncState(bool initialState) : base(initialState, EventResetMode.ManualReset)
        {
        }

        /// <summary>
        /// 使用值指示是否将初始状态设置为终止、EventResetMode值之一指示重置模式，创建SocketAsyncState实例
        /// </summary>
        /// <param name="initialState"></param>
        /// <param name="mode"></param>
        public SocketAsyncState(bool initialState, EventResetMode mode) : base(initialState, mode)
        {
        }
        /// <summary>
        /// Socket缓冲区
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// 数据存储在缓冲区的起始位置。
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// 读取的大小
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// 结果
        /// </summary>
        public PLCResult Result { get; set; }

        /// <summary>
        /// Disposal drops the held Result reference, then releases the event handle; Data, Offset
        /// and Size keep their values.
        /// </summary>
        protected override void Dispose(bool explicitDisposing)
        {
            Result = null;
            // This closes the native event handle, so any later Set, Reset or WaitOne on this
            // state throws ObjectDisposedException.
            base.Dispose(explicitDisposing);
        }
    }
}
