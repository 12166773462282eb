namespace Curtain.Windows
{
    /// <summary>
    /// 提示声类型。
    /// </summary>
    public enum BeepType
    {
        /// <summary>
        /// OK
        /// </summary>
        MB_OK = 0x00,
        /// <summary>
        /// ERROR
        /// </summary>
        MB_ICONHAND = 0x10,
        /// <summary>
        /// QUESTION
        /// </summary>
        MB_ICONQUESTION = 0x20,
        /// <summary>
        /// WARNNING
        /// </summary>
        MB_ICONEXCLAMATION = 0x30,
        /// <summary>
        /// INFOMATION
        /// </summary>
        MB_ICONASTERISK = 0x40
    }
}
