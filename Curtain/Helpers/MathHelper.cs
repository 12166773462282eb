/*
 * Raises an int to an int power by repeated decimal multiplication, returning the reciprocal of
 * the product for negative exponents.
 */
namespace Curtain.Helpers
{
    /// <summary>
    /// 数学操作辅助类
    /// </summary>
    public static class MathHelper
    {
        #region ==方法==

        #region ==求X的Y次方==

        /// <summary>
        /// 求X的Y次方（返回的结果可能是小数）
        /// </summary>
        /// <param name="x">被乘的数</param>
        /// <param name="y">乘的次数（负数代表除法）</param>
        /// <returns>计算结果</returns>
        public static decimal Pow(int x, int y)
        {
            if (y == 0) return decimal.One;
            // Reached only with y nonzero, so a zero base with a negative exponent yields zero
            // rather than a division by zero.
            if (x == 0) return decimal.Zero;

            decimal result = decimal.One;
            if (y > 0)
            {
                for (int i = 0; i < y; i++)
                {
                    result *= x;
                }
                return result;
            }

            // Loops |y| times; Pow(2, -3) builds 8 and returns 0.125.
            for (int i = 0; i > y; i--)
            {
                result *= x;
            }

            return decimal.One / result;
        }
        #endregion
        #endregion
    }
}
