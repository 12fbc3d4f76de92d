/*
 * Single-method strategy contract pairing a main object with a CDmsEntity proxy.
 */
namespace LibDmsSvr20
{
    internal interface IFillStrategy
    {
        void FillObject(object poMainObj, CDmsEntity poProxyObj);
    }
}
