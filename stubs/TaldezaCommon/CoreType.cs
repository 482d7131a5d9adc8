// Stand-in for TaldezaCommon's Enums.CoreType: the kinds of Core the library tells apart.
namespace TALDEZA.Common.Enums
{
    public enum CoreType
    {
        Dedicated,
        ReflectCore,
        Q_SYS_Designer,
    }
}
