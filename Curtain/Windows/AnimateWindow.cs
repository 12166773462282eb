/*
 * Maps an AnimateType to a combination of AW_* flag bits and passes it to Win32.AnimateWindow,
 * together with the owner's handle and the shared DWTime duration. Show and Hide differ only in
 * whether Do adds AW_HIDE to the flags. Both return false without calling the API when the owner
 * is null or the type has no mapping.
 */
using System;
using System.Windows.Forms;

namespace Curtain.Windows
{
    /// <summary>
    /// 動画表示用
    /// </summary>
    public static class AnimateWindow
    {
        /// <summary>
        /// Bit values combined by OR; the direction bits are paired with AW_SLIDE for the SLIDE_
        /// cases or used alone for the RLIDE_ cases.
        /// </summary>
        private const Int32 AW_HOR_POSITIVE = 0x0001;
        private const Int32 AW_HOR_NEGATIVE = 0x0002;
        private const Int32 AW_VER_POSITIVE = 0x0004;
        private const Int32 AW_VER_NEGATIVE = 0x0008;
        private const Int32 AW_CENTER = 0x0010;
        private const Int32 AW_HIDE = 0x00010000;
        private const Int32 AW_SLIDE = 0x00040000;
        private const Int32 AW_BLEND = 0x00080000;

        /// <summary>
        /// Public and static, so changing it affects every later Show and Hide call from any
        /// caller.
        /// </summary>
        public static Int32 DWTime = 500;


        public static Boolean Show(IWin32Window owner, AnimateType type)
        {
            return Do(owner, type, false);
        }

        public static Boolean Hide(IWin32Window owner, AnimateType type)
        {
            return Do(owner, type, true);
        }

        private static Boolean Do(IWin32Window owner, AnimateType type, Boolean isHide)
        {
            if (owner == null) return false;

            Int32 flag = GetAnimateFlags(type);

            // Example: Hide with SLIDE_HOR_NEGATIVE maps to 0x00040002, and adding AW_HIDE makes
            // 0x00050002.
            if (flag > 0)
                return Win32.AnimateWindow(owner.Handle, DWTime, isHide ? flag | AW_HIDE : flag);
            else
                return false;
        }

        /// <summary>
        /// 表示方法
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static Int32 GetAnimateFlags(AnimateType type)
        {
            // BLEND has enum value 0 but maps to a nonzero flag, so the flag > 0 test in Do still
            // passes for it.
            switch (type)
            {
                case AnimateType.BLEND:
                    return AW_BLEND;

                case AnimateType.RLIDE_CENTER:
                    return AW_CENTER;

                case AnimateType.RLIDE_HOR_POSITIVE:
                    return AW_HOR_POSITIVE;

                case AnimateType.RLIDE_HOR_NEGATIVE:
                    return AW_HOR_NEGATIVE;

                case AnimateType.RLIDE_VER_POSITIVE:
                    return AW_VER_POSITIVE;

                case AnimateType.RLIDE_VER_NEGATIVE:
                    return AW_VER_NEGATIVE;

                case AnimateType.SLIDE_HOR_POSITIVE:
                    return AW_SLIDE | AW_HOR_POSITIVE;

                case AnimateType.SLIDE_HOR_NEGATIVE:
                    return AW_SLIDE | AW_HOR_NEGATIVE;

                case AnimateType.SLIDE_VER_POSITIVE:
                    return AW_SLIDE | AW_VER_POSITIVE;

                case AnimateType.SLIDE_VER_NEGATIVE:
                    return AW_SLIDE | AW_VER_NEGATIVE;

                // Any value outside the named members, such as an int cast to AnimateType, yields
                // 0, so Do returns false.
                default:
                    return 0;
            }
        }

        public enum AnimateType
        {
            BLEND = 0,
            RLIDE_CENTER = 10,    //センターから左右斜め
            RLIDE_HOR_POSITIVE = 11,
            RLIDE_HOR_NEGATIVE = 12,
            RLIDE_VER_POSITIVE = 13,
            RLIDE_VER_NEGATIVE = 14,
            SLIDE_HOR_POSITIVE = 21,
            SLIDE_HOR_NEGATIVE = 22,
            SLIDE_VER_POSITIVE = 23,
            SLIDE_VER_NEGATIVE = 24
        }
    }
}
