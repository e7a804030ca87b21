/*
 * Names the two roles an emulator can take: sink or source.
 */
namespace PowerApp
{
    public enum EmulatorMode { Sink, Source }
}
