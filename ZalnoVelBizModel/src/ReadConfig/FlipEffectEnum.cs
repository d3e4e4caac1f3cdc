/*
 * Page flip effects. Default is 0, so a field that was never set holds it.
 */
namespace ZalnoVel.BizModel.ReadConfig
{
    public enum FlipEffectEnum
    {
        Default = 0,
        FadeInFadeOut = 1,
    }
}
