using System;

namespace Curtain.Framework.Barcode.QRCode
{
    /// <summary>
    ///     二维码数据类
    /// </summary>
    [Serializable]
    public sealed class QRCodeData
    {
        public bool this[int x, int y]
        {
            get
            {
                return Data[y * Size + x];
            }
            set
            {
                Data[y * Size + x] = value;
            }
        }
        
        internal QRCodeData(int pixel)
        {
            Pixel2 = pixel * 2;
            Data = new bool[pixel * pixel];
        }
        
        public bool[] Data { get; }
        public int Pixel2 { get; }
        public int Size => (int)Math.Sqrt(Data.Length);
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public string Text { get; internal set; }
        public int MaskPattern { get; internal set; }
        public string ModeName { get; internal set; }
        public int Version { get; internal set; }
        public QRCodeEncodingOptions Options { get; internal set; }
    }
}
