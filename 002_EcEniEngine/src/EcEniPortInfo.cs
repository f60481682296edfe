using System.Linq;
using System.Text;

namespace EcEniEngine
{
    /// <summary>
    /// Port physics of a slave from the ESI Physics string: one character per port A to D
    /// ('Y' Ethernet, 'K' E-Bus, 'H' Hot Connect, 'B' backplane, ' ' unused).
    /// Output ports are kept in the order D, B, C (the order a frame passes them).
    /// </summary>
    public class EcEniPortInfo
    {
        public EcEniPortInfo()
        {
            OutPhysics = new EcEniPortPhysics[3];
        }

        public EcEniPortPhysics InPhysics { get; private set; }

        /// <summary>
        /// Physics of the output ports D, B and C.
        /// </summary>
        public EcEniPortPhysics[] OutPhysics { get; private set; }

        public EcEniPortPhysics PortAPhysics
        {
            get { return InPhysics; }
        }

        public EcEniPortPhysics PortBPhysics
        {
            get { return OutPhysics[(int)EcEniPortIdx.EPortBIdx]; }
        }

        /// <summary>
        /// Output port of the index in frame order: 0 D, 1 B, 2 C.
        /// </summary>
        public static EcEniPort ToOutName(int idx)
        {
            switch (idx)
            {
                case 0:
                    return EcEniPort.EPortD;
                case 1:
                    return EcEniPort.EPortB;
                case 2:
                    return EcEniPort.EPortC;
                default:
                    return EcEniPort.EPortUndef;
            }
        }

        public static EcEniPortPhysics LookupPhysics(char id)
        {
            switch (id)
            {
                case 'Y':
                case 'F':
                    return EcEniPortPhysics.EEthernet;
                case 'K':
                    return EcEniPortPhysics.EEbus;
                case 'H':
                    return EcEniPortPhysics.EHotConnect;
                case 'B':
                    return EcEniPortPhysics.EBackplane;
                default:
                    return EcEniPortPhysics.EUnused;
            }
        }

        public static char LookupPhysicsId(EcEniPortPhysics physics)
        {
            switch (physics)
            {
                case EcEniPortPhysics.EEthernet:
                    return 'Y';
                case EcEniPortPhysics.EEbus:
                    return 'K';
                case EcEniPortPhysics.EHotConnect:
                    return 'H';
                case EcEniPortPhysics.EBackplane:
                    return 'B';
                default:
                    return ' ';
            }
        }

        /// <summary>
        /// Reads a Physics string, e.g. "YYK": A and B Ethernet, C E-Bus, D unused.
        /// </summary>
        public void Parse(string physics)
        {
            physics = physics ?? "";
            InPhysics = physics.Length > 0 ? LookupPhysics(physics[0]) : EcEniPortPhysics.EUnused;
            OutPhysics[(int)EcEniPortIdx.EPortBIdx] = physics.Length > 1 ? LookupPhysics(physics[1]) : EcEniPortPhysics.EUnused;
            OutPhysics[(int)EcEniPortIdx.EPortCIdx] = physics.Length > 2 ? LookupPhysics(physics[2]) : EcEniPortPhysics.EUnused;
            OutPhysics[(int)EcEniPortIdx.EPortDIdx] = physics.Length > 3 ? LookupPhysics(physics[3]) : EcEniPortPhysics.EUnused;
        }

        /// <summary>
        /// Reads the port descriptor register of the ESC (0x0007): two bits per port 0 to 3,
        /// 2 E-Bus, 3 MII (Ethernet), otherwise unused.
        /// </summary>
        public void Parse(byte portDescriptor)
        {
            var ids = new char[4];
            for (var i = 0; i < 4; i++)
            {
                var bits = (portDescriptor >> (2 * i)) & 0x03;
                ids[i] = bits == 2 ? 'K' : bits == 3 ? 'Y' : ' ';
            }
            Parse(new string(ids));
        }

        public string BuildPhysicsString()
        {
            var sb = new StringBuilder();
            sb.Append(LookupPhysicsId(InPhysics));
            sb.Append(LookupPhysicsId(GetPhysics(EcEniPort.EPortB)));
            sb.Append(LookupPhysicsId(GetPhysics(EcEniPort.EPortC)));
            sb.Append(LookupPhysicsId(GetPhysics(EcEniPort.EPortD)));
            return sb.ToString().TrimEnd(' ');
        }

        public EcEniPortPhysics GetPhysics(EcEniPort port)
        {
            switch (port)
            {
                case EcEniPort.EPortA:
                    return InPhysics;
                case EcEniPort.EPortB:
                    return OutPhysics[(int)EcEniPortIdx.EPortBIdx];
                case EcEniPort.EPortC:
                    return OutPhysics[(int)EcEniPortIdx.EPortCIdx];
                case EcEniPort.EPortD:
                    return OutPhysics[(int)EcEniPortIdx.EPortDIdx];
                default:
                    return EcEniPortPhysics.EUnused;
            }
        }

        public bool MatchInputPort(EcEniPortPhysics physics)
        {
            return InPhysics == physics;
        }

        /// <summary>
        /// First output port (B, C, D) with the physics, EPortUndef if there is none.
        /// </summary>
        public EcEniPort MatchFirstOutputPort(EcEniPortPhysics physics)
        {
            foreach (var port in new[] { EcEniPort.EPortB, EcEniPort.EPortC, EcEniPort.EPortD })
            {
                if (GetPhysics(port) == physics)
                    return port;
            }
            return EcEniPort.EPortUndef;
        }
    }
}
