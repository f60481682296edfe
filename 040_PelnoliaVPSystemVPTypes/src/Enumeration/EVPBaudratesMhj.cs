/*
 * A four-rate set whose numbers match EVPBaudrates, so casting through uint maps B57600 here to
 * B57600 there.
 */
namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    public enum EVPBaudratesMhj : uint
    {
        B19200 = 19200,
        B38400 = 38400,
        B57600 = 57600,
        B115200 = 115200
    }
}
