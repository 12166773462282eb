/*
 * Holds the module grid of an encoded QR code as a square boolean array, together with the
 * encoding details. The grid is stored row first, while the indexer takes the column x and then
 * the row y.
 */
using System;

namespace Curtain.Framework.Barcode.QRCode
{
    [Serializable]
    public sealed class QRCodeData
    {
        /// <summary>
        /// The indexer swaps to Data[y, x], so code that uses the indexer and code that uses Data
        /// directly must agree on this order.
        /// </summary>
        public bool this[int x, int y]
        {
            get
            {
                return this.Data[y, x];
            }
            set
            {
                this.Data[y, x] = value;
            }
        }

        public bool[,] Data
        {
            get;
        }

        public int Size
        {
            get;
        }

        public int Pixel2
        {
            get;
        }

        public int Width
        {
            get;
            internal set;
        }

        public int Height
        {
            get;
            internal set;
        }

        public int MaskPattern
        {
            get;
            internal set;
        }

        public string ModeName
        {
            get;
            internal set;
        }

        public int Version
        {
            get;
            internal set;
        }

        public string Text
        {
            get;
            internal set;
        }

        public QRCodeEncodingOptions Options
        {
            get;
            internal set;
        }

        /// <summary>
        /// Size is the number of modules per side, and Pixel2 is twice that (21 gives 42). Width,
        /// Height and the descriptive properties are not set here.
        /// </summary>
        internal QRCodeData(int size)
        {
            this.Data = new bool[size, size];
            this.Size = size;
            this.Pixel2 = size * 2;
        }

        /// <summary>
        /// Sets every module; the loop order does not matter because the grid is square.
        /// </summary>
        public void SetAllValue(bool value)
        {
            for (int i = 0; i < Size; i++)
            {
                for (int j = 0; j < Size; j++)
                {
                    Data[i, j] = value;
                }
            }
        }
    }
}
