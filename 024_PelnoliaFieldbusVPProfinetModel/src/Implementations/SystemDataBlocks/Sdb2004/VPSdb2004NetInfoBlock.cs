using Pelnolia.VPSystem.VPFunctions;

namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.SystemDataBlocks.Sdb2004
{
    /// <summary>
    /// SDB 2004 net information: network id, number of devices and IO cycle of the controller.
    /// </summary>
    internal class VPSdb2004NetInfoBlock : VPSdb2004BaseBlock
    {
        protected override byte[] CreateBody()
        {
            var controller = (Owner as VPS7SystemDataBlock2004)?.PnController;
            if (controller == null)
                return Body;

            var body = new VPBinary();
            body.AppendTwoBytes(controller.NetworkId);
            body.AppendTwoBytes((ushort)(controller.Devices?.Count ?? 0));
            body.AppendTwoBytes(controller.IoCycle);
            body.AppendZeroBytes(2);
            return body.Bytes;
        }
    }
}
