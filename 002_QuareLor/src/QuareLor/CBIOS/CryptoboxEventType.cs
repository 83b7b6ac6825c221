/*
 * Names box attach, removal and change events, numbered 1, 2 and 3.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security;

namespace QuareLor.CBIOS
{
    public enum CryptoboxEventType { BoxAttached = 1, BoxRemoved, BoxesChanged }
}
