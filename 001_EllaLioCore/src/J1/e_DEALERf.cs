/*
 * One dealer code at 0, with MAX = 1 as the bound and INVALID = 0xFF.
 */
namespace EllaLio.Core.J1 {
    public enum e_DEALERf: byte { Galrelia=0, MAX, INVALID=0xFF };
}
