/*
 * Transient gives a new object per resolve; Singleton returns one shared object.
 */
namespace LightIoC
{
    public enum Lifestyle
    {
        Transient,
        Singleton
    }
}
