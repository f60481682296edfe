namespace Pelnolia.S7System.Contracts.Variables
{
    /// <summary>
    /// An item that takes a place in the address vector of its owner.
    /// </summary>
    public interface IVPAddressVectorItem
    {
        /// <summary>
        /// The array indices of the item, one per dimension.
        /// </summary>
        int[] IndexArray { get; set; }

        /// <summary>
        /// The path of the item below its variable, such as "Var[1].Member".
        /// </summary>
        string AddressPath { get; }
    }
}
