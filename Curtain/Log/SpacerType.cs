namespace Curtain.Log
{
    /// <summary>
    /// Not marked [Flags], yet Both equals Begin | End, that is 3, so bitwise tests for Begin or
    /// End also match Both.
    /// </summary>
    public enum SpacerType
    {
        /// <summary>
        /// 无。
        /// </summary>
        None = 0,

        /// <summary>
        /// 开始界线。
        /// </summary>
        Begin = 1,

        /// <summary>
        /// 结束界线。
        /// </summary>
        End = 2,

        /// <summary>
        /// 开始和结束界线。
        /// </summary>
        Both = Begin | End
    }
}
