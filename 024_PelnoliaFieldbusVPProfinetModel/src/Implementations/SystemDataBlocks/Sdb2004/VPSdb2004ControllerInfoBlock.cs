using System.Net;
using Pelnolia.Fieldbus.Base.Contracts.Controller;
using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2004
{
    /// <summary>
    /// SDB 2004 controller information: diagnostic address, IP address, subnet mask and router
    /// of the controller.
    /// </summary>
    internal class VPSdb2004ControllerInfoBlock : VPSdb2004BaseBlock
    {
        protected override byte[] CreateBody()
        {
            var controller = (Owner as VPS7SystemDataBlock2004)?.PnController as IVPFieldbusController;
            // Without a controller, the current Body is returned unchanged.
            if (controller == null)
                return Body;

            var body = new VPBinary();
            body.AppendTwoBytes(controller.DiagnosticAddress);
            body.AppendZeroBytes(2);
            body.AppendBytes(AddressBytes(controller.IpAddress));
            body.AppendBytes(AddressBytes(controller.SubnetMask));
            // The controller must also be an IVPPnController, or this cast throws.
            body.AppendBytes(AddressBytes(((IVPPnController)controller).RouterAddress));
            return body.Bytes;
        }

        private static byte[] AddressBytes(IPAddress address)
        {
            // A null address gives four zero bytes.
            return address?.GetAddressBytes() ?? new byte[4];
        }
    }
}
