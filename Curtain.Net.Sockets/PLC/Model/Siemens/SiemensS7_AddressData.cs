using System;

namespace Curtain.Net.Sockets.PLC.Model.Siemens
{
    /// <summary>
    /// 数据块类型
    /// </summary>
    public enum StorageType
    {
        /// <summary>
        /// 输入区
        /// </summary>
        I = 0x81,
        /// <summary>
        /// 输出区
        /// </summary>
        Q = 0x82,
        /// <summary>
        /// 标志区
        /// </summary>
        M = 0x83,
        /// <summary>
        /// 数据块
        /// </summary>
        D = 0x84,
        /// <summary>
        /// 数据块
        /// </summary>
        DB = 0x84,
        /// <summary>
        /// 计数区
        /// </summary>
        C = 0x1C,
        /// <summary>
        /// 定时器
        /// </summary>
        T = 0x1D,
        /// <summary>
        /// 数据块（同0x84, V区）
        /// </summary>
        V = 0x84,
        /// <summary>
        /// 本地堆栈（局域数据）L
        /// </summary>
        L = 0x00
    }

    /// <summary>
    /// 数据尺寸
    /// </summary>
    public enum DataSize
    {
        X = 0,
        B = 1,
        W = 2,
        D = 4
    }

    /// <summary>
    /// 地址
    /// </summary>
    public class SiemensS7_AddressData : IAddressData
    {
        /// <summary>
        /// 是否物理地址
        /// </summary>
        public bool Physical;
        /// <summary>
        /// 数据区类型
        /// </summary>
        public StorageType Storage;
        /// <summary>
        /// S7数据块编号
        /// </summary>
        public int Block;
        /// <summary>
        /// 数据类型
        /// </summary>
        public DataSize Size;
        /// <summary>
        /// 起始地址
        /// </summary>
        public int StartAddress;

        /// <summary>
        /// 字节地址
        /// </summary>
        public int ByteAddress;

        /// <summary>
        /// 位地址
        /// </summary>
        public int BitAddress;

        /// <summary>
        /// 字节数量
        /// </summary>
        public int Length;

        /// <summary>
        /// 获取地址信息
        /// </summary>
        public static SiemensS7_AddressData GetAddressData(string code, string number, int length)
        {
            var rt = new SiemensS7_AddressData
            {
                Length = length
            };
            switch (code[0])
            {
                case 'I': rt.Storage = StorageType.I; break;
                case 'Q': rt.Storage = StorageType.Q; break;
                case 'M': rt.Storage = StorageType.M; break;
                case 'V': rt.Storage = StorageType.D; rt.Block = 1; break;
                case 'D': rt.Storage = StorageType.D; break;
                case 'C': rt.Storage = StorageType.C; break;
                case 'T': rt.Storage = StorageType.T; break;
                case 'L': rt.Storage = StorageType.L; break;
                default: throw new NotSupportedException($"存储区 {code}");
            }

            var nums = number.Split('.');
            //1
            if (nums.Length == 1)
            {
                rt.ByteAddress = Convert.ToInt32(number);
            }
            //xx.xx
            else if (nums.Length == 2)
            {
                if (code[0] == 'D')
                {
                    rt.Block = Convert.ToInt32(nums[0]);
                    rt.ByteAddress = Convert.ToInt32(nums[1]);
                }
                else
                {
                    rt.ByteAddress = Convert.ToInt32(nums[0]);
                    rt.BitAddress = Convert.ToInt32(nums[1]);
                }
            }
            //xx.xx.xx
            else if (nums.Length == 3)
            {
                rt.Block = Convert.ToInt32(nums[0]);
                rt.ByteAddress = Convert.ToInt32(nums[1]);
                rt.BitAddress = Convert.ToInt32(nums[2]);
            }

            if (rt.Storage == StorageType.C || rt.Storage == StorageType.T)
            {
                rt.StartAddress = rt.ByteAddress;
            }
            else
            {
                rt.StartAddress = rt.ByteAddress * 8 + rt.BitAddress;
            }

            if (code.Length > 1)
            {
                switch (code[code.Length - 1])
                {
                    case 'X': rt.Size = DataSize.X; break;
                    case 'B': rt.Size = DataSize.B; break;
                    case 'W': rt.Size = DataSize.W; break;
                    case 'D': rt.Size = DataSize.D; break;
                    default: break;
                }
            }

            return rt;
        }
    }
}
