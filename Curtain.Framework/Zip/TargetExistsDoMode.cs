/*
 * Three choices, Stop, Cover and SaveAs, numbered zero to two by declaration order.
 */
namespace Curtain.Framework.Zip
{
    public enum TargetExistsDoMode
    {
        Stop,
        Cover,
        SaveAs
    }
}
