/*
 * Holds four non-negative edge margins for a barcode, plus a flag that records whether all four
 * are equal. Each edge setter ignores negative values. On a real change, each edge setter
 * recomputes the flag, so All reads -1 whenever the edges differ. Setting All writes one value to
 * every edge. Horizontal and Vertical sum the opposite edges.
 */
using System;
using System.Globalization;

namespace Curtain.Framework.Barcode
{
    [Serializable]
    public struct BarcodeMargin
    {
        public int All
        {
            get
            {
                // Example: after new BarcodeMargin(2) and then Left = 5, the flag is false, so All
                // returns -1 even though Top is still 2.
                if (!_all)
                {
                    return -1;
                }
                return _top;
            }
            set
            {
                // A negative value is dropped silently rather than clamped or rejected, so the
                // previous margins stay as they were.
                if (value < 0) return;
                // The writes are skipped only when the flag is already set and the edges already
                // hold this value.
                if (!_all || _top != value)
                {
                    _all = true;
                    _bottom = value;
                    _right = value;
                    _left = value;
                    _top = value;
                }
            }
        }

        public int Bottom
        {
            get
            {
                return _bottom;
            }
            set
            {
                if (value < 0) return;
                if (_bottom != value)
                {
                    _bottom = value;
                    // Keeps the equality flag in step with the edges; the other three edge setters
                    // do the same.
                    SetAll();
                }
            }
        }

        public int Left
        {
            get
            {
                return _left;
            }
            set
            {
                if (value < 0) return;
                if (_left != value)
                {
                    _left = value;
                    SetAll();
                }
            }
        }

        public int Right
        {
            get
            {
                return _right;
            }
            set
            {
                if (value < 0) return;
                if (_right != value)
                {
                    _right = value;
                    SetAll();
                }
            }
        }

        public int Top
        {
            get
            {
                return _top;
            }
            set
            {
                if (value < 0) return;
                if (_top != value)
                {
                    _top = value;
                    SetAll();
                }
            }
        }

        public int Horizontal
        {
            get
            {
                return Left + Right;
            }
        }

        public int Vertical
        {
            get
            {
                return Top + Bottom;
            }
        }

        /// <summary>
        /// All four edges are zero and the flag is set, so All returns 0.
        /// </summary>
        public static readonly BarcodeMargin Empty = new BarcodeMargin(0);

        public BarcodeMargin(int all)
        {
            _all = true;
            _bottom = all;
            _right = all;
            _left = all;
            _top = all;
        }

        /// <summary>
        /// Unlike the setters, this constructor does not reject negative values; new
        /// BarcodeMargin(-1, -1, -1, -1) sets the flag and makes All return -1.
        /// </summary>
        public BarcodeMargin(int left, int top, int right, int bottom)
        {
            _top = top;
            _left = left;
            _right = right;
            _bottom = bottom;
            _all = _top == _left && _top == _right && _top == _bottom;
        }

        private void SetAll()
        {
            _all = _top == _left && _top == _right && _top == _bottom;
        }

        /// <summary>
        /// Formats each edge with the current culture.
        /// </summary>
        public override string ToString()
            => "Margin={Left=" + Left.ToString(CultureInfo.CurrentCulture) + ",Top=" + Top.ToString(CultureInfo.CurrentCulture) + ",Right=" + Right.ToString(CultureInfo.CurrentCulture) + ",Bottom=" + Bottom.ToString(CultureInfo.CurrentCulture) + "}";

        /// <summary>
        /// A default(BarcodeMargin) has every edge at 0 but this flag false, so its All returns -1,
        /// not 0.
        /// </summary>
        private bool _all;
        private int _top;
        private int _left;
        private int _right;
        private int _bottom;
    }
}
