/*
 * PC/SC resource manager context scope passed when a context is established: user, terminal or
 * system.
 */
namespace TorteVo.PCSC
{
    public enum ContextScope
    {
        User = 0,
        Terminal = 1,
        System = 2
    }
}
