/*
 * Holds a one-dimensional barcode as a flat array of bar flags, plus its text, drawing width and
 * height, and format. The indexer and SetAllValue read and write that array directly, and Size
 * reports its length, or zero when no array is set.
 */
using System;
using System.Drawing;

namespace Curtain.Framework.Barcode.OneD
{
    [Serializable]
    public sealed class OneDData
    {
        /// <summary>
        /// Creates an all-false bar array of the given length; text, size and format stay unset.
        /// </summary>
        internal OneDData(int size)
        {
            Data = new bool[size];
        }

        internal OneDData(bool[] data, string text)
        {
            Data = data;
            Text = text;
        }
        public bool this[int index]
        {
            get {
                return Data[index];
            }
            set
            {
                Data[index] = value;
            }
        }
        
        public bool[] Data { get; }
        public int Size => Data?.Length ?? 0;
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public string Text { get; internal set; }
        public OneDFormat Format { get; internal set; }
        public void SetAllValue(bool value)
        {
            for (int i = 0; i < Size; i++)
            {
                Data[i] = value;
            }
        }
    }
}
