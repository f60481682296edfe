namespace Pelnolia.Communication.Core.Interfaces
{
    /// <summary>
    /// The call path (up to three calling blocks) the block status of a block is taken in.
    /// </summary>
    public interface IVPBlockStatusCallingInfo
    {
        string BlockString { get; set; }

        bool CallPath { get; set; }

        bool NoCondition { get; set; }

        bool OpenDB { get; set; }

        string FirstBlock { get; set; }

        ushort FirstBlockAddress { get; set; }

        byte FirstBlockId { get; set; }

        ushort FirstBlockNr { get; set; }

        string SecondBlock { get; set; }

        ushort SecondBlockAddress { get; set; }

        byte SecondBlockId { get; set; }

        ushort SecondBlockNr { get; set; }

        string ThirdBlock { get; set; }

        ushort ThirdBlockAddress { get; set; }

        byte ThirdBlockId { get; set; }

        ushort ThirdBlockNr { get; set; }

        ushort GlobalDBNr { get; set; }

        ushort InstanceDBNr { get; set; }
    }
}
